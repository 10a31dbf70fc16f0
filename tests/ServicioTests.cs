/*
 * End-to-end tests that start the service executable under mono-service and check the rows it
 * writes to lectura_archivo. Iniciar must run first: it creates a temporary folder and rewrites
 * the service config with the schedule, interval and that folder. It then builds a data source
 * from the config's connection string and launches the process. Esperar polls the table for a
 * file's lines joined by commas. Dispose stops the process and removes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Xml.Linq;
using System.Xml.XPath;

using Npgsql;
using Xunit;

namespace SEE_PRISATRO_READ_FILE_PRUEBAS.Tests
{
    public class ServicioTests : IDisposable
    {
        /// <summary>
        /// A fresh id per test instance names both the temporary folder and the file prefix, so
        /// rows left by other runs never match this test's queries.
        /// </summary>
        private readonly string sId = Guid.NewGuid().ToString("N");
        private readonly string sServicio = Path.Combine(AppContext.BaseDirectory, "SEE_PRISATRO_READ_FILE_PRUEBAS.exe");
        private string sRuta;
        private NpgsqlDataSource datos;
        private Process servicio;

        private void Iniciar(string sProgramacion, string sIntervalo)
        {
            sRuta = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), sId)).FullName;
            XDocument config = XDocument.Load(sServicio + ".config");
            config.XPathSelectElement("//add[@key='programacion']").SetAttributeValue("value", sProgramacion);
            config.XPathSelectElement("//add[@key='intervalo']").SetAttributeValue("value", sIntervalo);
            config.XPathSelectElement("//add[@key='ruta_lectura']").SetAttributeValue("value", sRuta);
            config.Save(sServicio + ".config");
            datos = NpgsqlDataSource.Create((string) config.XPathSelectElement("//connectionStrings/add").Attribute("connectionString"));
            // --no-daemon keeps the service in the started process, which lets Dispose kill it;
            // the lock file sits beside the folder, not inside it.
            servicio = Process.Start("mono-service", "--no-daemon -l:" + sRuta + ".lock " + sServicio);
        }

        private void Esperar(string sArchivo, string sEsperado)
        {
            NpgsqlCommand consulta = datos.CreateCommand("SELECT string_agg(contenido, ',' ORDER BY linea) FROM lectura_archivo WHERE archivo = @archivo");
            consulta.Parameters.AddWithValue("archivo", sId + sArchivo);
            string sLeido = null;
            // The body always runs once, then repeats up to 60 one-second polls while the result
            // differs; when the expected value is null and nothing is loaded, the loop stops after
            // the first poll.
            for (int i = 0; i == 0 || (i < 60 && sLeido != sEsperado); i++)
            {
                Thread.Sleep(1000);
                sLeido = consulta.ExecuteScalar() as string;
            }
            Assert.Equal(sEsperado, sLeido);
        }

        [Fact]
        public void PorIntervaloCargaLosTxtUnaSolaVez()
        {
            Iniciar("", "1");
            Directory.Delete(sRuta); //Las lecturas sin la carpeta fallan
            Thread.Sleep(4000);
            Directory.CreateDirectory(sRuta);
            // The .csv file must never be loaded, since the service reads only .txt here; the
            // final check expects null because string_agg over zero rows returns null.
            File.WriteAllText(Path.Combine(sRuta, sId + ".csv"), "a;b\n");
            File.WriteAllText(Path.Combine(sRuta, sId + ".txt"), "uno\ndos\ntres\n");
            Esperar(".txt", "uno,dos,tres");
            Thread.Sleep(10000); //Otras ejecuciones, cada 1 s + 4 s
            // Checking again after several more runs proves no duplicate insert; a second load
            // would read "uno,dos,tres,uno,dos,tres".
            Esperar(".txt", "uno,dos,tres");
            Esperar(".csv", null);
        }

        [Fact]
        public void PorProgramacionCargaElTxtUnaVezALaHora()
        {
            // After second 35 the test waits 25 seconds so that both "HH:mm" values below are
            // taken within the same minute.
            Thread.Sleep(DateTime.Now.Second > 35 ? 25000 : 0);
            Iniciar(DateTime.Now.AddMinutes(2).ToString("HH:mm") + ";" + DateTime.Now.ToString("HH:mm"), "");
            File.WriteAllText(Path.Combine(sRuta, sId + ".txt"), "hora\n");
            Esperar(".txt", "hora");
            // This file appears after the current-minute run has loaded the first one, so it must
            // stay unread until the next scheduled time.
            File.WriteAllText(Path.Combine(sRuta, sId + "b.txt"), "b\n");
            Thread.Sleep(6000);
            Esperar("b.txt", null);
        }

        public void Dispose()
        {
            // The process must be ended before the folder is deleted.
            servicio.Kill();
            servicio.WaitForExit();
            datos.Dispose();
            Directory.Delete(sRuta, true);
        }
    }
}

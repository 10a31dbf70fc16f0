/*
 * Loads text files from a configured folder into the PostgreSQL table lectura_archivo, one row per
 * line. It first reads the folder path and connection string from the application configuration,
 * then opens a single connection for the whole pass. For each matching file it inserts the lines
 * only if no row with that file name exists yet, so repeated calls load each file once.
 */
using System.IO;

using Npgsql;

namespace SEE_PRISATRO_BL
{
    public class ClsIntegracionLectura
    {
        public static void VerificarYLeer(string tipoArchivo)
        {
            string sRuta = System.Configuration.ConfigurationManager.AppSettings["ruta_lectura"];
            string sConexion = System.Configuration.ConfigurationManager.ConnectionStrings["SEE_PRISATRO"].ConnectionString;

            using (NpgsqlConnection conexion = new NpgsqlConnection(sConexion))
            {
                conexion.Open();
                // The pattern is built from the argument, so "txt" matches only "*.txt" and other
                // extensions in the folder are ignored; GetFiles throws if the folder does not
                // exist.
                foreach (string sRutaArchivo in Directory.GetFiles(sRuta, "*." + tipoArchivo))
                {
                    string sArchivo = Path.GetFileName(sRutaArchivo);
                    // The check uses the bare file name, not the full path, so a file already
                    // recorded is skipped on every later pass even if its content changes.
                    NpgsqlCommand verificar = new NpgsqlCommand("SELECT 1 FROM lectura_archivo WHERE archivo = @archivo LIMIT 1", conexion);
                    verificar.Parameters.AddWithValue("archivo", sArchivo);
                    if (verificar.ExecuteScalar() != null)
                    {
                        continue;
                    }

                    // WITH ORDINALITY numbers the array elements from 1, so "uno\ndos\ntres\n"
                    // gives rows (1,uno), (2,dos), (3,tres); an empty file inserts no rows and is
                    // therefore checked again on the next pass.
                    NpgsqlCommand insertar = new NpgsqlCommand("INSERT INTO lectura_archivo (tipo_archivo, archivo, linea, contenido) SELECT @tipo_archivo, @archivo, linea, contenido FROM unnest(@lineas) WITH ORDINALITY AS t (contenido, linea)", conexion);
                    insertar.Parameters.AddWithValue("tipo_archivo", tipoArchivo);
                    insertar.Parameters.AddWithValue("archivo", sArchivo);
                    insertar.Parameters.AddWithValue("lineas", File.ReadAllLines(sRutaArchivo));
                    insertar.ExecuteNonQuery();
                }
            }
        }
    }
}

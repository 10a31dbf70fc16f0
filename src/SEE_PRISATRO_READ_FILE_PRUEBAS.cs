/*
 * Runs a Windows service that calls ClsIntegracionLectura.VerificarYLeer with the configured file
 * type. Settings are read once at construction. A non-blank schedule makes a one-second timer
 * check for listed HH:mm times; otherwise the timer fires every configured number of seconds. Each
 * run pauses the timer until reading ends.
 */
using System;
using System.Timers;
using System.ServiceProcess;

using SEE_PRISATRO_BL;

namespace SEE_PRISATRO_READ_FILE_PRUEBAS
{
    public partial class SEE_PRISATRO_READ_FILE_PRUEBAS : ServiceBase
    {
        System.Timers.Timer DBTimer;
        private string sProgramacion;
        private string sIntervalo;
        private string tipoArchivoLectura;
        private string sTiempoAnterior;

        public SEE_PRISATRO_READ_FILE_PRUEBAS()
        {
            InitializeComponent();

            DBTimer = new System.Timers.Timer();
            
            // Semicolon-separated HH:mm times, e.g. "08:00;14:30"; blank selects interval mode.
            sProgramacion = System.Configuration.ConfigurationManager.AppSettings["programacion"];
            sIntervalo = System.Configuration.ConfigurationManager.AppSettings["intervalo"];
            tipoArchivoLectura = System.Configuration.ConfigurationManager.AppSettings["tipo_archivo"];
        }

        protected override void OnStart(string[] args)
        {
            if (sProgramacion.Trim().Length > 0)
            {
                //Se ejecuta los procesos de acuerdo a la planificacion establecida
                DBTimer = new System.Timers.Timer(1000); //1 seg 
            }
            else
            { //Se ejecuta los procesos de acuero al intervalo de tiempo
                // The interval is in seconds and may be fractional: "1.5" gives 1500 ms, and the
                // cast truncates.
                DBTimer = new System.Timers.Timer((int) (double.Parse(sIntervalo) * 1000)); //3600000 is 1 h
            }

            DBTimer.Enabled = true;
            DBTimer.Elapsed += ProcesoLoadFiles;
        }

        protected override void OnStop()
        {
        }

        private void ProcesoLoadFiles(object source, ElapsedEventArgs e)
        {
            // This is 24-hour text, so schedule entries must match exactly, e.g. "08:00" rather
            // than "8:00".
            string sTiempoActual = DateTime.Now.ToString("HH:mm");
            if (sProgramacion.Trim().Length > 0)
            {
                string[] sHorasProgramadas = sProgramacion.Split(';');

                foreach (string sHora in sHorasProgramadas)
                {
                    //El timer de 1 s vuelve a dispararse dentro del minuto: solo lee su primer tick
                    if (sHora.Equals(sTiempoActual) && !sTiempoActual.Equals(sTiempoAnterior))
                    {
                        // Stopping first keeps further ticks from starting a second read while
                        // this one runs.
                        DBTimer.Stop();
                        try
                        {
                            ClsIntegracionLectura.VerificarYLeer(tipoArchivoLectura);
                        }
                        finally
                        {
                            // This sits in finally, so the timer resumes after a four-second pause
                            // even when reading throws.
                            System.Threading.Thread.Sleep(4000);
                            DBTimer.Start();
                        }
                    }
                }
                // This is stored after the loop and starts as null, so the first matching minute
                // always runs.
                sTiempoAnterior = sTiempoActual;
            }
            else
            {
                // The next interval is measured from the restart, after the read plus four
                // seconds.
                DBTimer.Stop();
                try
                {
                    ClsIntegracionLectura.VerificarYLeer(tipoArchivoLectura);
                }
                finally
                {
                    System.Threading.Thread.Sleep(4000);
                    DBTimer.Start();
                }
            }
        }
    }
}

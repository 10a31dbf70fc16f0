/*
 * Hosts the scheduled file-reading Windows service through the service control manager.
 */
using System.ServiceProcess;

namespace SEE_PRISATRO_READ_FILE_PRUEBAS
{
    static class Program
    {
        static void Main()
        {
            ServiceBase.Run(new ServiceBase[] { new SEE_PRISATRO_READ_FILE_PRUEBAS() });
        }
    }
}

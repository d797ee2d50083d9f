using System.ServiceProcess;

namespace RAppDownloadDocumentsService
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
            {
                new RApp()
            };
            // Blocks until the service stops; works only when launched by the service control
            // manager.
            ServiceBase.Run(ServicesToRun);
        }
    }
}

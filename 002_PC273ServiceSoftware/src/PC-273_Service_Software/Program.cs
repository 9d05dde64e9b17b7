using System.ServiceProcess;
using Microsoft.Win32;

namespace PCI273service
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
				new PC273service() 
			};
            // Run blocks while the service runs and must be launched by the service control
            // manager.
            ServiceBase.Run(ServicesToRun);

        }
    }
}

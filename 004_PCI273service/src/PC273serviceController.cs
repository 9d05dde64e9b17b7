using System.ServiceProcess;

namespace PCI273control
{
    //******************************************************************
    // Controls the service "PC-273", the name PC273service gives itself
    //******************************************************************
    class PC273serviceController : ServiceController
    {
        public PC273serviceController() : base("PC-273")
        {
        }
    }
}

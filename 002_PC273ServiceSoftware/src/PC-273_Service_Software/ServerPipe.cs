/*
 * Fans each time sample out to four pipe workers, each running PipeMain on its own thread against
 * the shared pipe name. On Windows the workers get a pipe security taken from a short-lived seed
 * pipe. That security is extended with a rule that gives every user (the World SID) read and write
 * access, so clients running under other accounts can connect.
 */
using System;
using System.Linq;
using System.IO.Pipes;
using System.Security.Principal;
using System.Security.AccessControl;
using System.IO;
using System.Threading;
using PCI273_Lib;

namespace PCI273service
{
    class ServerPipe
    {
        private static Int32 numThreads = 4;

        private TimeCodeInfo _PCItime;
        private PipeSecurity pipeSecurity;
        /// <summary>
        /// The worker and thread arrays share indices. Dispose joins indices 0 to 3 directly, so it
        /// relies on numThreads being 4.
        /// </summary>
        private Thread[] _Threads = new Thread[numThreads];
        private PipeWorkerObject[] _PipeWorkers = new PipeWorkerObject[numThreads];

        public ServerPipe(ref TimeCodeInfo PCItime)
        {
            // Mono off Windows has no pipe ACLs: the workers get no PipeSecurity there
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                // The seed pipe exists only to read the default access control of a new pipe and
                // is closed right after.
                NamedPipeServerStream security = new NamedPipeServerStream("seedPipe123",
                    PipeDirection.InOut, 1, PipeTransmissionMode.Message, PipeOptions.None,
                    1000, 1000);
                
                pipeSecurity = security.GetAccessControl();
                security.Close();
                PipeAccessRule pipeRule = new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), PipeAccessRights.ReadWrite | PipeAccessRights.Synchronize, AccessControlType.Allow);
                pipeSecurity.AddAccessRule(pipeRule);
            }

            _PCItime = PCItime;

            for (int i = 0; i < numThreads; i++)
            {
                _PipeWorkers[i] = new PipeWorkerObject(pipeSecurity);
                _Threads[i] = new Thread(new ThreadStart(_PipeWorkers[i].PipeMain));
                _Threads[i].Start();
            }
        }

        public void SendTime(TimeCodeInfo pciTime)
        {
            for (int i = 0; i < numThreads; i++)
            {
                _PipeWorkers[i].SendTime(pciTime);
            }

        }

        public void Dispose()
        {
            
            // Stop is requested from all workers before any thread is joined, so they shut down in
            // parallel, each within about one 100 ms PipeMain sleep.
            for (int i = 0; i < numThreads; i++)
            {
                _PipeWorkers[i].RequestStop = true;
            }

            _Threads[0].Join();
            _Threads[1].Join();
            _Threads[2].Join();
            _Threads[3].Join();

        }

        public TimeCodeInfo PCItime
        {
            get
            {
                return _PCItime;
            }
            set
            {
                _PCItime = value;
            }
        }
    }
}

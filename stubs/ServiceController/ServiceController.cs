//**********************************************************************
// STAND-IN for the Service Control Manager, which Mono's              *
// ServiceController can't reach on Linux. Only what the control panel *
// calls. The service's program is the registry value ImagePath of     *
// HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\<name>; it is  *
// started by Debian's mono-service with a lock file in the temp       *
// folder, is Running while the lock file's process lives and catches  *
// SIGTERM (mono-service sets that up once OnStart has returned), and  *
// is stopped with SIGTERM, so that its OnStop runs; its lock file     *
// goes first, as a stopping service is no longer Running.             *
//**********************************************************************
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace System.ServiceProcess
{
    /// <summary>
    /// Only two states; .NET's enum also has the pending and paused ones.
    /// </summary>
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        Running = 4
    }

    public class ServiceController
    {
        private const ulong SIGTERM_MASK = 1 << (15 - 1);

        private string _ServiceName;
        private ServiceControllerStatus _Status;

        public ServiceController(string name)
        {
            _ServiceName = name;
            Refresh();
        }

        public ServiceControllerStatus Status
        {
            get { return _Status; }
        }

        private string LockFile
        {
            get { return Path.Combine(Path.GetTempPath(), _ServiceName + ".lock"); }
        }

        public void Refresh()
        {
            _Status = ServiceProcessId() > 0 ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
        }

        public void Start()
        {
            string imagePath = (string)Registry.GetValue(
                @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\" + _ServiceName, "ImagePath", null);
            if (imagePath == null)
                throw new InvalidOperationException("Service " + _ServiceName + " was not found.");

            File.Delete(LockFile);  // left by a service that died
            Process.Start("mono-service", "-l:" + LockFile + " \"" + imagePath + "\"").WaitForExit();
        }

        public void Stop()
        {
            int pid = ServiceProcessId();
            // A service that isn't running is left alone here; .NET's Stop throws
            // InvalidOperationException then.
            if (pid > 0)
            {
                File.Delete(LockFile);  // no longer Running while it stops
                Process.Start("kill", "-TERM " + pid).WaitForExit();
            }
        }

        // The id that mono-service wrote into the lock file, while that process lives and catches SIGTERM; else 0
        private int ServiceProcessId()
        {
            try
            {
                int pid = int.Parse(File.ReadAllText(LockFile).Trim());
                string caught = File.ReadAllLines("/proc/" + pid + "/status").First(line => line.StartsWith("SigCgt:"));
                return (Convert.ToUInt64(caught.Substring("SigCgt:".Length).Trim(), 16) & SIGTERM_MASK) != 0 ? pid : 0;
            }
            catch (Exception e) when (e is IOException || e is FormatException)
            {
                return 0;
            }
        }
    }
}

/*
 * Drives the card and the time service. Start reads the install directory from the registry and
 * loads unit settings from its Settings file. It then opens the card through PCI273comm, writes
 * the time zone and time code mode to the card if it opened, and starts MainLoop on its own
 * thread. MainLoop polls the card and acts once per change of seconds: it updates the lost-lock
 * count, may set the PC clock at the configured interval while locked, and hands every sample to
 * ServerPipe. Close stops the loop, which then disposes the pipe and the card itself.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO.Pipes;
using Jungo.wdapi_dotnet;
using System.Threading;
using System.Diagnostics;
using Microsoft.Win32;
using PCI273_Lib;

namespace PCI273service
{
    class PCI273
    {


        [StructLayout(LayoutKind.Sequential)]
        public struct SYSTEMTIME
        {
            public short wYear;
            public short wMonth;
            public short wDayOfWeek;
            public short wDay;
            public short wHour;
            public short wMinute;
            public short wSecond;
            public short wMilliseconds;
        }

        /// <summary>
        /// Win32 call that sets the local wall clock, so the card's time is applied as local time
        /// without zone conversion.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool SetLocalTime([In] ref SYSTEMTIME st);

        private const int DEFAULT_SECOND_UPDATE_COUNT = 600;

        private PCI273comm pci273comm;
        private UnitSettings _unitSettings;
        private ServerPipe _serverPipe;
        private TimeCodeInfo _PCItime;
        private Thread MainLoopThread;
        private string _TargetDir = "";
        private string _SettingsFile =  "";
        /// <summary>
        /// Starts at 600 / 40 = 15, so the first clock update comes on the 16th locked second
        /// instead of after a full interval. ProcessTime reloads the counter from
        /// _MaxUpdateSecondCounter after each update.
        /// </summary>
        private int _UpdateSecondCounter = DEFAULT_SECOND_UPDATE_COUNT/40;
        private int _MaxUpdateSecondCounter = DEFAULT_SECOND_UPDATE_COUNT;
        private SYSTEMTIME SystemTime;
        /// <summary>
        /// Counts distinct seconds seen without lock; the first locked second resets it to 0.
        /// </summary>
        private int _SecondsSinceLocked = 0;
        private bool _ExitMainLoop = false;

        public PCI273()
        {
            _PCItime = new TimeCodeInfo();
        }

        public void Start()
        {

            // Settings is appended directly to the registry's TargetDir value, so that value has
            // to end with a path separator. If the value is missing, GetValue returns null and the
            // concatenation gives just "Settings".
            _TargetDir = GetControlPanelTargetPath();
            _SettingsFile = _TargetDir + "Settings";
            _unitSettings = new UnitSettings();
            _unitSettings.LoadSettings(_SettingsFile);

            _serverPipe = new ServerPipe(ref _PCItime);
            pci273comm = new PCI273comm();
            uint dwStatus = pci273comm.Initialize();

            // If the card did not open, the settings are not written.
            if (dwStatus == PCI273comm.CARD_OPENED)
            {
                pci273comm.SendCardSettings(_unitSettings);
            }
            
            _MaxUpdateSecondCounter = GetSecondsBetweenUpdateFromIndex(_unitSettings.UpdateFrequency);

            _ExitMainLoop = false;
            MainLoopThread = new Thread(new ThreadStart(MainLoop));
            MainLoopThread.Start();


        }

        private void MainLoop()
        {
            // -1 never equals a card second byte, so the first sample is always processed.
            int lastSecond = -1;

            while (_ExitMainLoop == false)
            {
                _PCItime = pci273comm.GetTime();

                // Polling every 10 ms sees each card second many times. Comparing with lastSecond
                // makes the lock count, the clock update and the pipe send happen once per second
                // change.
                if (_PCItime.Second != lastSecond)
                {
                    lastSecond = _PCItime.Second;
                    // Runs before SendTime, so clients receive the current SecondsSinceLoss.
                    UpdateLossLockCounter(ref _PCItime);
                    if (_PCItime.IsLocked == true)
                    {
                        ProcessTime(_PCItime);
                    }
                    _serverPipe.SendTime(_PCItime);
                }



                Thread.Sleep(10);
            }

            _serverPipe.Dispose();
            _serverPipe = null;

            pci273comm.Dispose();
            pci273comm = null;
            

        }

        public string GetControlPanelTargetPath()
        {
            string KeyPath;
            string TargetPath;

            KeyPath = "HKEY_LOCAL_MACHINE\\Software\\galnenix\\PC-273";
            TargetPath = (string) Microsoft.Win32.Registry.GetValue(KeyPath, "TargetDir", null);

            return TargetPath;
        }

        public void UpdateLossLockCounter(ref TimeCodeInfo tci)
        {
            if (tci.IsLocked == true)
                _SecondsSinceLocked = 0;
            else
                _SecondsSinceLocked++;

            tci.SecondsSinceLoss = _SecondsSinceLocked;
        }

        public void ProcessTime(TimeCodeInfo tci)
        {
            // Example with update frequency index 1 (60 seconds): after an update the counter is
            // 60 and counts down on the next 60 locked seconds, and the one after that triggers
            // the update. Updates therefore land 61 locked seconds apart. Unlocked seconds do not
            // count down.
            if (_UpdateSecondCounter <= 0)
            {
                _UpdateSecondCounter = _MaxUpdateSecondCounter;
                UpdatePCtime(tci);   
            }
            else
            {
                _UpdateSecondCounter--;
            }

            if (tci.IsDOY == true)
            {
                Debug.Print(tci.DOY + "   " + tci.Hour + ":" + tci.Minute + ":" + tci.Second + "  "
                    + _UpdateSecondCounter + "  SL= " + _SecondsSinceLocked);
            }
            else
            {
                Debug.Print(tci.Month + "/" + tci.Day + "/" + tci.Year + "    " +
                    tci.Hour + ":" + tci.Minute + ":" + tci.Second + "  " + _UpdateSecondCounter + "  SL= " + _SecondsSinceLocked);
            }
        }

        /// <summary>
        /// Blocks until MainLoop has left its sleep and disposed the pipe workers (joining their
        /// threads) and the card, so OnStop returns only after that cleanup.
        /// </summary>
        public void Close()
        {
            _ExitMainLoop = true;
            MainLoopThread.Join();
        }

        private void UpdatePCtime(TimeCodeInfo tci)
        {
            if (tci.CanUpdateTime == true && _unitSettings.EnablePCupdate == true )
            {
                // The card's date is used only in month/day/year form with valid ranges. In
                // day-of-year form, or with an invalid date, the PC's current date is kept and
                // only the time is set. The two-digit year byte is offset by 2000.
                if (tci.CanUpdateDate == true && tci.IsDOY == false)
                {
                    SystemTime.wDay = (short) tci.Day;
                    SystemTime.wMonth = (short) tci.Month;
                    SystemTime.wYear = (short) (2000 + tci.Year);
                }
                else
                {
                    SystemTime.wDay = (short) DateTime.Now.Day;
                    SystemTime.wMonth = (short) DateTime.Now.Month;
                    SystemTime.wYear = (short) DateTime.Now.Year;
                }

                SystemTime.wHour = (short) tci.Hour;
                SystemTime.wMinute = (short) tci.Minute;
                SystemTime.wSecond = (short) tci.Second;

                SystemTime.wMilliseconds = 0;
                SetLocalTime(ref SystemTime);
            }
        }

        /// <summary>
        /// Maps the settings index to seconds between clock updates: 0 gives 10, 1 gives 60, 3
        /// gives 3600 and 4 gives 86400. Index 2 and any other index give the 600-second default.
        /// </summary>
        private int GetSecondsBetweenUpdateFromIndex(int Index)
        {
            int DefaultCounter = DEFAULT_SECOND_UPDATE_COUNT;

            switch (Index)
            {
                case 0:
                    DefaultCounter = 10;
                    break;
                case 1:
                    DefaultCounter = 60;
                    break;
                case 3:
                    DefaultCounter = 60 * 60;
                    break;
                case 4:
                    DefaultCounter = 24 * 60 * 60;
                    break;
                default:
                    DefaultCounter = DEFAULT_SECOND_UPDATE_COUNT;
                    break;
            }

            return DefaultCounter;
        }

    }
}

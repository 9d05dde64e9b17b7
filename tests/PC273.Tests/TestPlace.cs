using System;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using PCI273_Lib;
using Xunit;

// The service's pipe name, the card stand-in and the current directory are one per process
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PC273.Tests
{
    //******************************************************************
    // An install folder of its own (TargetDir and current directory)  *
    // with Settings, and the card stand-in's register file in it       *
    //******************************************************************
    class TestPlace : IDisposable
    {
        public const int LOCKED = 0x08;
        public const int DATE_AND_TIME_VALID = 0x03;

        /// <summary>
        /// The trailing "/" lets Dir + "card" join with no separator. The Guid keeps each test's
        /// folder apart.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "pc273-" + Guid.NewGuid().ToString("N")) + "/";

        public TestPlace()
        {
            Directory.CreateDirectory(Dir);
            // Both the current directory and TargetDir point at Dir. Everything the test writes
            // goes there, and Dispose removes it.
            Directory.SetCurrentDirectory(Dir);
            SetRegistryValue(@"Software\galnenix\PC-273", "TargetDir", Dir);
            SetRegistryValue(@"SYSTEM\CurrentControlSet\Services\PC-273", "ImagePath",
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PC273Service.exe"));
            // Environment variables are process-wide; this is one reason tests run one at a time.
            Environment.SetEnvironmentVariable("PCI273_CARD", Dir + "card");
            Environment.SetEnvironmentVariable("PC273_CLOCK_LOG", Dir + "clock.log");
            // 20 zeroed registers. ReadCard reads the same 20.
            File.WriteAllBytes(Dir + "card", new byte[20]);
        }

        private static void SetRegistryValue(string keyName, string name, string value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(keyName))
            {
                key.SetValue(name, value);
                key.Flush();
            }
        }

        public void SaveSettings(int timeZone, int inputTimecode, int updateFrequency, int displayFormat, bool enablePCupdate)
        {
            UnitSettings settings = new UnitSettings();
            settings.TimeZone = timeZone;
            settings.InputTimecode = inputTimecode;
            settings.UpdateFrequency = updateFrequency;
            settings.DisplayFormat = displayFormat;
            settings.EnablePCupdate = enablePCupdate;
            settings.SaveSettings();
        }

        // Registers 4 minute, 5 second, 8..11 year, month, day, hour, 15 status: in one write
        public void SetCardTime(int year, int month, int day, int hour, int minute, int second, int status)
        {
            // Twelve values fill registers 4..15, so 6, 7 and 12..14 are zeroed each time.
            SetRegister(4, minute, second, 0, 0, year, month, day, hour, 0, 0, 0, status);
        }

        private void SetRegister(int address, params int[] values)
        {
            // FileShare.ReadWrite lets the service keep the card file open meanwhile.
            using (FileStream card = new FileStream(Dir + "card", FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
            {
                card.Seek(address, SeekOrigin.Begin);
                foreach (int value in values)
                    card.WriteByte((byte)value);
            }
        }

        public byte[] ReadCard()
        {
            using (FileStream card = new FileStream(Dir + "card", FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                byte[] registers = new byte[20];
                card.Read(registers, 0, 20);
                return registers;
            }
        }

        // Polls for at most 20 s
        public static void WaitFor(Func<bool> condition)
        {
            DateTime deadline = DateTime.Now.AddSeconds(20);
            while (!condition() && DateTime.Now < deadline)
                Thread.Sleep(20);
            // Checked once more after the loop, so a timeout fails as an assertion.
            Assert.True(condition());
        }

        public void Dispose()
        {
            // Leave Dir first so it is not the current directory while it is deleted.
            Directory.SetCurrentDirectory(Path.GetTempPath());
            Directory.Delete(Dir, true);
        }
    }
}

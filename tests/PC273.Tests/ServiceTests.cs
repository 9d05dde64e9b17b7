using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using PCI273_Lib;
using PCI273control;
using PCI273service;
using Xunit;

namespace PC273.Tests
{
    public class ServiceTests
    {
        /// <summary>
        /// 0x08 | 0x03 = 0x0B: locked, with date and time valid.
        /// </summary>
        private const int LOCKED_AND_VALID = TestPlace.LOCKED | TestPlace.DATE_AND_TIME_VALID;

        private readonly List<TimeCodeInfo> _Received = new List<TimeCodeInfo>();

        // As mono-service runs the service: OnStart, then OnStop
        private static void RunService(Action whileRunning)
        {
            PC273service service = new PC273service();
            // The empty string[] is wrapped in an object[] so reflection receives it as OnStart's
            // single argument. Passed alone, it would become an empty argument list.
            Invoke(service, "OnStart", new object[] { new string[0] });
            try
            {
                whileRunning();
            }
            finally
            {
                // Stop in finally, so a failed assertion still frees the service's pipe for the
                // next test.
                Invoke(service, "OnStop");
            }
        }

        private static void Invoke(PC273service service, string method, params object[] args)
        {
            // OnStart and OnStop are not public, hence NonPublic. A misspelt name makes GetMethod
            // return null.
            typeof(PC273service).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, args);
        }

        private ClientPipe Connect()
        {
            ClientPipe client = new ClientPipe();
            // Time codes arrive on another thread, so _Received is locked here and in
            // WaitForReceived.
            client.TimeCodeReceived += (sender, tea) => { lock (_Received) _Received.Add(tea.TimeCodeInformation); };
            client.PipeBroken += sender => { };
            Assert.True(client.PipeIsConnected);
            return client;
        }

        private void WaitForReceived(Func<TimeCodeInfo, bool> match)
        {
            // Only the newest time code is tested, so an older match does not end the wait early.
            TestPlace.WaitFor(() => { lock (_Received) return _Received.Count > 0 && match(_Received[_Received.Count - 1]); });
        }

        [Fact]
        public void Start_WritesTheHourOffsetAndTheTimeCodeToTheCard()
        {
            using (TestPlace place = new TestPlace())
            {
                place.SaveSettings(30, 7, 0, 0, false);
                RunService(() =>
                {
                    byte[] registers = place.ReadCard();
                    // SaveSettings(30, 7, …) is expected at register 2 (time zone 30) and register
                    // 3 (input timecode 7).
                    Assert.Equal(30, registers[2]);
                    Assert.Equal(7, registers[3]);
                });
            }
        }

        [Fact]
        public void CardTime_ArrivesDecodedAtAClientPipe_AsADateOrADayOfYear()
        {
            using (TestPlace place = new TestPlace())
            {
                place.SetCardTime(26, 12, 10, 23, 59, 1, LOCKED_AND_VALID);
                RunService(() =>
                {
                    Connect();
                    WaitForReceived(tci => tci.Year == 26 && tci.Month == 12 && tci.Day == 10 && tci.Hour == 23 &&
                        tci.Minute == 59 && tci.Second == 1 && tci.IsLocked && !tci.IsDOY && tci.CanUpdateDate && tci.CanUpdateTime);

                    // Year 255 with month 3 and day 65 is expected to arrive as day of year 365.
                    place.SetCardTime(255, 3, 65, 12, 0, 2, TestPlace.LOCKED);
                    WaitForReceived(tci => tci.IsDOY && tci.DOY == 365 && tci.Hour == 12 && tci.Minute == 0 && tci.Second == 2);

                    // Month 13, hour 24 and a status without the valid bits: neither the date nor
                    // the time may be used.
                    place.SetCardTime(26, 13, 10, 24, 0, 3, TestPlace.LOCKED);
                    WaitForReceived(tci => tci.Second == 3 && !tci.IsDOY && !tci.CanUpdateDate && !tci.CanUpdateTime);
                });
            }
        }

        [Fact]
        public void SecondsSinceTheLockWasLost_AreCounted()
        {
            using (TestPlace place = new TestPlace())
            {
                // Not locked: each new second adds one to SecondsSinceLoss.
                place.SetCardTime(26, 12, 10, 23, 59, 1, TestPlace.DATE_AND_TIME_VALID);
                RunService(() =>
                {
                    Connect();
                    WaitForReceived(tci => !tci.IsLocked && tci.SecondsSinceLoss == 1);
                    place.SetCardTime(26, 12, 10, 23, 59, 2, TestPlace.DATE_AND_TIME_VALID);
                    WaitForReceived(tci => !tci.IsLocked && tci.SecondsSinceLoss == 2);
                    // Regaining the lock resets the count to 0.
                    place.SetCardTime(26, 12, 10, 23, 59, 3, LOCKED_AND_VALID);
                    WaitForReceived(tci => tci.IsLocked && tci.SecondsSinceLoss == 0);
                });
            }
        }

        [Fact]
        public void ATimeCodeBeforeTheClientsHandlers_CrashesNothing()
        {
            using (TestPlace place = new TestPlace())
            {
                place.SetCardTime(26, 12, 10, 23, 59, 1, LOCKED_AND_VALID);
                RunService(() =>
                {
                    new ClientPipe();  // no handlers yet: the time waiting at the service comes at once
                    // Gives the waiting time code time to reach the client that has no handlers.
                    Thread.Sleep(500);
                    Connect();
                    WaitForReceived(tci => tci.Second == 1);
                });
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void WhileLocked_ThePCclockIsSetFromTheCard_OnlyWithPCupdateOn(bool enablePCupdate)
        {
            using (TestPlace place = new TestPlace())
            {
                // Time zone 24 is the value left after a failed LoadSettings.
                place.SaveSettings(24, 0, 0, 0, enablePCupdate);
                RunService(() =>
                {
                    // the first update comes after 15 locked seconds
                    for (int second = 0; second < 20; second++)
                    {
                        place.SetCardTime(26, 12, 10, 23, 59, second, LOCKED_AND_VALID);
                        // 100 ms per card second, so 20 card seconds take about 2 s.
                        Thread.Sleep(100);
                    }
                });

                if (enablePCupdate)
                    Assert.Matches(@"^2026-12-10 23:59:1\d\n$", File.ReadAllText(place.Dir + "clock.log"));
                else
                    Assert.False(File.Exists(place.Dir + "clock.log"));
            }
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PCI273_Lib;
using PCI273control;
using Xunit;

namespace PC273.Tests
{
    public class ControlPanelTests
    {
        //**************************************************************
        // The real control panel window, shown, and closed with its   *
        // Close button; a service it ran is stopped and waited for    *
        //**************************************************************
        private sealed class Panel : IDisposable
        {
            public readonly frm273 Form = new frm273();
            private string _ServiceProcess;

            public Panel()
            {
                Form.Show();
            }

            public T Get<T>(string field)
            {
                // Reads frm273's private fields by name, so renaming a field there leaves GetField
                // null and fails here with NullReferenceException.
                return (T)typeof(frm273).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
            }

            public string Text(string label)
            {
                return Get<Label>(label).Text;
            }

            public void Call(string method, params object[] args)
            {
                typeof(frm273).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, args);
            }

            // As the service's pipe hands it on
            public void ReceiveCardTime(TimeCodeInfo tci)
            {
                // A null sender, as when the pipe raises the event.
                Call("clientPipe_TimeCodeReceived", null, new TimeCodeEventArgs(tci));
            }

            // The running service's process, to be waited for at the end
            public void NoteService()
            {
                // The lock file that the ServiceController stub names after the service.
                // /proc/<pid> exists only while that process lives.
                _ServiceProcess = "/proc/" + File.ReadAllText(Path.Combine(Path.GetTempPath(), "PC-273.lock")).Trim();
            }

            public void Dispose()
            {
                // Close the window first, then stop a service left running by a failed test.
                // Waiting for its /proc folder to go keeps the next test from finding it still
                // alive.
                Get<Button>("btnClose").PerformClick();
                new PC273serviceController().Stop();
                if (_ServiceProcess != null)
                    TestPlace.WaitFor(() => !Directory.Exists(_ServiceProcess));
            }
        }

        // The service's ends of its pipe's connections: Mono's pipe is a Unix socket
        private static int PipeConnections()
        {
            // In /proc/net/unix, 03 in the St column marks a connected socket, so a listening
            // socket isn't counted.
            return File.ReadAllLines("/proc/net/unix").Count(line => line.EndsWith("CoreFxPipe_ES273PIPE") && line.Contains(" 03 "));
        }

        private static TimeCodeInfo CardTime(int year, int month, int day, bool isDOY)
        {
            TimeCodeInfo tci = new TimeCodeInfo();
            tci.Year = year;
            tci.Month = month;
            tci.Day = day;
            // Shown only when IsDOY is set; otherwise Month and Day are used.
            tci.DOY = 365;
            tci.IsDOY = isDOY;
            tci.Hour = 23;
            tci.Minute = 59;
            tci.Second = 1;
            return tci;
        }

        [Fact]
        public void PCandCardTime_AreShownInEachDisplayFormat()
        {
            string[] pcFormats = { "MM-dd-yyyy  HH:mm:ss", "dd-MM-yyyy  HH:mm:ss", "MMMM dd, yyyy  HH:mm:ss" };
            // Year 26 is shown as 2026, e.g. "12-10-2026" for month 12, day 10 in MM-dd-yyyy.
            string[] cardTexts = { "12-10-2026  23:59:01", "10-12-2026  23:59:01", "December 10, 2026  23:59:01" };

            using (new TestPlace())
            using (Panel panel = new Panel())
            {
                for (int format = 0; format < 3; format++)
                {
                    panel.Get<ComboBox>("cmbDisplayFormat").SelectedIndex = format;
                    DateTime before = DateTime.Now;
                    panel.Call("tmrPCtime_Tick", null, EventArgs.Empty);
                    // The clock may pass a second boundary around the tick, so the text before or
                    // after it is accepted.
                    Assert.Contains(panel.Text("lblPCtime"),
                        new[] { before.ToString(pcFormats[format]), DateTime.Now.ToString(pcFormats[format]) });

                    panel.ReceiveCardTime(CardTime(26, 12, 10, false));
                    Assert.Equal(cardTexts[format], panel.Text("lblCardTime"));
                }

                // With IsDOY the out-of-range year 255 and day 65 are not shown; only DOY and the
                // time are.
                panel.ReceiveCardTime(CardTime(255, 3, 65, true));
                Assert.Equal("365 23:59:01", panel.Text("lblCardTime"));

                // Month 13 can't be displayed as a date.
                panel.ReceiveCardTime(CardTime(26, 13, 10, false));
                Assert.Equal("Invalid Time", panel.Text("lblCardTime"));
            }
        }

        [Theory]
        [InlineData(true, 0, "Locked")]
        [InlineData(false, 1, "Unlocked for 1 Second")]
        [InlineData(false, 59, "Unlocked for 59 Seconds")]
        [InlineData(false, 60, "Unlocked for 1 Minute")]
        [InlineData(false, 150, "Unlocked for 2 Minutes")]
        [InlineData(false, 3600, "Unlocked for 1 Hour")]
        [InlineData(false, 3660, "Unlocked for 1 Hour 1 Minute")]
        [InlineData(false, 3720, "Unlocked for 1 Hour 2 Minutes")]
        [InlineData(false, 7200, "Unlocked for 2 Hours ")]
        [InlineData(false, 7260, "Unlocked for 2 Hours 1 Minute")]
        [InlineData(false, 7320, "Unlocked for 2 Hours 2 Minutes")]
        public void LockStatus_SaysLockedOrHowLongUnlocked(bool isLocked, int secondsSinceLoss, string text)
        {
            using (new TestPlace())
            using (Panel panel = new Panel())
            {
                TimeCodeInfo tci = CardTime(26, 12, 10, false);
                tci.IsLocked = isLocked;
                tci.SecondsSinceLoss = secondsSinceLoss;
                panel.ReceiveCardTime(tci);
                Assert.Equal(text, panel.Text("lblLockStatus"));
            }
        }

        [Fact]
        public void Settings_AreLoadedChangedAppliedAndSaved()
        {
            using (TestPlace place = new TestPlace())
            {
                // In order: hour offset, time code, update frequency and display format indexes,
                // then update enabled.
                place.SaveSettings(30, 7, 3, 1, true);

                using (Panel panel = new Panel())
                {
                    Assert.Equal(30, panel.Get<ComboBox>("cmbHourOffset").SelectedIndex);
                    Assert.Equal(7, panel.Get<ComboBox>("cmbTimeCode").SelectedIndex);
                    Assert.Equal(3, panel.Get<ComboBox>("cmbUpdateFrequency").SelectedIndex);
                    Assert.Equal(1, panel.Get<ComboBox>("cmbDisplayFormat").SelectedIndex);
                    Assert.True(panel.Get<CheckBox>("chkEnableUpdate").Checked);
                    // Loading settings doesn't count as a change, so there is nothing to apply
                    // yet.
                    Assert.False(panel.Get<Button>("btnApply").Enabled);

                    panel.Get<ComboBox>("cmbDisplayFormat").SelectedIndex = 2;
                    Assert.True(panel.Get<Button>("btnApply").Enabled);
                    Assert.Equal("Click 'Apply' for settings to be saved.", panel.Get<ToolStripStatusLabel>("tsslStatus").Text);

                    panel.Get<Button>("btnApply").PerformClick();
                    Assert.False(panel.Get<Button>("btnApply").Enabled);
                    Assert.Equal("Start service for settings to take effect.", panel.Get<ToolStripStatusLabel>("tsslStatus").Text);
                }

                UnitSettings saved = new UnitSettings();
                Assert.True(saved.LoadSettings(place.Dir + "Settings"));
                Assert.Equal(2, saved.DisplayFormat);
                // TimeZone is saved as the hour offset list's index, 30 here.
                Assert.Equal(30, saved.TimeZone);
                Assert.Equal(7, saved.InputTimecode);
                Assert.Equal(3, saved.UpdateFrequency);
                Assert.True(saved.EnablePCupdate);
            }
        }

        [Fact]
        public void SettingsOutOfRange_FallBackToTheDefaults()
        {
            using (TestPlace place = new TestPlace())
            {
                // Each value is outside its list; the hour offset falls back to index 24, the
                // other lists to 0.
                place.SaveSettings(49, 16, 5, -1, false);

                using (Panel panel = new Panel())
                {
                    Assert.Equal(24, panel.Get<ComboBox>("cmbHourOffset").SelectedIndex);
                    Assert.Equal(0, panel.Get<ComboBox>("cmbTimeCode").SelectedIndex);
                    Assert.Equal(0, panel.Get<ComboBox>("cmbUpdateFrequency").SelectedIndex);
                    Assert.Equal(0, panel.Get<ComboBox>("cmbDisplayFormat").SelectedIndex);
                    Assert.False(panel.Get<Button>("btnApply").Enabled);
                }
            }
        }

        [Fact]
        public void StartService_ShowsTheCardTime_StopService_ShowsDashes()
        {
            using (TestPlace place = new TestPlace())
            using (Panel panel = new Panel())
            {
                // The card holds a valid, locked time before the service starts, so its first read
                // shows it.
                place.SetCardTime(26, 12, 10, 23, 59, 1, TestPlace.LOCKED | TestPlace.DATE_AND_TIME_VALID);
                Button serviceControl = panel.Get<Button>("btnServiceControll");
                Assert.Equal("Service is stopped", panel.Text("lblServiceStatus"));

                serviceControl.PerformClick();
                Assert.Equal("Service is running", panel.Text("lblServiceStatus"));
                Assert.Equal("Stop Service", serviceControl.Text);
                panel.NoteService();
                // The time arrives over the pipe some time after the start, so it is waited for.
                TestPlace.WaitFor(() => panel.Text("lblCardTime") == "12-10-2026  23:59:01");
                Assert.Equal("Locked", panel.Text("lblLockStatus"));
                Thread.Sleep(1000);  // the watch thread saw it running too
                // The watch thread's own sight of the running service must not open a second
                // connection.
                Assert.Equal(1, PipeConnections());

                panel.Get<CheckBox>("chkEnableUpdate").Checked = true;
                panel.Get<Button>("btnApply").PerformClick();
                // The service is running now, so it must be restarted rather than just started.
                Assert.Equal("Stop and start service for settings to take effect.", panel.Get<ToolStripStatusLabel>("tsslStatus").Text);

                serviceControl.PerformClick();
                Assert.Equal("Service is stopped", panel.Text("lblServiceStatus"));
                Assert.Equal("Start Service", serviceControl.Text);
                Assert.Equal("----", panel.Text("lblCardTime"));
            }
        }

        [Fact]
        public void AServiceStartedElsewhere_IsFoundAndConnected_AndItsEndShowsDashes()
        {
            using (TestPlace place = new TestPlace())
            using (Panel panel = new Panel())
            {
                place.SetCardTime(26, 12, 10, 23, 59, 1, TestPlace.LOCKED | TestPlace.DATE_AND_TIME_VALID);

                // Started without the panel's button, so only the panel's own watch can find and
                // connect to it.
                new PC273serviceController().Start();
                TestPlace.WaitFor(() => panel.Text("lblCardTime") == "12-10-2026  23:59:01");
                panel.NoteService();
                Assert.Equal("Service is running", panel.Text("lblServiceStatus"));

                new PC273serviceController().Stop();
                // The panel learns of the stop by itself and later, so the dashes are waited for.
                TestPlace.WaitFor(() => panel.Text("lblCardTime") == "----");
                Assert.Equal("Service is stopped", panel.Text("lblServiceStatus"));
            }
        }
    }
}

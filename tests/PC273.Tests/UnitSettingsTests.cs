using System.IO;
using PCI273_Lib;
using Xunit;

namespace PC273.Tests
{
    public class UnitSettingsTests
    {
        [Fact]
        public void SaveSettings_WritesAllSixSettings_LoadSettingsReadsThemBack()
        {
            using (TestPlace place = new TestPlace())
            {
                UnitSettings saved = new UnitSettings();
                // Each number differs from the others and the two flags differ, so a value saved
                // or loaded into the wrong setting fails an assertion.
                saved.UpdateFrequency = 3;
                saved.EnableLogging = false;
                saved.InputTimecode = 7;
                saved.DisplayFormat = 2;
                saved.TimeZone = 30;
                saved.EnablePCupdate = true;
                // SaveSettings takes no path, so the test passes only if it writes the file that
                // place.Dir + "Settings" names.
                saved.SaveSettings();

                UnitSettings loaded = new UnitSettings();
                Assert.True(loaded.LoadSettings(place.Dir + "Settings"));
                Assert.Equal(3, loaded.UpdateFrequency);
                Assert.False(loaded.EnableLogging);
                Assert.Equal(7, loaded.InputTimecode);
                Assert.Equal(2, loaded.DisplayFormat);
                Assert.Equal(30, loaded.TimeZone);
                Assert.True(loaded.EnablePCupdate);
            }
        }

        [Fact]
        public void LoadSettings_AnswersFalse_ForAMissingFileAndForAFileWithNoSettings()
        {
            using (TestPlace place = new TestPlace())
            {
                UnitSettings settings = new UnitSettings();
                // This test has not yet written the Settings file, so this call covers the
                // missing-file case.
                Assert.False(settings.LoadSettings(place.Dir + "Settings"));

                File.WriteAllText(place.Dir + "Settings", "no settings here");
                Assert.False(settings.LoadSettings(place.Dir + "Settings"));
                // Neither failed load may change TimeZone from 24 on this new instance.
                Assert.Equal(24, settings.TimeZone);
            }
        }
    }
}

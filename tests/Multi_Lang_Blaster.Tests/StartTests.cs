/*
 * Checks that settings saved to data/settings.cfg reach the next Win, including the static API
 * key. Also checks that a missing or truncated file gives the defaults, and that log appends to
 * logs/log.txt. Each test builds a Win to reload settings, so the file on disk is state these
 * tests share, and it is deleted after use.
 */
using Multi_Lang_Blaster.melratorYT;
using System.IO;
using Xunit;

namespace Multi_Lang_Blaster.Tests
{
    public class StartTests
    {
        private static readonly string settingsFile = Path.Combine(Win.dir, "data", "settings.cfg");

        [Fact]
        public void SettingsSavedComeBackAtTheNextStart()
        {
            Settings set = Fixture.Window.set;
            set.custom_api_key = "key-from-settings";
            set.use_proxy = true;
            set.proxy_ip = "127.0.0.1";
            set.proxy_port = 3128;
            set.also_generate_competitors = true;
            set.Save();

            // A new Win reads the file just saved and also creates the Default campaign's Images
            // folder and the logs folder.
            Win next = new Win();

            Assert.Equal("key-from-settings", next.set.custom_api_key);
            Assert.Equal("key-from-settings", ytAPI.APIKEY);
            Assert.True(next.set.use_proxy);
            Assert.Equal(3128, next.set.proxy_port);
            Assert.True(next.set.also_generate_competitors);
            Assert.True(Directory.Exists(Path.Combine(Win.dir, "data", "Default", "Images")));
            Assert.True(Directory.Exists(Path.Combine(Win.dir, "logs")));
            // Deleting the file and building one more Win sets the static key back to the default
            // for later tests.
            File.Delete(settingsFile);
            new Win();
        }

        [Fact]
        public void MissingOrCorruptSettingsGiveTheDefaults()
        {
            File.Delete(settingsFile);
            Win first = new Win();
            Assert.Equal("Default", first.SelectedCampaign);
            Assert.Equal(ytAPI.def_api, ytAPI.APIKEY);

            Directory.CreateDirectory(Path.GetDirectoryName(settingsFile));
            // Unclosed XML must not stop start-up; defaults such as target_related being true are
            // used instead.
            File.WriteAllText(settingsFile, "<Settings><selected_campaign>");
            Win second = new Win();
            Assert.Equal("Default", second.SelectedCampaign);
            Assert.True(second.set.target_related);
            File.Delete(settingsFile);
        }

        [Fact]
        public void LogLinesAreAppendedToTheLogFile()
        {
            Fixture.Window.log("a line to find", "test", Win.LogType.Warning);
            string logged = File.ReadAllText(Path.Combine(Win.dir, "logs", "log.txt"));
            // The logged line holds the type, the tag in brackets and then the message.
            Assert.Contains("Warning [test] a line to find", logged);
        }
    }
}

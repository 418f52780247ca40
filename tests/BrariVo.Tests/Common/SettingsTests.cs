using System;
using System.IO;
using System.Threading.Tasks;
using BrariVo.Common.Communication;
using BrariVo.Tests.Stubs;
using Xunit;

namespace BrariVo.Tests.Common
{
    /// <summary>
    /// Settings as IoC joins them: JSONSettingsProvider over SettingsStorage and JSONConverter, in a
    /// local application data folder of the test's own.
    /// </summary>
    [Collection("ServiceLocator")]
    public class SettingsTests : IDisposable
    {
        readonly TempFolder _home = new TempFolder("brarivo-settings-");
        readonly EnvironmentVariables _variables = new EnvironmentVariables();

        public SettingsTests()
        {
            // Mono takes LocalApplicationData from XDG_DATA_HOME.
            _variables.Set("XDG_DATA_HOME", _home.Path);
            _variables.Set("BrariVoHost", null);
        }

        public void Dispose()
        {
            _variables.Dispose();
            _home.Dispose();
        }

        [Fact]
        public async Task SavedSettingsAreReadBack_WithMultiByteTextAcrossReadChunks()
        {
            // 3-byte characters over more than two 4096-byte chunks: at least one chunk edge
            // falls inside a character.
            var name = "Zoë " + new string('日', 3000) + " ☕";
            var settings = await TestApp.LoadSettings();
            Assert.True(string.IsNullOrEmpty(settings.Username));
            settings.Username = name;
            settings.IsPlaySoundsEnabled = true;
            await settings.SaveAsync();

            var file = Path.Combine(_home.Path, "BrariVo", "config.json");
            Assert.True(new FileInfo(file).Length > 2 * 4096);

            var reloaded = await TestApp.LoadSettings();
            Assert.Equal(name, reloaded.Username);
            Assert.True(reloaded.IsPlaySoundsEnabled);
        }

        [Fact]
        public async Task SavedFrameRateIsReadBack_AndTriplesOnlyWhenTheNewMethodIsSwitchedOn()
        {
            var settings = await TestApp.LoadSettings();
            settings.UseNewRecordingMethod = true;
            settings.RecordingFPS = 15;
            await settings.SaveAsync();

            var reloaded = await TestApp.LoadSettings();
            // The drop list writes the method back at each start.
            reloaded.UseNewRecordingMethod = reloaded.UseNewRecordingMethod;
            Assert.Equal(15, reloaded.RecordingFPS);

            reloaded.UseNewRecordingMethod = false;
            reloaded.UseNewRecordingMethod = true;
            Assert.Equal(45, reloaded.RecordingFPS);
        }

        [Fact]
        public async Task UnreadableSettingsFileGivesDefaults()
        {
            Directory.CreateDirectory(Path.Combine(_home.Path, "BrariVo"));
            File.WriteAllText(Path.Combine(_home.Path, "BrariVo", "config.json"), "{ not json");

            var settings = await TestApp.LoadSettings();

            Assert.True(string.IsNullOrEmpty(settings.Username));
            Assert.False(settings.UseStagingEnvironment);
        }

        [Fact]
        public async Task ContextLocatorPicksHostFromSettingOrVariable()
        {
            var settings = await TestApp.LoadSettings();
            var locator = new SettingsContextLocator(settings);

            settings.UseStagingEnvironment = false;
            Assert.Equal("https://app.production.example/", locator.GetHostname());
            Assert.Equal("http://auth.production.example/graphql", locator.GetJwtExchangeHost());
            settings.UseStagingEnvironment = true;
            Assert.Equal("https://app.staging.example/", locator.GetHostname());
            Assert.Equal("http://auth.staging.example/graphql", locator.GetJwtExchangeHost());

            // The process-level variable points both at this machine, whatever the staging flag.
            System.Environment.SetEnvironmentVariable("BrariVoHost", "http://127.0.0.1:5123");
            Assert.Equal("http://127.0.0.1:5123/", locator.GetHostname());
            Assert.Equal("http://127.0.0.1:5123/graphql", locator.GetJwtExchangeHost());
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BrariVo.Common.Communication;
using BrariVo.Common.Configuration;
using BrariVo.Common.Data;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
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
        readonly string _home = Path.Combine(Path.GetTempPath(), "brarivo-settings-" + Guid.NewGuid().ToString("N"));
        readonly string _oldDataHome = System.Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        readonly string _oldHost = System.Environment.GetEnvironmentVariable("BrariVoHost");

        public SettingsTests()
        {
            // Mono takes LocalApplicationData from XDG_DATA_HOME.
            System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", _home);
            System.Environment.SetEnvironmentVariable("BrariVoHost", null);
        }

        public void Dispose()
        {
            System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", _oldDataHome);
            System.Environment.SetEnvironmentVariable("BrariVoHost", _oldHost);
            if (Directory.Exists(_home))
                Directory.Delete(_home, true);
        }

        static async Task<JSONSettingsProvider> LoadSettings()
        {
            var version = new FixedVersion();
            var provider = new JSONSettingsProvider(new SettingsStorage(new VSLogger(), new JSONConverter()), version);
            Locator.Use(provider, version);
            await provider.ReloadAsync();
            return provider;
        }

        [Fact]
        public async Task SavedSettingsAreReadBack_WithMultiByteTextAcrossReadChunks()
        {
            // 3-byte characters over more than two 4096-byte chunks: at least one chunk edge
            // falls inside a character.
            var name = "Zoë " + new string('日', 3000) + " ☕";
            var settings = await LoadSettings();
            Assert.True(string.IsNullOrEmpty(settings.Username));
            settings.Username = name;
            settings.IsPlaySoundsEnabled = true;
            await settings.SaveAsync();

            var file = Path.Combine(_home, "BrariVo", "config.json");
            Assert.True(new FileInfo(file).Length > 2 * 4096);

            var reloaded = await LoadSettings();
            Assert.Equal(name, reloaded.Username);
            Assert.True(reloaded.IsPlaySoundsEnabled);
        }

        [Fact]
        public async Task UnreadableSettingsFileGivesDefaults()
        {
            Directory.CreateDirectory(Path.Combine(_home, "BrariVo"));
            File.WriteAllText(Path.Combine(_home, "BrariVo", "config.json"), "{ not json");

            var settings = await LoadSettings();

            Assert.True(string.IsNullOrEmpty(settings.Username));
            Assert.False(settings.UseStagingEnvironment);
        }

        [Fact]
        public async Task ContextLocatorPicksHostFromSettingOrVariable()
        {
            var settings = await LoadSettings();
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

        class FixedVersion : IVersionInfo
        {
            public string GetName() => "BrariVo";
            public string GetPublic() => "1.0.0";
            public Version GetInternal() => new Version(1, 0, 0, 0);
            public string GetFullName() => "BrariVo 1.0.0";
            public string GetUserAgent() => "BrariVoWin/1.0.0.0";
            public string GetDefaultUserAgent() => "BrariVoWin/1.0.0.0";
            public string InstallationSource => "Direct";
            public bool IsBuildInternal => false;
        }
    }
}

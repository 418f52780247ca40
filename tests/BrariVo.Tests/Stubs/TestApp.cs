using System;
using System.Threading.Tasks;
using BrariVo.Common.Configuration;
using BrariVo.Common.Data;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using BrariVo.Data.Core;
using BrariVo.Tests.Common;

namespace BrariVo.Tests.Stubs
{
    /// <summary>
    /// Settings as IoC joins them (JSONSettingsProvider over SettingsStorage in the local application
    /// data folder), with a fixed version, and the service locator answering with both.
    /// </summary>
    static class TestApp
    {
        public static readonly FixedVersion Version = new FixedVersion();

        public static async Task<JSONSettingsProvider> LoadSettings()
        {
            var settings = new JSONSettingsProvider(new SettingsStorage(new VSLogger(), new JSONConverter()), Version);
            Locator.Use(settings, Version);
            await settings.ReloadAsync();
            return settings;
        }

        public class FixedVersion : IVersionInfo, IUserAgentSource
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

/*
 * Supplies the application's name, version strings and HTTP user agent, reading the versions from
 * the entry assembly's metadata.
 */
using BrariVo.Common.Configuration;
using BrariVo.Data.Core;
using CommonServiceLocator;
using System;
using System.Linq;
using System.Reflection;

namespace BrariVo.Common.UserInterface
{
    public class VersionInfo : IVersionInfo, IUserAgentSource
    {
        public string GetName()
        {
            return System.AppDomain.CurrentDomain.FriendlyName;
        }

        public string GetPublic()
        {
            // First throws InvalidOperationException if the entry assembly has no
            // AssemblyInformationalVersionAttribute.
            return (Assembly.GetEntryAssembly()
                            .GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false)
                            .First() as AssemblyInformationalVersionAttribute).InformationalVersion;
        }

        public Version GetInternal()
        {
            return Assembly.GetEntryAssembly().GetName().Version;
        }

        public string GetFullName()
        {
            return GetName() + " " + GetPublic();
        }

        /// <summary>
        /// A checked, non-empty override from settings wins; otherwise Windows NT platforms get the
        /// detailed default string and any other platform a short fallback.
        /// </summary>
        public string GetUserAgent()
        {
            var settingsProvider = ServiceLocator.Current.GetInstance<ISettingsProvider>();
            if (settingsProvider != null && settingsProvider.OverrideUserAgent.IsChecked && !string.IsNullOrEmpty(settingsProvider.OverrideUserAgent.Data))
            {
                return settingsProvider.OverrideUserAgent.Data;
            }

            if (System.Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                return GetDefaultUserAgent();
            }

            return $"BrariVoWin/{GetInternal()} (Unsupported OS)";
        }

        public string GetDefaultUserAgent()
        {
            // Produces a string shaped like "BrariVoWin/{version}[Direct] (Windows NT
            // {major}.{minor}.{build}; .NET CLR {major}.{minor}.{build})". The interpolated result
            // then serves as the string.Format format string, so any braces in it would be read as
            // format items.
            return string.Format($"BrariVoWin/{GetInternal()}[{InstallationSource}] (Windows NT {System.Environment.OSVersion.Version.Major}.{System.Environment.OSVersion.Version.Minor}.{System.Environment.OSVersion.Version.Build}; " +
                                 $".NET CLR {System.Environment.Version.Major}.{System.Environment.Version.Minor}.{System.Environment.Version.Build})");
        }

        /// <summary>
        /// Fixed values for this implementation; TrackingBucketFactory and the default user agent
        /// embed InstallationSource in brackets.
        /// </summary>
        public string InstallationSource => "Direct";
        public bool IsBuildInternal => false;
    }
}

using BrariVo.Common.UserInterface;

namespace BrariVo.Tests.UI
{
    /// <summary>
    /// Version info of a direct install, version 1.0.0.
    /// </summary>
    class FixedVersion : IVersionInfo
    {
        public string GetName() => "BrariVo";
        public string GetPublic() => "1.0.0";
        public System.Version GetInternal() => new System.Version(1, 0, 0, 0);
        public string GetFullName() => "BrariVo 1.0.0";
        public string GetUserAgent() => "BrariVoWin/1.0.0.0";
        public string GetDefaultUserAgent() => "BrariVoWin/1.0.0.0";
        public string InstallationSource => "Direct";
        public bool IsBuildInternal => false;
    }
}

// Plain stand-in for CefSharp's CefSettingsBase, BrowserSettings and CefState: engine and browser
// settings, kept and not acted on.
namespace CefSharp
{
    public enum CefState
    {
        Default,
        Enabled,
        Disabled
    }

    public abstract class CefSettingsBase
    {
        public string CachePath { get; set; }
        public string UserDataPath { get; set; }
    }

    public class BrowserSettings
    {
        public CefState FileAccessFromFileUrls { get; set; }
        public CefState UniversalAccessFromFileUrls { get; set; }
        public CefState WebSecurity { get; set; }
    }
}

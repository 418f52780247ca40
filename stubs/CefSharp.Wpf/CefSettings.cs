// Plain stand-in for CefSharp.Wpf's CefSettings: the engine settings of the WPF browser.
namespace CefSharp.Wpf
{
    public class CefSettings : CefSettingsBase
    {
    }
}

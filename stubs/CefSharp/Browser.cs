// Plain stand-in for CefSharp's browser interfaces and events (IWebBrowser, IFrame,
// FrameLoadEndEventArgs, ILifeSpanHandler) that the program's browser views name.
using System;
using System.Threading.Tasks;

namespace CefSharp
{
    public interface IWebBrowser
    {
        string Address { get; set; }
    }

    public interface IFrame
    {
        bool IsMain { get; }
        string Url { get; }
        Task<string> GetSourceAsync();
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public FrameLoadEndEventArgs(IFrame frame)
        {
            Frame = frame;
        }

        public IFrame Frame { get; }
        public string Url => Frame?.Url;
    }

    /// <summary>Asked before a page opens a popup window.</summary>
    public interface ILifeSpanHandler
    {
        /// <summary>Return true to cancel the popup; or set newBrowser to the browser that shows it.</summary>
        bool OnBeforePopup(IWebBrowser browserControl, string targetUrl, out IWebBrowser newBrowser);
    }
}

/*
 * Hosts a CefSharp browser and hands the main frame's HTML source to the view model after each
 * load. Before InitializeComponent creates the browser, the constructor initialises CEF and clears
 * all stored cookies. If that throws, the exception is ignored and construction continues. Every
 * view attaches its own CustomLifeSpanHandler to its browser.
 */
using System.Windows.Controls;
using CefSharp.Wpf;
using BrariVo.UI.ViewModels;
using CefSharp;
using BrariVo.Common;
using System.Windows;

namespace BrariVo.UI.Views
{
    /// <summary>
    /// Interaction logic for InnerBrowserView.xaml
    /// </summary>
    public partial class InnerBrowserView : UserControl
    {
        #region Properties

        public InnerBrowserViewModel ViewModel
        {
            get { return (InnerBrowserViewModel)DataContext; }
        }

        #endregion

        #region Fields
        /// <summary>
        /// One handler per view, assigned to the browser right after the XAML is loaded.
        /// </summary>
        CustomLifeSpanHandler webhandler = new CustomLifeSpanHandler();
        #endregion

        public InnerBrowserView()
        {
            try
            {
                BrowserSettings bs = new BrowserSettings()
                {
                    FileAccessFromFileUrls = CefState.Enabled,
                    UniversalAccessFromFileUrls = CefState.Enabled,
#pragma warning disable CS0618 // Type or member is obsolete
                    WebSecurity = CefState.Enabled,
#pragma warning restore CS0618 // Type or member is obsolete
                };

                CefSettings settings = new CefSettings();

                Cef.Initialize(settings);

                var cookies = Cef.GetGlobalCookieManager();
                // The visitor marks each cookie for deletion; DeleteCookiesAsync then removes all
                // cookies as well.
                cookies?.VisitAllCookies(new CookieCleanerVisitor());
                cookies?.DeleteCookiesAsync();
            }
            catch
            {
                /// Already been called
            }
            InitializeComponent();
            browser.LifeSpanHandler = webhandler;
        }

        #region Events

        private async void browser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            // Sub-frame loads are ignored so iframes do not replace the page source.
            if (e.Frame.IsMain)
            {
                var content = await e.Frame.GetSourceAsync();
                // CefSharp raises FrameLoadEnd off the WPF thread, so the command runs through the
                // Dispatcher.
                await this.Dispatcher.BeginInvoke(new System.Action(() => { ViewModel.HtmlContentChanged.Execute(content); }));
            }
        }

        #endregion

        private class CookieCleanerVisitor : ICookieVisitor
        {
            public bool Visit(Cookie cookie, int count, int total, ref bool deleteCookie)
            {
                // Setting deleteCookie removes the cookie, and returning true continues to the
                // next one.
                deleteCookie = true;
                return true;
            }
            private bool disposedValue = false;

            /// <summary>
            /// Only records disposal; the visitor holds no resources.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (!disposedValue)
                {
                    disposedValue = true;
                }
            }
            public void Dispose()
            {
                Dispose(true);
            }
        }
    }
}

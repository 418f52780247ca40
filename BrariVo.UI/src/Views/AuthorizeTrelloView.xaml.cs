/*
 * Code-behind for the Trello authorization view, which makes sure CefSharp is initialized for the
 * process before it builds its XAML content and enables Windows Forms interop.
 */
using System.Windows.Controls;
using CefSharp;
using System.Windows.Forms.Integration;
using BrariVo.UI.ViewModels;

namespace BrariVo.UI.Views
{
    /// <summary>
    /// Interaction logic for AuthorizeTrelloView.xaml
    /// </summary>
    public partial class AuthorizeTrelloView : UserControl
    {
        public AuthorizeTrelloViewModel ViewModel => (AuthorizeTrelloViewModel)DataContext;

        public AuthorizeTrelloView()
        {
            var browserSettings = new BrowserSettings
            {
                FileAccessFromFileUrls = CefState.Enabled,
                UniversalAccessFromFileUrls = CefState.Enabled,
                WebSecurity = CefState.Enabled
            };
            
            var settings = new CefSharp.Wpf.CefSettings();

            // Cef.Initialize may run only once per process, so this check lets the view be
            // constructed repeatedly without initializing again.
            if (!Cef.IsInitialized)
            {
                Cef.Initialize(settings);
            }
            
            this.InitializeComponent();
            WindowsFormsHost.EnableWindowsFormsInterop();
        }
    }
}

/*
 * Code-behind for the Slack authorization view: it builds the XAML content, enables Windows Forms
 * interop, and exposes its DataContext cast to AuthorizeSlackViewModel, which throws if another
 * type is set.
 */
using CefSharp;

using System.Windows.Controls;
using System.Windows.Forms.Integration;

using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;

using BrariVo.UI.ViewModels;

namespace BrariVo.UI.Views
{
    /// <summary>
    /// Interaction logic for AuthorizeSlackView.xaml
    /// </summary>
    public partial class AuthorizeSlackView : UserControl
    {
        public AuthorizeSlackViewModel ViewModel => (AuthorizeSlackViewModel)DataContext;

        public AuthorizeSlackView()
        {
            this.InitializeComponent();
            WindowsFormsHost.EnableWindowsFormsInterop();
        }
    }
}

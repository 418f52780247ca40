/*
 * Code-behind for a sign-in view. Its constructor loads the markup and then turns on Windows Forms
 * interop, so keyboard messages reach hosted Windows Forms content correctly.
 */
using System.Windows.Controls;
using System.Windows.Forms.Integration;

namespace BrariVo.UI.Views
{
    using BrariVo.UI.ViewModels;

    public partial class SignInWithGoogleView : UserControl
    {
        public BrariVo.UI.ViewModels.SignInWithGoogleViewModel ViewModel
        {
            get { return (BrariVo.UI.ViewModels.SignInWithGoogleViewModel)this.DataContext; }
        }

        public SignInWithGoogleView()
        {
            this.InitializeComponent();
            WindowsFormsHost.EnableWindowsFormsInterop();
        }
    }
}

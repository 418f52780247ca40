/*
 * Code-behind for the forgot-password view that puts keyboard focus in the UserName box once the
 * control has loaded.
 */
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace BrariVo.UI.Views
{
    /// <summary>
    /// Interaction logic for ForgotPasswordView.xaml
    /// </summary>
    public partial class ForgotPasswordView : UserControl
	{
		public ForgotPasswordView()
		{
			InitializeComponent();

            // Focus waits for Loaded because before then the control is not yet part of a shown
            // window.
            Loaded += ForgotPasswordView_Loaded;
		}

        void ForgotPasswordView_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            UserName.Focus();
        }
	}
}

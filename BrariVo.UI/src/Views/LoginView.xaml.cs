/*
 * Code-behind for the login form that copies the password between the PasswordBox and
 * LoginViewModel by hand. This is needed because PasswordBox.Password cannot be data-bound. On
 * load it focuses the user name, puts the caret after any prefilled text and fills the box from
 * ViewModel.Password. Each later change goes through TypePasswordCommand.
 */
using System.Windows;
using System.Windows.Controls;
using BrariVo.UI.ViewModels;

namespace BrariVo.UI.Views
{
    /// <summary>
    /// Interaction logic for LoginView.xaml
    /// </summary>
    public partial class LoginView : UserControl
    {
        #region Constructor

        public LoginView()
        {
            InitializeComponent();
            Loaded += LoginView_Loaded;
        }

        #endregion

        #region Properties

        private LoginViewModel ViewModel
        {
            get { return (LoginViewModel)DataContext; }
        }

        #endregion

        #region Methods

        void LoginView_Loaded(object sender, RoutedEventArgs e)
        {
            UserName.Focus();
			if (!string.IsNullOrWhiteSpace(UserName.Text))
			{
				UserName.CaretIndex = UserName.Text.Length;
			}
            // Setting Password here raises PasswordChanged, so the stored value also passes back
            // through TypePasswordCommand.
            Password.Password = ViewModel.Password;
        }

        private void Password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = (PasswordBox)sender;
			ViewModel.TypePasswordCommand.Execute(passwordBox.Password);
        }

        #endregion

    }
}

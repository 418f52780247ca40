/*
 * Code-behind for a registration form. On load it focuses the user name box, and it forwards each
 * password edit to the view model's command because the password cannot be bound.
 */
namespace BrariVo.UI.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using BrariVo.UI.ViewModels;

    public partial class RegisterView : UserControl
    {
        public RegisterView()
        {
            this.InitializeComponent();
            this.Loaded += RegisterView_Loaded;
        }

        private void RegisterView_Loaded(object sender, RoutedEventArgs e)
        {
            this.UserName.Focus();
            // If a user name is already filled in, the caret goes to its end so typing appends to
            // it; an empty or blank name leaves the caret alone.
            if (!string.IsNullOrWhiteSpace(this.UserName.Text))
            {
                this.UserName.CaretIndex = this.UserName.Text.Length;
            }
        }

        private RegisterViewModel ViewModel
        {
            get { return (RegisterViewModel)this.DataContext; }
        }

        private void Password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var box = (PasswordBox)sender;
            this.ViewModel.TypePasswordCommand.Execute(box.Password);
        }
    }
}

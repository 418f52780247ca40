/*
 * Keeps a PasswordBox in step with a ProxyViewModel. When the data context changes, the stored
 * proxy password is copied into the box, and each edit in the box is sent back through the view
 * model's command.
 */
namespace BrariVo.UI.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using BrariVo.UI.ViewModels;

    public partial class ProxyView : UserControl
    {
        public ProxyView()
        {
            this.InitializeComponent();
            this.DataContextChanged += ProxyView_DataContextChanged;
        }

        private void ProxyView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.ViewModel != null)
            {
                // PasswordBox.Password is not bindable, so it is set here by hand; a cleared
                // DataContext makes ViewModel null and skips the copy.
                this.Password.Password = this.ViewModel.Config.Password;
            }
        }

        private ProxyViewModel ViewModel
        {
            get { return (ProxyViewModel)this.DataContext; }
        }

        private void Password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var box = (PasswordBox)sender;
            // Sends the whole current text on every change, not only the typed character.
            this.ViewModel.TypePasswordCommand.Execute(box.Password);
        }
    }
}

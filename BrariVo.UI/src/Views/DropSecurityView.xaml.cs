/*
 * Code-behind for the security settings view. On Loaded it tells the view model that the view is
 * ready, it copies the entered password into the bound restriction, and it moves focus to the text
 * box that goes with each ticked option.
 */
using System.Windows.Controls;
using BrariVo.Common.Configuration;
using BrariVo.Common.Model;
using BrariVo.UI.ViewModels;
using GalaSoft.MvvmLight.Ioc;

namespace BrariVo.UI.Views
{
    /// <summary>
    /// Interaction logic for DropSecurityView.xaml
    /// </summary>
    public partial class DropSecurityView : UserControl
    {
        private DropSecurityViewModel ViewModel
        {
            get { return (DropSecurityViewModel)this.DataContext; }
        }

        public DropSecurityView()
        {
            InitializeComponent();
            Loaded += DropSecurityView_Loaded;
        }

        private void DropSecurityView_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // When the view loads without a DataContext, the ready command is not sent.
            if (ViewModel != null)
            {
                ViewModel.ViewIsReadyCommand.Execute(null);
            }
        }

        /// <summary>
        /// PasswordBox.Password cannot be bound, so each change is copied by hand onto the
        /// DropPasswordRestriction in the box's DataContext. Boxes with any other context are
        /// ignored.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            PasswordBox box = (PasswordBox)sender;
            DropPasswordRestriction restriction = box.DataContext as DropPasswordRestriction;

            if (restriction != null)
            {
                restriction.Password = box.Password;
            }
        }

        private void exp_Expanded(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void ImageCheckBox_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Clicking the option moves focus straight to its time box so the value can be typed
            // in.
            this.TimeTextBox.Focus();
        }

        private void ViewsCheckbox_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.ViewsTextbox.Focus();
        }
    }
}

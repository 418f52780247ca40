/*
 * Code-behind for a message banner. When the hide animation finishes, it asks the view model to
 * remove the message that is currently shown.
 */
namespace BrariVo.UI.Views
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using BrariVo.UI.ViewModels;

    public partial class ServerMessagesView : UserControl
    {
        public ServerMessagesView()
        {
            this.InitializeComponent();
        }

        public ServerMessagesViewModel ViewModel
        {
            get { return (ServerMessagesViewModel)this.DataContext; }
        }

        private void ShowMessage_Completed(object sender, EventArgs e)
        {
        }

        private void HideMessage_Completed(object sender, EventArgs e)
        {
            // The current Message is read when the animation ends, so whichever message is current
            // at that moment gets removed.
            this.ViewModel.RemoveMessage(this.ViewModel.Message);
        }
    }
}

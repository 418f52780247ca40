/*
 * Shares to the Slack channel selected in the list, then clears the selection and the message and
 * closes the panel. While the message box has keyboard focus, IgnoreKeyboardEvents is set on the
 * view model.
 */
namespace BrariVo.UI.Viewer.Views
{
  using BrariVo.UI.Viewer.ViewModels;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;

  public partial class IntegrationSlackView : UserControl
  {
    public IntegrationSlackView()
    {
      this.InitializeComponent();
    }

    public MainViewModel ViewModel => (MainViewModel)this.DataContext;

    private void SlackShareButton_Click(object sender, RoutedEventArgs e)
    {
      // SelectedValue is read before the reset below and is null when no channel is selected.
      this.ViewModel.ShareToSlack.Execute(this.SlackChannelsListbox.SelectedValue);
      this.SlackChannelsListbox.SelectedItem = null;
      this.SlackMessageTextbox.Text = string.Empty;
      this.ViewModel.IsSlackPanelOpen = false;
    }

    private void MessageTextbox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
      // Set on focus gain and cleared on focus loss, so the flag is true only while typing in the
      // message box.
      this.ViewModel.IgnoreKeyboardEvents = true;
    }

    private void MessageTextbox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
      this.ViewModel.IgnoreKeyboardEvents = false;
    }
  }
}

/*
 * Drives the Trello share panel. Choosing a board loads its lists through PopulateTrelloLists, and
 * sharing sends the selected list's value. After sharing, every input is reset and the panel is
 * closed. Focus on the message box sets IgnoreKeyboardEvents the same way the Slack panel does.
 */
namespace BrariVo.UI.Viewer.Views
{
  using BrariVo.UI.Viewer.ViewModels;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;

  public partial class IntegrationTrelloView : UserControl
  {
    public IntegrationTrelloView()
    {
      this.InitializeComponent();
    }

    public MainViewModel ViewModel => (MainViewModel)this.DataContext;

    private void TrelloBoardListbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Clearing the board selection also raises this event with a null value; the guard skips the
      // reload then.
      if (TrelloBoardListbox.SelectedValue != null)
      {
        // The list selection is cleared before the lists are reloaded, so a list from the previous
        // board is not kept selected.
        this.TrelloListListbox.SelectedItem = null;
        this.ViewModel.PopulateTrelloLists.Execute(this.TrelloBoardListbox.SelectedValue);
      }
    }

    private void TrelloShareButton_Click(object sender, RoutedEventArgs e)
    {
      this.ViewModel.ShareToTrello.Execute(this.TrelloListListbox.SelectedValue);
      this.TrelloDescriptionTextbox.Text = string.Empty;
      this.TrelloTitleTextbox.Text = string.Empty;
      this.TrelloListListbox.SelectedItem = null;
      // Clearing the board last fires SelectionChanged with null, and the guard above ignores it.
      this.TrelloBoardListbox.SelectedItem = null;
      this.ViewModel.IsTrelloPanelOpen = false;
    }

    private void MessageTextbox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
      this.ViewModel.IgnoreKeyboardEvents = true;
    }

    private void MessageTextbox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
      this.ViewModel.IgnoreKeyboardEvents = false;
    }
  }
}

/*
 * Menu handlers that ask whether to save the current drop before opening comments or the browser.
 * SaveDropFirst turns the answer into Cancel (abort), Yes (save first) or No (go on without
 * saving). The Yes/No result is passed as the command's boolean parameter.
 */
namespace BrariVo.UI.Viewer.Views
{
  using BrariVo.UI.Viewer.ViewModels;
  using System;
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for DropActionsView.xaml
  /// </summary>
  public partial class DropActionsView : UserControl
  {
    public DropActionsView()
    {
      InitializeComponent();
    }

    public MainViewModel ViewModel => (MainViewModel)DataContext;

    private void ViewComments_Click(object sender, RoutedEventArgs e)
    {
      var result = SaveDropFirst();

      if (result == MessageBoxResult.Cancel)
      {
        return;
      }

      ViewModel.ViewCommentsCommand.Execute(result == MessageBoxResult.Yes);
    }

    private void OpenInBrowser_Click(object sender, RoutedEventArgs e)
    {
      // The panel is closed before the prompt, so it stays closed even if the user cancels.
      ViewModel.IsActionsPanelOpen = false;
      var result = SaveDropFirst();

      if (result == MessageBoxResult.Cancel)
      {
        return;
      }

      ViewModel.OpenInBrowserCommand.Execute(result == MessageBoxResult.Yes);
    }

    /// <summary>
    /// If the drop exists and at least one ShapeBox is on the board, it asks Yes/No/Cancel with Yes
    /// as the default. If the drop exists with no shapes, it returns No without asking. If the drop
    /// does not exist yet, it asks Yes/No and maps No to Cancel, because saving is required.
    /// </summary>
    private MessageBoxResult SaveDropFirst()
    {
      if (ViewModel.IsDropCreated)
      {
        if (ViewModel.Board.ShapeContainer.Children.OfType<Shapes.ShapeBox>().Count() > 0)
        {
          return MessageBox.Show("Do you want to first save the file?",
            "confirmation", MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Yes);
        }

        return MessageBoxResult.No;
      }
      else
      {
        var result = MessageBox.Show("You must save the file to continue. Do you want to save the image?",
            "confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes);

        return result == MessageBoxResult.No ? MessageBoxResult.Cancel : MessageBoxResult.Yes;
      }
    }

    private void MenuItem_Click(object sender, RoutedEventArgs e)
    {
      ViewModel.IsActionsPanelOpen = false;
    }
  }
}

/*
 * The copy button's handler clears IsEmbedCodePanelOpen on the view model, which closes the embed
 * code panel.
 */
namespace BrariVo.UI.Viewer.Views
{
  using BrariVo.UI.Viewer.ViewModels;
  using System.Windows;
  using System.Windows.Controls;

  public partial class EmbedCodeView : UserControl
  {
    public EmbedCodeView()
    {
      InitializeComponent();
    }

    public MainViewModel ViewModel => (MainViewModel)DataContext;

    private void EmbedCopyButton_Click(object sender, RoutedEventArgs e)
    {
      ViewModel.IsEmbedCodePanelOpen = false;
    }
  }
}

/*
 * Hosts any content in a window, with WindowContent reading and writing the Content of the
 * Presenter element directly.
 */
using System.Windows;

namespace BrariVo.UI.Views
{
  /// <summary>
  /// Interaction logic for WebBrowserWindow.xaml
  /// </summary>
  public partial class WebBrowserWindow : Window
  {
    public WebBrowserWindow()
    {
      InitializeComponent();
    }

    public object WindowContent
    {
      get => this.Presenter.Content;
      set => this.Presenter.Content = value;
    }
  }
}

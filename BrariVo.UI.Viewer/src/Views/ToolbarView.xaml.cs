/*
 * Code-behind for the toolbar. It filters typed text in the scale box to digits only and has an
 * empty selection handler for the template list.
 */
namespace BrariVo.UI.Viewer.Views
{
  using BrariVo.UI.ViewModels;
  using BrariVo.UI.Viewer.Properties;
  using BrariVo.UI.Viewer.ViewModels;
  using System.Drawing.Imaging;
  using System.Text.RegularExpressions;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;

  /// <summary>
  /// Interaction logic for ToolbarView.xaml
  /// </summary>
  public partial class ToolbarView : UserControl
  {
    public ToolbarView()
    {
      InitializeComponent();
    }

    private void ScaleInput_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
      // The pattern matches any run of non-digits. Setting Handled drops the input, so "5" passes
      // while "-" or "." is rejected.
      Regex regex = new Regex("[^0-9]+"); //regex that matches disallowed text
      e.Handled = regex.IsMatch(e.Text);
    }

    private void DataTemplateListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
    }
  }
}

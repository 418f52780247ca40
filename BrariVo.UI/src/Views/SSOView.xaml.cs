using System.Windows;
using System.Windows.Controls;
using BrariVo.UI.ViewModels;

namespace BrariVo.UI.Views
{
  /// <summary>
  /// View for when a user needs to provide SSO credentials.
  /// </summary>
  public partial class SSOView : UserControl
  {
    /// <summary>
    /// Markup-only view; any behaviour for the credential fields comes from bindings in the XAML,
    /// not from this code-behind.
    /// </summary>
    public SSOView()
    {
      this.InitializeComponent();
    }
  }
}

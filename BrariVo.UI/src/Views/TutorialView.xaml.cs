using System.Windows;
using System.Windows.Controls;

namespace BrariVo.UI.Views
{
  /// <summary>
  /// Interaction logic for TutorialView.xaml
  /// </summary>
  public partial class TutorialView : UserControl
  {
    public TutorialView()
    {
      InitializeComponent();

      // Focus is set on Loaded because the button cannot take keyboard focus before the view is in
      // the visual tree.
      this.Loaded += TutorialView_Loaded;
    }

    private void TutorialView_Loaded(object sender, RoutedEventArgs e)
    {
      // Set the focus to the "Next/Lets Go!" button
      // so that spacebar or enter will do that action
      NextButton.Focus();
    }
  }
}

using System.Windows.Controls;

namespace BrariVo.UI.Views
{
    /// <summary>
    /// Interaction logic for OnboardingView.xaml
    /// </summary>
    public partial class OnboardingView : UserControl
    {
        public OnboardingView()
        {
            // Loads the markup and assigns Subtitle, which stays null until then.
            InitializeComponent();
        }
    }
}

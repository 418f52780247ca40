using System.Windows.Controls;

namespace BrariVo.UI.Views
{
    /// <summary>
    /// Interaction logic for WelcomeToBrariVoView.xaml
    /// </summary>
    public partial class WelcomeToBrariVoView : UserControl
    {
        /// <summary>
        /// Has only the generated component setup; content comes from the XAML.
        /// </summary>
        public WelcomeToBrariVoView()
        {
            InitializeComponent();
        }
    }
}

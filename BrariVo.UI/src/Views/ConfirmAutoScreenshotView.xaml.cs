using System.Windows.Controls;

namespace BrariVo.UI.Views
{
    /// <summary>
    /// Interaction logic for ConfirmAutoScreenshotView.xaml
    /// </summary>
    public partial class ConfirmAutoScreenshotView : UserControl
    {
        public ConfirmAutoScreenshotView()
        {
            InitializeComponent();
        }
    }
}

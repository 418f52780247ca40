using System.Windows.Controls;

namespace BrariVo.UI.Views
{
    /// <summary>
    /// Interaction logic for UpgradeToProView.xaml
    /// </summary>
    public partial class UpgradeToProView : UserControl
    {
        public UpgradeToProView()
        {
            InitializeComponent();
        }
    }
}

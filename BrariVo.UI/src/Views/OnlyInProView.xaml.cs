using System.Windows.Controls;

namespace BrariVo.UI.Views
{
    /// <summary>
    /// Interaction logic for OnlyInProView.xaml
    /// </summary>
    public partial class OnlyInProView : UserControl
    {
        public OnlyInProView()
        {
            InitializeComponent();
        }
    }
}

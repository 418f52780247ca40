using System.Windows.Controls;

namespace BrariVo.UI.Views
{
    /// <summary>
    /// Interaction logic for ConfirmEmailView.xaml
    /// </summary>
    public partial class ConfirmEmailView : UserControl
    {
        public ConfirmEmailView()
        {
            InitializeComponent();
        }
    }
}

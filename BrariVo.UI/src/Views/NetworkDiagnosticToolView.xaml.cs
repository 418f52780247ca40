using System.Windows.Controls;

namespace BrariVo.UI.Views
{
    /// <summary>
    /// Interaction logic for NetworkDiagnosticToolView.xaml
    /// </summary>
    public partial class NetworkDiagnosticToolView : UserControl
    {
        public NetworkDiagnosticToolView()
        {
            InitializeComponent();
        }
    }
}

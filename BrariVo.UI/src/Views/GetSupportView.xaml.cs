using System.Windows.Controls;

namespace BrariVo.UI.Views
{
    /// <summary>
    /// Interaction logic for GetSupportView.xaml
    /// </summary>
    public partial class GetSupportView : UserControl
    {
        public GetSupportView()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace BrariVo.UI.Views
{
    /// <summary>
    /// Interaction logic for WhatsNewView.xaml
    /// </summary>
    public partial class WhatsNewView : UserControl
    {
        /// <summary>
        /// Has only the generated component setup; content comes from the XAML.
        /// </summary>
        public WhatsNewView()
        {
            InitializeComponent();
        }
    }
}

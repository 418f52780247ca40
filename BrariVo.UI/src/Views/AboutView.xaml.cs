using System.Windows.Controls;

namespace BrariVo.UI.Views
{
    /// <summary>
    /// Interaction logic for AboutView.xaml
    /// </summary>
    public partial class AboutView : UserControl
    {
        /// <summary>
        /// Display-only view; its content is defined in XAML.
        /// </summary>
        public AboutView()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace BrariVo.UI.Views
{
    /// <summary>
    /// Interaction logic for DropPasswordView.xaml
    /// </summary>
    public partial class DropPasswordView : UserControl
    {
        /// <summary>
        /// Builds the controls declared in the XAML; no DataContext is assigned here.
        /// </summary>
        public DropPasswordView()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace BrariVo.UI.Views
{
    /// <summary>
    /// Interaction logic for LoadingView.xaml
    /// </summary>
    public partial class LoadingView : UserControl
    {
        /// <summary>
        /// Has no logic of its own; the layout lives in the XAML.
        /// </summary>
        public LoadingView()
        {
            InitializeComponent();
        }
    }
}

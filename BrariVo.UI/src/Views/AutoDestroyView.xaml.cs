using System.Windows.Controls;

namespace BrariVo.UI.Views
{
    /// <summary>
    /// Interaction logic for AutoDestroyView.xaml
    /// </summary>
    public partial class AutoDestroyView : UserControl
    {
        /// <summary>
        /// Builds the controls declared in the XAML; no DataContext is assigned here.
        /// </summary>
        public AutoDestroyView()
        {
            InitializeComponent();
        }
    }
}

using System.Windows;
using System.Windows.Controls;

namespace BrariVo.UI.Controls
{
    /// <summary>
    /// Interaction logic for CountdownView.xaml
    /// </summary>
    public partial class CountdownView : UserControl
    {
        public CountdownView()
        {
            // Must run first so CountdownText exists before use.
            this.InitializeComponent();
        }
    }
}

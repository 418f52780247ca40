/*
 * Tells the ConnectionLostViewModel that the view is ready once it loads; the Loaded handler is
 * attached before InitializeComponent, and the DataContext must be of that view model type by
 * then.
 */
using System.Windows.Controls;
using BrariVo.UI.ViewModels;

namespace BrariVo.UI.Views
{
    /// <summary>
    /// Interaction logic for ConnectionLostView.xaml
    /// </summary>
    public partial class ConnectionLostView : UserControl
    {
        public ConnectionLostView()
        {
            Loaded += ConnectionLostView_Loaded;
            this.InitializeComponent();
        }

        private void ConnectionLostView_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            ((ConnectionLostViewModel)DataContext).ViewIsReady.Execute(null);
        }
    }
}

/*
 * Code-behind for the share-via-email view, which does nothing beyond loading its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using BrariVo.UI.Controls;

namespace BrariVo.UI.Views
{
    /// <summary>
    /// Interaction logic for DropShareViaEmailView.xaml
    /// </summary>
    public partial class DropShareViaEmailView : UserControl
    {
        public DropShareViaEmailView()
        {
            InitializeComponent();
        }
    }
}

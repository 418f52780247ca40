/*
 * Shows a watermark in the search box only while the box has no focus and no text.
 */
using System.Windows;
using System.Windows.Controls;
using BrariVo.Common.Model;
using BrariVo.UI.ViewModels;

namespace BrariVo.UI.Views
{
    /// <summary>
    /// Interaction logic for DropSearchBarView.xaml
    /// </summary>
    public partial class DropSearchBarView : UserControl
    {
        public DropSearchBarView()
        {
            InitializeComponent();
        }

        private void Input_GotFocus(object sender, RoutedEventArgs e)
        {
            Watermark.Visibility = Visibility.Collapsed;            
        }

        private void Input_LostFocus(object sender, RoutedEventArgs e)
        {
            // On losing focus the watermark comes back only if the box is empty, so typed text is
            // never covered.
            if (string.IsNullOrEmpty(Input.Text))
            {
                Watermark.Visibility = Visibility.Visible;
            }
        }
    }
}

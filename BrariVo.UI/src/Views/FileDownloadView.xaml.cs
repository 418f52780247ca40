/*
 * Code-behind for the file download view, which only loads its XAML and holds no logic.
 */
using System.Windows;
using System.Windows.Controls;
using BrariVo.UI.ViewModels;

namespace BrariVo.UI.Views
{
    /// <summary>
    /// Interaction logic for FileDownloadView.xaml
    /// </summary>
    public partial class FileDownloadView : UserControl
    {
        public FileDownloadView()
        {
            InitializeComponent();
        }
    }
}

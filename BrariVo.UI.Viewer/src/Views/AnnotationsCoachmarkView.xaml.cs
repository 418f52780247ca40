/*
 * Code-behind for the annotations coachmark: moving the mouse over it runs a tracking command on
 * the MainViewModel held in DataContext.
 */
using BrariVo.UI.Viewer.ViewModels;
using System.Windows.Controls;
using System.Windows.Input;

namespace BrariVo.UI.Viewer.Views
{
    /// <summary>
    /// Interaction logic for AnnotationsCoachmarkView.xaml
    /// </summary>
    public partial class AnnotationsCoachmarkView : UserControl
    {
        public AnnotationsCoachmarkView()
        {
            InitializeComponent();
        }

        public MainViewModel ViewModel
        {
            // Null while DataContext is unset; throws if it holds another type.
            get { return (MainViewModel)this.DataContext; }
        }

        private void AnnotationsCoachmark_MouseEnter(object sender, MouseEventArgs e)
        {
            // Track the view of the Coachmark tooltip
            ViewModel.TrackAnnotationsCoachmarkDisplayedCommand.Execute(null);
        }
    }
}

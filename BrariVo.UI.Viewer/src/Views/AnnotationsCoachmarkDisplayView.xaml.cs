/*
 * Code-behind for the annotations coachmark: a preview mouse-down on its dismiss button runs the
 * view model's dismiss command, using the MainViewModel taken from DataContext.
 */
using BrariVo.UI.AppLogic;
using BrariVo.UI.Viewer.ViewModels;
using System.Windows.Controls;
using System.Windows.Input;

namespace BrariVo.UI.Viewer.Views
{
    /// <summary>
    /// Interaction logic for AnnotationsCoachmarkDisplayView.xaml
    /// </summary>
    public partial class AnnotationsCoachmarkDisplayView : UserControl
    {
        public AnnotationsCoachmarkDisplayView()
        {
            InitializeComponent();            
        }

        public MainViewModel ViewModel
        {
            // Throws if DataContext is not a MainViewModel.
            get { return (MainViewModel)this.DataContext; }
        }

        private void AnnotationsCoachmarkDismissButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ViewModel.DismissAnnotationsCoachmarkCommand.Execute(null);
        }
    }
}

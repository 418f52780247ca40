/*
 * Code-behind for the coachmark screenshot view; it only loads the control's XAML-defined layout
 * and holds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace BrariVo.UI.Views
{
    /// <summary>
    /// Interaction logic for CoachmarkScreenshotView.xaml
    /// </summary>
    public partial class CoachmarkScreenshotView : UserControl
    {
        #region Constructor

        public CoachmarkScreenshotView()
        {
            InitializeComponent();
        }

        #endregion
    }
}

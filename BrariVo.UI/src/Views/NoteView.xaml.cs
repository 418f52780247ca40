/*
 * Code-behind for the note editor that requests keyboard focus on the note body text box in its
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;
using BrariVo.UI.ViewModels;

namespace BrariVo.UI.Views
{
    /// <summary>
    /// Interaction logic for NoteView.xaml
    /// </summary>
    public partial class NoteView : UserControl
    {
        #region Constructor

        public NoteView()
        {
            InitializeComponent();
            NoteBodyTxt.Focus();
        }

        #endregion
    }
}

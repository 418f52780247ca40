using System.Windows;
using System.Windows.Input;

namespace BrariVo.UI
{
    /// <summary>
    /// Interaction logic for Dialog.xaml
    /// </summary>
    public partial class WindowDialog
    {
        /// <summary>
        /// A borderless dialog that hosts arbitrary content and can be moved by dragging its
        /// border.
        /// </summary>
        public WindowDialog()
        {
            InitializeComponent();
        }

        public override object WindowContent
        {
            get { return Presenter.Content; }
            set { Presenter.Content = value; }
        }

        /// <summary>
        /// DragMove requires the left button to be pressed, so the XAML hooks this to MouseLeftButtonDown.
        /// </summary>
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}

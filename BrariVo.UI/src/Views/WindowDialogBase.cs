/*
 * Serves as the base for dialog windows: borderless, non-resizable, centered on screen and given a
 * transparent background. Derived dialogs override WindowContent to route content into their own
 * presenter.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using BrariVo.Common.ViewModel;
using GalaSoft.MvvmLight.Command;

namespace BrariVo.UI.Views
{
    public class WindowDialogBase : Window
    {
        public WindowDialogBase()
        {
            AllowsTransparency = false;
            Background = new SolidColorBrush(Colors.Transparent);
            WindowStyle = WindowStyle.None;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ResizeMode = ResizeMode.NoResize;
            MouseLeftButtonDown += WindowDialog_MouseLeftButtonDown;
        }

        public virtual object WindowContent { get; set; }

        private void WindowDialog_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            // Escape cancels through the view model. The cast requires a WindowViewModelBase
            // DataContext and throws when DataContext is missing or of another type.
            if (e.Key == Key.Escape)
                ((WindowViewModelBase) DataContext).OnCancel();
        }
    }
}

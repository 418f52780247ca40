/*
 * Puts one small floating icon window on each monitor. Show first closes any windows it already
 * holds, so repeated calls replace the icons instead of stacking them. It then builds a
 * borderless, topmost, transparent window per screen. Each window hosts a FloatingIcon with its
 * own FloatingIconViewModel from the service locator. Close closes and forgets every window and
 * clears IsShowing.
 */
using System.Collections.Generic;
using System.Windows;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using BrariVo.UI.Controls;
using GalaSoft.MvvmLight;
using Media = System.Windows.Media;
using Forms = System.Windows.Forms;


namespace BrariVo.UI.ViewModels
{
    public class FloatingIconManager : ViewModelBase
    {
        private List<BrariVoWindow> _windows = new List<BrariVoWindow>();
        private ScreenHelper _screenHelper = new ScreenHelper();
        public bool IsShowing = false;

        public FloatingIconManager()
        {
        }

        public void Show()
        {
            if (_windows.Count > 0)
            {
                Close();
            }

            int i = 0;
            foreach (var screen in Forms.Screen.AllScreens)
            {
                var window = new BrariVoWindow();
                window.AllowsTransparency = true;
                window.Background = new Media.SolidColorBrush(Media.Colors.Transparent);

                // Each screen gets its own icon and view model from the locator.
                var icon = CommonServiceLocator.ServiceLocator.Current.GetInstance<FloatingIcon>();
                var vm = CommonServiceLocator.ServiceLocator.Current.GetInstance<FloatingIconViewModel>();
                icon.DataContext = vm;
                icon.Screen = screen;
                window.Content = icon;
                window.Topmost = true;
                window.ShowInTaskbar = false;
                window.AllowsTransparency = true;
                window.ResizeMode = ResizeMode.NoResize;
                window.WindowStyle = WindowStyle.None;
                window.WindowStartupLocation = WindowStartupLocation.Manual;
                ScreenHelper.DpiType dpiType = ScreenHelper.DpiType.Effective;
                _screenHelper.GetDpi(screen, dpiType, out uint x, out uint y);
                // Scale comes from the screen's effective DPI against 96, for example 144 DPI
                // gives 1.5. A reported 0 falls back to 1.
                var scale = x > 0 ? (float)x / 96 : 1;
                // At scale 1.5 the window is 96 by 96 units.
                window.Width = 64 * scale;
                window.Height = 64 * scale;
                // The working-area pixels are divided by the scale before adding the 20-unit
                // margin. A Left of 1920 at scale 1.5 gives 1920 / 1.5 + 20 = 1300.
                window.Top = screen.WorkingArea.Top / scale + 20;
                window.Left = screen.WorkingArea.Left / scale + 20;
                
                _windows.Add(window);
                i++;
            }

            // Windows are shown only after all of them have been built.
            foreach (var window in _windows)
            {
                window.Show();
            }

            IsShowing = true;
        }

        public void Close()
        {
            // Every window is closed before the list is cleared, so the list never keeps
            // references to closed windows.
            ForeachWindow(window => { window.Close(); });
            _windows.Clear();
            IsShowing = false;
        }

        private void ForeachWindow(System.Action<BrariVoWindow> @do)
        {
            foreach (var window in _windows)
            {
                @do(window);
            }
        }
    }
}

/*
 * Hosts the borderless, transparent main window as a flyout beside the tray icon. Initialize must
 * run first: it builds the window, creates its handle and subscribes to a global mouse listener.
 * Show places the window next to the tray icon and converts the physical-pixel position to WPF
 * units. Any global mouse-up over a window that does not belong to the flyout's UI dispatcher
 * hides it again. The tray icon service is fetched from the service locator on first use.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using BrariVo.Common.App;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using BrariVo.UI.AppLogic.NotifyIconHelper;
using BrariVo.UI.Views;
using Microsoft.Practices.ServiceLocation;
using Point = System.Drawing.Point;

namespace Uploadinator
{
    public class FlyoutManager
    {
        private IGlobalMouseListener _mouse;
        private ILogger _logger;
        private ISystrayIcon _systrayIcon;
        const int MAIN_WIDTH = 408;
        const int MAIN_HEIGHT = 465;
        
        const int MAIN_LOGIN_WIDTH = 408;
        const int MAIN_LOGIN_HEIGHT = 405;
        
        MainWindow _main;
        IntPtr _mainHandle;
        PresentationSource _mainSource;
        
        public FlyoutManager(ILogger logger, IGlobalMouseListener mouse)
        {
            _logger = logger;
            _mouse = mouse;
        }

        public MainWindow Main { get => _main; }

        public void Initialize()
        {
            _main = new MainWindow();
            _main.Title = "BrariVo";
            _main.AllowsTransparency = true;
            _main.Background = new SolidColorBrush(Colors.Transparent);
            _main.WindowStyle = WindowStyle.None;
            _main.WindowStartupLocation = WindowStartupLocation.Manual;
            _main.ResizeMode = ResizeMode.NoResize;
            _main.ShowInTaskbar = false;
            System.Windows.Forms.Integration.ElementHost.EnableModelessKeyboardInterop(_main);

            var windowInterop = new WindowInteropHelper(_main);
            // EnsureHandle creates the native window without showing it, so the handle exists and
            // can be measured before the first display.
            _mainHandle = windowInterop.EnsureHandle();

            // Showing once at 1 by 1 and hiding at once takes the window through its first show
            // while it is too small to see; the real size is set afterwards.
            _main.Width = 1.0;
            _main.Height = 1.0;
            _main.Show();
            _main.Hide();
            _main.Width = MAIN_WIDTH; //default width
            _main.Height = MAIN_HEIGHT; //default height

            AttachHandlers();
        }

        void AttachHandlers()
        {
            _mouse.MouseUp += MouseListener_MouseUp;
        }

        void MouseListener_MouseUp(object sender, Point e)
        {
            HitTest(e);
        }

        void HitTest(Point e)
        {
            try
            {
                // Finds the window under the physical point. A null HwndSource, where no WPF
                // window is under the point, gives a null dispatcher, which never equals the
                // flyout's, so the flyout hides.
                IntPtr hWnd = NativeMethods.WindowFromPhysicalPoint(new NativeMethods.Point() { X = e.X, Y = e.Y });
                HwndSource hwndSource = HwndSource.FromHwnd(hWnd);
                if (hwndSource?.Dispatcher != _mainSource.CompositionTarget.Dispatcher)
                    Hide();
            }
            catch (Exception exc)
            {
                _logger.Error(exc);
            }
        }

        public void Show()
        {
            EnsureServices();

            var rect = WindowPositioning.GetWindowSize(_mainHandle);
            var position = _systrayIcon.GetWindowPosition(rect.Width, rect.Height);
            // The position is passed with toPoints true, so Relocate treats it as device pixels
            // and scales it to WPF units.
            Relocate(position.X, position.Y, true);

            _main.Topmost = true;
            _main.Show();
            // Activating the first owned window moves focus to a window owned by the flyout, if
            // one is open.
            if (_main.OwnedWindows.Count > 0)
            {
                _main.OwnedWindows[0].Activate();
            }
        }

        public void Hide()
        {
            _main.Hide();
        }

        public void Relocate(double x, double y, bool toPoints)
        {
            if (toPoints)
            {
                if (_mainSource == null)
                    _mainSource = PresentationSource.FromVisual(_main);
                if (_mainSource != null)
                {
                    var matrix = _mainSource.CompositionTarget.TransformToDevice;
                    var dx = matrix.M11;
                    var dy = matrix.M22;
                    // Divides by the DPI scale and caches _mainSource for HitTest. At 150% scaling
                    // M11 is 1.5, so a physical x of 1500 becomes 1000 units. If no presentation
                    // source exists yet, the values pass through unscaled.
                    x = x / dx;
                    y = y / dy;
                }
            }

            _main.Left = x;
            _main.Top = y;
        }

        public void Resize(double width, double height)
        {
            EnsureServices();

            // Repeats the placement steps of Show, using the size the handle reports now, without
            // showing the window.
            var s = WindowPositioning.GetWindowSize(_mainHandle);
            var position = _systrayIcon.GetWindowPosition(s.Width, s.Height);
            Relocate(position.X, position.Y, true);
        }
        
        void EnsureServices()
        {
            if (_systrayIcon == null)
                _systrayIcon = ServiceLocator.Current.GetInstance<ISystrayIcon>();
        }
    }
}

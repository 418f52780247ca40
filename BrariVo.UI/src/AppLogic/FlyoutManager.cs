/*
 * Owns the borderless tray flyout window. Initialize creates and styles MainWindow, and the Show
 * overloads place it beside the taskbar tray or a floating icon, then show it topmost and activate
 * its first owned window. Placement combines taskbar alignment, screen working areas and DPI from
 * ScreenHelper, falling back to fixed positions when a lookup fails. A global mouse listener,
 * hooked lazily by EnsureServices, hit-tests every click: a release outside the app hides the
 * flyout and blocks file drops, and a press outside raises a coaching event. Initialize must run
 * before Show or the context-menu methods, since they use _main.
 */
using BrariVo.Common.Communication;
using BrariVo.Common.Data;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using BrariVo.Common.Win32;
using ZalbeVo;
using BrariVo.UI.AppLogic.NotifyIconHelper;
using BrariVo.UI.Views;
using CommonServiceLocator;
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

namespace BrariVo.UI.AppLogic
{
    public class FlyoutManager
    {
        private ILogger _logger;
        private ISystrayIcon _systrayIcon;

        /// <summary>
        /// Logical size set in Initialize; RetrievePosition uses these constants, not the live
        /// window size, to compute the corner.
        /// </summary>
        private const int MAIN_WIDTH = 412;
        private const int MAIN_HEIGHT = 516;

        private MainWindow _main;
        private PresentationSource _mainSource;
        /// <summary>
        /// Set on each mouse press and read on the following release to decide AllowDropFile.
        /// </summary>
        private bool _lastMouseDownInsideApplication;
        private bool showing = false;
        private bool _allowDropFile = true;
        /// <summary>
        /// Reset to 0 when the flyout shows or a release lands inside the app, and incremented on
        /// each outside release.
        /// </summary>
        private int _outsideClickCounter = 1;
        /// <summary>
        /// Cleared once the window starts closing; only the parameterless Show checks it.
        /// </summary>
        private bool canShow = true;
        private IntPtr _mainHandle = IntPtr.Zero;

        private ScreenHelper _screenHelper = new ScreenHelper();

        public FlyoutManager(ILogger logger)
        {
            _logger = logger;
        }

        public MainWindow Main
        {
            get
            {
                return _main;
            }
        }

        /// <summary>
        /// Set by callers; while true, presses outside the app raise
        /// OnScreenshotCoachingOutsideClick.
        /// </summary>
        public bool ScreenshotCoachingShowing { get; set; }

        /// <summary>
        /// Reading this creates the native window handle if needed, even before the window is first
        /// shown.
        /// </summary>
        private IntPtr MainHandle
        {
            get
            {
                EnsureMainHandle();
                return _mainHandle;
            }
        }

        public void Initialize(IWindowManager manager)
        {
            _main = new MainWindow();
            _main.AllowsTransparency = true;
            _main.WindowStyle = WindowStyle.None;
            _main.ResizeMode = ResizeMode.NoResize;
            _main.WindowStartupLocation = WindowStartupLocation.Manual;
            _main.Width = MAIN_WIDTH;
            _main.Height = MAIN_HEIGHT;
            _main.ShowInTaskbar = false;
            _main.Title = "BrariVo";
            _main.Background = new SolidColorBrush(Colors.Transparent);
            // The tray menu starts with the window manager as DataContext; ShowContextMenu later
            // replaces it with the global commands.
            _main.SystrayContextMenu.DataContext = manager;
            _main.Closing += (s, e) =>
            {
                canShow = false;
            };
            AttachHandlers();
        }

        private void AttachHandlers()
        {
            _main.PasteHotkeyDetected += MainPasteHotkeyDetected;
        }

        public void DetachHandlers()
        {
            _main.PasteHotkeyDetected -= MainPasteHotkeyDetected;
        }

        public event System.EventHandler<RoutedEventArgs> OnPasteEvent;
        public event System.EventHandler OnScreenshotCoachingOutsideClick;

        private void MainPasteHotkeyDetected(object sender, RoutedEventArgs e)
        {
            OnPasteEvent.Invoke(sender, e);
        }

        private void MouseListener_MouseUp(object sender, System.Drawing.Point e)
        {
            HitTestMouseUp(e);
        }

        private void MouseListener_MouseDown(object sender, System.Drawing.Point e)
        {
            HitTestMouseDown(e);
        }

        public bool AllowDropFile
        {
            get
            {
                return _allowDropFile;
            }
        }

        /// <summary>
        /// Finds the window under the release point. A window on the flyout's dispatcher counts as
        /// inside the app, and there a drop is allowed only if the press began outside. Any other
        /// window hides the flyout and blocks drops, and a point over no window changes nothing.
        /// </summary>
        private void HitTestMouseUp(System.Drawing.Point e)
        {
            try
            {
                // Cached on first use; while it is still null every click counts as outside,
                // because the dispatcher test cannot pass.
                if (_mainSource == null)
                {
                    _mainSource = PresentationSource.FromVisual(_main);
                }

                IntPtr hwnd = NativeMethods.WindowFromPhysicalPoint(new NativeMethods.Point()
                {
                    X = e.X,
                    Y = e.Y,
                });

                if (hwnd != IntPtr.Zero)
                {
                    HwndSource hwndSource = HwndSource.FromHwnd(hwnd);

                    if (hwndSource != null
                        && _mainSource != null
                        && hwndSource.Dispatcher == _mainSource.CompositionTarget.Dispatcher)
                    {
                        _allowDropFile = !_lastMouseDownInsideApplication;
                        _outsideClickCounter = 0;
                    }
                    else
                    {
                        // Hide also closes the tray context menu through HideContextMenu.
                        Hide();
                        _allowDropFile = false;
                        _outsideClickCounter++;
                    }
                }
            }
            catch (Exception ex)
            {
                this._logger.Error(new BrariVoFlyoutManagerException("Unable to hit test mouse.", ex), true);
            }
        }

        private void HitTestMouseDown(System.Drawing.Point e)
        {
            try
            {
                if (_mainSource == null)
                {
                    _mainSource = PresentationSource.FromVisual(_main);
                }

                IntPtr hwnd = NativeMethods.WindowFromPhysicalPoint(new NativeMethods.Point()
                {
                    X = e.X,
                    Y = e.Y,
                });

                if (hwnd != IntPtr.Zero)
                {
                    // Recorded for a press on any window, including those of other applications.
                    LastClickedWindow = hwnd;

                    HwndSource hwndSource = HwndSource.FromHwnd(hwnd);

                    if (hwndSource != null
                        && _mainSource != null
                        && hwndSource.Dispatcher == _mainSource.CompositionTarget.Dispatcher)
                    {
                        _lastMouseDownInsideApplication = true;
                    }
                    else
                    {
                        _lastMouseDownInsideApplication = false;
                        // Only presses outside the app raise the coaching event, and only while
                        // ScreenshotCoachingShowing is set.
                        if (ScreenshotCoachingShowing)
                        {
                            OnScreenshotCoachingOutsideClick.Invoke(this, new EventArgs());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this._logger.Error(new BrariVoFlyoutManagerException("Unable to hit test mouse.", ex), true);
            }
        }
        /// <summary>
        /// Handle under the most recent press seen by the global listener.
        /// </summary>
        public IntPtr LastClickedWindow { get; set; }

        public bool IsMainWindowShowing { get { return showing; } }

        #region Public Methods
        public void Show()
        {
            if (!canShow)
                return;

            try
            {
                // Initializes services.
                EnsureServices();

                // Ensure main handle.
                EnsureMainHandle();

                // Calculate window position dynamically.
                var position = WindowPositioning.GetTaskBarInfo();

                // The taskbar's rectangle selects the screen whose DPI and working area are used.
                var centerScreenPoint = new System.Drawing.Rectangle((int)position.Position.X, (int)position.Position.Y, (int)position.Position.Width, (int)position.Position.Height);
                var centerScreen = System.Windows.Forms.Screen.FromRectangle(centerScreenPoint);

                uint dpiX = 96;
                uint dpiY = 96;
                _screenHelper.GetDpi(centerScreen, ScreenHelper.DpiType.Effective, out dpiX, out dpiY);

                // At 96 DPI the corner is computed from taskbar alignment. At any other scale the
                // tray icon's reported position is used instead and converted by Relocate.
                if (dpiX == 96 && dpiY == 96)
                {
                    var windowPosition = this.RetrievePosition(position, centerScreen, dpiX, dpiY);
                    this._main.Left = windowPosition.X;
                    this._main.Top = windowPosition.Y;
                }
                else
                {
                    var cursor = GetPosition();
                    this.Relocate(cursor.X, cursor.Y, true);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Flyout Error getting window position", ex, true);
            }

            // Showing is attempted even when positioning failed, leaving the previous Left and Top
            // in place.
            try
            {
                _main.Topmost = true;
                _main.Show();
                _main.Activate();

                this.showing = true;

                // An owned dialog is activated after the flyout so it stays in front of it.
                if (_main.OwnedWindows.Count > 0)
                {
                    _main.OwnedWindows[0].Activate();
                }

                _outsideClickCounter = 0;
            }
            catch (Exception ex)
            {
                _logger.Error("Flyout Error showing window", ex, true);
            }
        }

        public void Show(FloatingIconPosition position)
        {
            if (position == null)
                return;

            // Initializes services.
            this.EnsureServices();

            // Ensure main handle.
            this.EnsureMainHandle();

            Point point = default(Point);

            // Each quadrant anchors the matching window corner at the icon with an 8-unit overlap,
            // e.g. BottomRight at (1000, 700) with a 412x516 window gives (596, 192).
            switch (position.Quadrant)
            {
                case ScreenQuadrant.TopLeft:
                    point = new Point()
                    {
                        X = position.Point.X - 8,
                        Y = position.Point.Y - 8
                    };
                    break;

                case ScreenQuadrant.TopRight:
                    point = new Point()
                    {
                        X = position.Point.X - _main.ActualWidth + 8,
                        Y = position.Point.Y - 8
                    };
                    break;

                case ScreenQuadrant.BottomLeft:
                    point = new Point()
                    {
                        X = position.Point.X - 8,
                        Y = position.Point.Y - _main.ActualHeight + 8
                    };
                    break;

                case ScreenQuadrant.BottomRight:
                    point = new Point()
                    {
                        X = position.Point.X - _main.ActualWidth + 8,
                        Y = position.Point.Y - _main.ActualHeight + 8
                    };
                    break;
            }

            // Relocate scales by the primary screen's DPI. Unlike the other overload, nothing in
            // this method catches exceptions.
            this.Relocate(point.X, point.Y, true);

            _main.Topmost = true;
            _main.Show();
            _main.Activate();

            showing = true;

            if (_main.OwnedWindows.Count > 0)
            {
                _main.OwnedWindows[0].Activate();
            }

            _outsideClickCounter = 0;
        }

        private Point GetDefaultWindowPosition(Rect windowbounds)
        {
            var bounds = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;

            // Bottom-right corner of the primary working area, used when the tray icon cannot
            // report a position.
            return new Point(bounds.Right - windowbounds.Width,
                bounds.Bottom - windowbounds.Height);
        }

        public void Hide()
        {
            if (_main != null)
                _main.Hide();

            showing = false;

            HideContextMenu();
        }

        /// <summary>
        /// Converts physical pixels to WPF units using the primary screen's DPI, e.g. x 1500 at 144
        /// DPI gives 1500 / 1.5 = 1000. If the DPI lookup fails the raw values are used, and
        /// toPoints false does nothing.
        /// </summary>
        public void Relocate(double x, double y, bool toPoints)
        {
            if (toPoints)
            {
                try
                {
                    uint dpiX = 96;
                    uint dpiY = 96;

                    _screenHelper.GetDpi(System.Windows.Forms.Screen.PrimaryScreen, ScreenHelper.DpiType.Effective, out dpiX, out dpiY);

                    this._main.Left = x / (dpiX / 96f);
                    this._main.Top = y / (dpiY / 96f);
                }
                catch
                {
                    this._main.Left = x;
                    this._main.Top = y;
                }
            }
        }

        public void Resize(double width, double height)
        {
            EnsureServices();

            // Repositions once the dispatcher is idle, after the layout from the resize has
            // settled.
            BrariVoApplication.InvokeOnDispatcher(DispatcherPriority.ApplicationIdle, () =>
           {
               var position = GetPosition();

               Relocate(position.X, position.Y, true);
           });
        }

        /// <summary>
        /// Starts from the default corner, then asks the tray icon for a position based on the
        /// window's current size; if that fails, the error is logged and the default is returned.
        /// </summary>
        public Point GetPosition()
        {
            var size = NotifyIconHelper.WindowPositioning.GetWindowSize(MainHandle);
            Point position = GetDefaultWindowPosition(size);

            try
            {
                position = _systrayIcon.GetWindowPosition(size.Width, size.Height);
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoFlyoutManagerException("Unable to get window position.", ex), true);
            }

            return position;
        }
        public Point GetDpi()
        {
            return _systrayIcon.GetDpi();
        }

        public void ShowContextMenu()
        {
            // The tray menu runs the global menu commands, made once the window manager exists,
            // with the hotkeys current at this moment.
            var commands = ServiceLocator.Current.GetInstance<BrariVo.UI.ViewModels.GlobalContextMenuCommands>();
            commands.RefreshCommandGestures();
            this._main.SystrayContextMenu.DataContext = commands;
            if (!this._main.SystrayContextMenu.IsOpen)
            {
                this._main.SystrayContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Hide calls this, so any outside release also closes an open tray menu.
        /// </summary>
        public void HideContextMenu()
        {
            if (this._main.SystrayContextMenu.IsOpen)
            {
                this._main.SystrayContextMenu.IsOpen = false;
            }
        }
        #endregion

        #region Private Methods
        private void EnsureServices()
        {
            // Services are resolved on the first Show or Resize; the null check means the mouse
            // handlers are attached only once however often this runs.
            if (_systrayIcon == null)
            {
                _systrayIcon = CommonServiceLocator.ServiceLocator.Current.GetInstance<ISystrayIcon>();
            }
            if (_mouse == null)
            {
                // Clicks anywhere on screen are hit-tested: an outside click hides the flyout, and
                // a drag that began inside the app may not be dropped on it.
                _mouse = CommonServiceLocator.ServiceLocator.Current.GetInstance<IGlobalMouseListener>();
                _mouse.MouseDown += MouseListener_MouseDown;
                _mouse.MouseUp += MouseListener_MouseUp;
            }
            // A window pick unhooks the shared listener when it ends, so it is hooked again here.
            _mouse.Subscribe();
        }

        private IGlobalMouseListener _mouse;

        private void EnsureMainHandle()
        {
            if (_mainHandle == IntPtr.Zero)
            {
                WindowInteropHelper helper = new WindowInteropHelper(this._main);

                // EnsureHandle creates the HWND when the window has none yet; the next line then
                // reads the handle either way.
                if (helper.Handle == IntPtr.Zero)
                {
                    _mainHandle = helper.EnsureHandle();
                }

                _mainHandle = helper.Handle;
            }
        }

        /// <summary>
        /// Puts the flyout in the working-area corner beside the taskbar, scales by DPI, then adds
        /// the working-area origin. Example: a bottom taskbar on a 1920x1040 area at (0,0) and 96
        /// DPI gives (1508, 524).
        /// </summary>
        public Point RetrievePosition(
            NotifyIconHelper.WindowPositioning.TaskBarInfo tbInfo,
            System.Windows.Forms.Screen container,
            float dpiX,
            float dpiY)
        {
            // Stays (1, 1) before scaling and offset if the alignment matches none of the four
            // cases.
            float x = 1;
            float y = 1;

            try
            {
                switch (tbInfo.Alignment)
                {
                    case WindowPositioning.TaskBarAlignment.Left:
                        x = 0;
                        y = container.WorkingArea.Height - MAIN_HEIGHT;
                        break;

                    case WindowPositioning.TaskBarAlignment.Right:
                        x = container.WorkingArea.Width - MAIN_WIDTH;
                        y = container.WorkingArea.Height - MAIN_HEIGHT;
                        break;

                    case WindowPositioning.TaskBarAlignment.Top:
                        x = container.WorkingArea.Width - MAIN_WIDTH;
                        y = 0;
                        break;

                    case WindowPositioning.TaskBarAlignment.Bottom:
                        x = container.WorkingArea.Width - MAIN_WIDTH;
                        y = container.WorkingArea.Height - MAIN_HEIGHT;
                        break;
                }

                // Show reaches this method only at 96 DPI, so there the divisor is 1; the origin
                // offset is added unscaled.
                x /= (dpiX / 96f);
                y /= (dpiY / 96f);

                x += container.WorkingArea.X;
                y += container.WorkingArea.Y;
            }
            catch
            {
                // Any exception places the window at (1, 1).
                x = 1;
                y = 1;
            }

            return new Point(x, y);
        }
        #endregion
    }
}

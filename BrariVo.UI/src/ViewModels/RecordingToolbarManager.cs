/*
 * Places a recording toolbar window and a webcam overlay window around a selected screen area, or
 * at the top centre of a screen in full-screen mode. The constructor builds the webcam window
 * once. Show and Switch build the toolbar window on demand through Generate, size and place both
 * windows, and then Activate shows them. Show asks GetAvailableLocation which sides of the
 * selection, still in device pixels, have room; GetLocation converts the selection to WPF units
 * and picks a point and orientation for ResizeToolbar. The ViewModel property supplies the
 * toolbar's data context in Generate and is written by Show, so it should be assigned before
 * either runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using BrariVo.UI.Controls;
using BrariVo.UI.Properties;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;
using Screen = System.Windows.Forms.Screen;
using System.Linq;
using BrariVo.UI.Views;

namespace BrariVo.UI.ViewModels
{
    public class RecordingToolbarManager
    {
        #region Private

        /// <summary>
        /// Horizontal toolbar size in WPF units. TOOLBAR_HEIGHT also serves as the free margin that
        /// every side must have in GetAvailableLocation.
        /// </summary>
        private const double TOOLBAR_HEIGHT = 45.0;
        private const double TOOLBAR_WIDTH = 730.0;

        /// <summary>
        /// Size used once the toolbar is turned vertical beside the selection; GetLocation clamps
        /// its Y so these 420 units stay inside the screen bounds.
        /// </summary>
        private const double VERTICAL_TOOLBAR_HEIGHT = 420.0;
        private const double VERTICAL_TOOLBAR_WIDTH = 95.0;

        #endregion
        /// <summary>
        /// Toolbar windows built by Generate. The code only uses the first entry, and Close empties
        /// the list so the next Show or Switch builds a fresh one.
        /// </summary>
        private List<ToolbarWindow> _toolbarWindows = new List<ToolbarWindow>();
        private WebcamViewModel _webcamViewModel = new WebcamViewModel();
        private IWindowManager manager = null;
        /// <summary>
        /// Holds the webcam overlay window made in the constructor; only Close(true) empties it.
        /// </summary>
        private List<ToolbarWindow> _webcamWindows = new List<ToolbarWindow>();
        private ScreenHelper _screenHelper = new ScreenHelper();
        /// <summary>
        /// Last selection in device pixels. Rect.Empty means nothing is selected, which makes Show
        /// and Switch skip placement.
        /// </summary>
        private Rect _selectedArea = new Rect();
        /// <summary>
        /// Set by Switch and read only when Generate builds the toolbar, so a change takes effect
        /// on the next rebuild.
        /// </summary>
        private bool _fullScreen = false;
        /// <summary>
        /// Screen for full-screen mode. Generate fills it with the primary screen when it is unset,
        /// and MoveWebcamThumbToOtherScreen replaces it.
        /// </summary>
        private Screen _currentSelectedScreen;
        private RecordingToolbarViewModel _toolbarViewModel;
        private RecordingToolbar toolbar;
        private WebcamView _webcam;

        #region Properties

        /// <summary>
        /// Resolves the window manager first because RealPixelsToWpf needs its main window. The
        /// webcam window is built here but not shown until Activate.
        /// </summary>
        public RecordingToolbarManager()
        {
            manager = CommonServiceLocator.ServiceLocator.Current.GetInstance<IWindowManager>();
            GenerateWebCamWindow();
        }

        internal Rect SelectedArea
        {
            get { return _selectedArea; }
            set
            {
                _selectedArea = value;
            }
        }

        public Screen CurrentScreenSelected => _currentSelectedScreen;

        public RecordingToolbarViewModel ViewModel
        {
            get { return _toolbarViewModel; }
            set { _toolbarViewModel = value; }
        }

        public RecordingToolbar Toolbar => toolbar;

        public WebcamViewModel WebCamViewModel
        {
            get
            {
                return _webcamViewModel;
            }
            set
            {
                _webcamViewModel = value;
            }
        }

        public WebcamView Webcam => _webcam;

        #endregion

        #region Public  Methods

        /// <summary>
        /// Builds a borderless, transparent, topmost window hosting the webcam view bound to the
        /// shared WebcamViewModel, and adds it to the webcam list without showing it.
        /// </summary>
        public void GenerateWebCamWindow()
        {
            var at = new ToolbarWindow();
            at.Title = "Webcam";
            at.WindowStartupLocation = WindowStartupLocation.Manual;
            at.AllowsTransparency = true;
            at.Background = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
            at.Topmost = true;
            at.ShowInTaskbar = false;
            at.WindowStyle = WindowStyle.None;
            at.SizeToContent = SizeToContent.Manual;
            at.ResizeMode = ResizeMode.NoResize;
            // Reactivates itself whenever focus leaves for anything but the toolbar, so the overlay
            // stays on top.
            at.Deactivated += (s, e) => at.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The check runs later on the dispatcher, after focus has settled, so a toolbar
                // window that has just become active is seen and left alone.
                if (((Window)s).IsVisible && !_toolbarWindows.Any(w => w.IsActive))
                    ((Window)s).Activate();
            }));
            _webcam = new WebcamView();
            _webcam.DataContext = _webcamViewModel;
            at.Content = _webcam;
            _webcamWindows.Add(at);
        }

        /// <summary>
        /// Records the mode, then rebuilds the toolbar from scratch while keeping the webcam
        /// window. With no selection, only the flag changes.
        /// </summary>
        public void Switch(bool isFullScreen)
        {
            _fullScreen = isFullScreen;
            if (_selectedArea.Equals(System.Windows.Rect.Empty))
                return;
            Close(false);
            Generate();
            Activate();
        }

        /// <summary>
        /// Places the toolbar beside the given selection and stretches the webcam window over it.
        /// An empty selection closes the toolbar windows instead.
        /// </summary>
        public void Show(Rect selectedArea)
        {
            _selectedArea = selectedArea;
            if (_selectedArea.Equals(System.Windows.Rect.Empty))
            {
                Close(false);
                return;
            }

            // Reuses an existing toolbar window, so repeated calls only move and resize it.
            if (_toolbarWindows.Count == 0)
            {
                Generate();
            }

            var location = GetAvailableLocation(_selectedArea);
            if (location == LocationType.None)
            {
                //if no location then switch to fullscreen
                _toolbarViewModel.IsFullScreenChecked = true;
                // Returns without placing or showing either window.
                return;
            }
            var tWindow = _toolbarWindows.First();
            Screen scr;
            // The screen is picked from the selection.
            if (Screen.AllScreens.Length == 1) // if only 1 monitor
                scr = Screen.PrimaryScreen;
            else
                scr = Screen.FromRectangle(new System.Drawing.Rectangle((int)(_selectedArea.X), (int)(_selectedArea.Y), (int)(_selectedArea.Width), (int)(_selectedArea.Height)));
            // Screen bounds come in device pixels and are turned into WPF units so they match the
            // selection that GetLocation converts.
            var bounds = new Rect(RealPixelsToWpf(new Point(scr.Bounds.Left, scr.Bounds.Top)), RealPixelsToWpf(new Point(scr.Bounds.Right, scr.Bounds.Bottom)));

            Orientation toolbarOrientation = Orientation.Horizontal;
            var position = GetLocation(_selectedArea, location, out toolbarOrientation, bounds);

            //Relocate Toolbar
            RelocateToolbar(tWindow, position.X, position.Y);
            ResizeToolbar(tWindow, _selectedArea, toolbarOrientation);

            // Webcam window coordinates are the device-pixel selection divided by the primary
            // screen's scale. At 144 DPI, s = 1.5, so a 1200-pixel-wide selection gives an
            // 800-unit-wide window.
            var s = GetScaleFactor();
            var wcWindow = _webcamWindows.First();
            wcWindow.Width = _selectedArea.Width / s;
            wcWindow.Height = _selectedArea.Height / s;
            wcWindow.Top = _selectedArea.Top / s;
            wcWindow.Left = _selectedArea.Left / s;

            Activate();
        }

        /// <summary>
        /// Builds the toolbar window with a RecordingToolbar bound to the current view model and
        /// pointing back at this manager. Outside full-screen mode only its height is set here, and
        /// Show sets the rest.
        /// </summary>
        private void Generate()
        {
            var at = new ToolbarWindow();
            at.Title = "BrariVo Recording";
            at.WindowStartupLocation = WindowStartupLocation.Manual;
            at.AllowsTransparency = true;
            at.Background = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
            at.Topmost = true;
            at.ShowInTaskbar = false;
            at.WindowStyle = WindowStyle.None;
            at.SizeToContent = SizeToContent.Manual;
            at.ResizeMode = ResizeMode.NoResize;
            at.Height = TOOLBAR_HEIGHT;
            toolbar = new RecordingToolbar();
            toolbar.DataContext = _toolbarViewModel;
            toolbar.Manager = this;
            toolbar.ChangeOrientation(Orientation.Horizontal);
            at.Content = toolbar;
            // Unlike the webcam window, the toolbar reactivates at once and unconditionally
            // whenever it loses focus.
            at.Deactivated += (s, e) => ((Window)s).Activate();

            if (_fullScreen)
            {
                Screen screen = null;
                if (_currentSelectedScreen == null)
                {
                    screen = Screen.PrimaryScreen;
                    _currentSelectedScreen = screen;
                }
                else
                {
                    screen = _currentSelectedScreen;
                }
                var s = GetScaleFactor();
                at.Width = TOOLBAR_WIDTH;
                at.Height = TOOLBAR_HEIGHT;
                // Centres the toolbar on the screen. For a 1920-pixel screen at left 0 with s =
                // 1.5, 0 + 1280/2 - 730/2 gives Left = 275.
                at.Left = ((screen.Bounds.Left) / s) + ((screen.Bounds.Width / s) / 2.0) - (at.Width / 2.0);
                at.Top = (screen.Bounds.Top) / s;
                // Only the full-screen toolbar can be dragged with the left mouse button.
                at.MouseLeftButtonDown += (sender, ee) => ((Window)sender).DragMove();
                var wcWindow = _webcamWindows.First();
                // In full-screen mode the webcam overlay covers the screen's working area rather
                // than a selection.
                wcWindow.Width = (screen.WorkingArea.Width) / s;
                wcWindow.Height = (screen.WorkingArea.Height) / s;
                wcWindow.Top = (screen.WorkingArea.Top) / s;
                wcWindow.Left = (screen.WorkingArea.Left) / s;
            }
            _toolbarWindows.Add(at);
        }

        /// <summary>
        /// Webcam windows are shown and activated before toolbar windows, so the toolbar takes
        /// focus last and the webcam window's Deactivated check finds it active.
        /// </summary>
        private void Activate()
        {
            foreach (var tW in _webcamWindows)
            {
                tW.Show();
                tW.Activate();
            }
            // Runs once the webcam window is visible and sized, placing the thumbnail without
            // animation.
            _webcam.RelocateThumbWithNoAnimation();

            foreach (var tW in _toolbarWindows)
            {
                tW.Show();
                tW.Activate();
            }
        }

        /// <summary>
        /// Hides without closing, so a later Activate brings back the same windows.
        /// </summary>
        public void Hide()
        {
            foreach (var tW in _webcamWindows)
            {
                tW.Hide();
            }

            foreach (var tW in _toolbarWindows)
            {
                tW.Hide();
            }
        }

        /// <summary>
        /// Uses the same centring formula as Generate but with the caller's width, and refits the
        /// webcam window to the screen's working area. Empty lists are skipped.
        /// </summary>
        public void RelocateFullbarScreen(Screen screen, double width)
        {
            var s = GetScaleFactor();
            if (_toolbarWindows.Count > 0)
            {
                var left = ((screen.Bounds.Left) / s) + ((screen.Bounds.Width / s) / 2.0) - (width / 2.0);
                var top = (screen.Bounds.Top) / s;
                _toolbarWindows.First().Relocate(left, top);
            }
            if (_webcamWindows.Count > 0)
            {
                var wcWindow = _webcamWindows.First();
                wcWindow.Width = (screen.WorkingArea.Width) / s;
                wcWindow.Height = (screen.WorkingArea.Height) / s;
                wcWindow.Top = (screen.WorkingArea.Top) / s;
                wcWindow.Left = (screen.WorkingArea.Left) / s;
                _webcam.RelocateThumbWithNoAnimation();
            }
        }

        /// <summary>
        /// Remembering the screen here makes the next full-screen Generate centre the toolbar on
        /// it; the toolbar itself is not moved.
        /// </summary>
        public void MoveWebcamThumbToOtherScreen(Screen screen)
        {
            _currentSelectedScreen = screen;
            var s = GetScaleFactor();
            if (_webcamWindows.Count > 0)
            {
                var wcWindow = _webcamWindows.First();
                wcWindow.Width = (screen.WorkingArea.Width) / s;
                wcWindow.Height = (screen.WorkingArea.Height) / s;
                wcWindow.Top = (screen.WorkingArea.Top) / s;
                wcWindow.Left = (screen.WorkingArea.Left) / s;
                _webcam.RelocateThumbWithNoAnimation();
            }
        }

        /// <summary>
        /// Toolbar windows are always closed and cleared. The webcam window and its view model are
        /// cleaned up only when closeWebcam is true, and only GenerateWebCamWindow builds a new
        /// one.
        /// </summary>
        public void Close(bool closeWebcam)
        {
            if (closeWebcam)
            {
                WebCamViewModel.Cleanup();
                foreach (var tW in _webcamWindows)
                {
                    tW.Close();
                }
                _webcamWindows.Clear();
            }
            foreach (var tW in _toolbarWindows)
            {
                tW.Close();
            }
            _toolbarWindows.Clear();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Converts device pixels to WPF units through the main window's composition target. At 144
        /// DPI, (1920, 1080) becomes (1280, 720).
        /// </summary>
        private Point RealPixelsToWpf(Point p)
        {
            // PresentationSource needs a window that has been shown, so an unloaded main window is
            // shown and hidden once to create it.
            if (!manager.Main.IsLoaded)
            {
                manager.Main.Show();
                manager.Main.Hide();
            }
            return PresentationSource.FromVisual(manager.Main).CompositionTarget.TransformFromDevice.Transform(p);
        }

        /// <summary>
        /// Returns a flag set of the sides of a device-pixel selection that have room for the
        /// toolbar. Each side is tested against the working area of the screen under the relevant
        /// corner, and None means no side fits.
        /// </summary>
        private LocationType GetAvailableLocation(Rect x)
        {
            LocationType locationType = LocationType.None;
            var p = new System.Drawing.Point((int)x.Left, (int)x.Top);
            var scr = Screen.FromPoint(p);
            var point = new Point(scr.WorkingArea.Left, scr.WorkingArea.Top);
            // Every side uses the 45-unit toolbar height as its margin. A selection top of 30 with
            // a working-area top of 0 gives -15, which is not greater than 0, so Top is not set.
            if (p.Y - TOOLBAR_HEIGHT > point.Y)
            {
                locationType |= LocationType.Top;
            }

            p = new System.Drawing.Point((int)x.Left, (int)x.Bottom);
            scr = Screen.FromPoint(p);
            point = new Point(scr.WorkingArea.Left, scr.WorkingArea.Bottom);
            if (p.Y + TOOLBAR_HEIGHT < point.Y)
            {
                locationType |= LocationType.Bottom;
            }

            p = new System.Drawing.Point((int)x.Left, (int)x.Top);
            scr = Screen.FromPoint(p);
            point = new Point(scr.WorkingArea.Left, scr.WorkingArea.Top);
            if (p.X - TOOLBAR_HEIGHT > point.X)
            {
                locationType |= LocationType.Left;
            }

            p = new System.Drawing.Point((int)x.Right, (int)x.Top);
            scr = Screen.FromPoint(p);
            point = new Point(scr.WorkingArea.Right, scr.WorkingArea.Top);
            if (p.X + TOOLBAR_HEIGHT < point.X)
            {
                locationType |= LocationType.Right;
            }

            return locationType;
        }

        /// <summary>
        /// Turns the selection into WPF units and returns the toolbar's top-left point. It prefers
        /// Bottom, then Top, then Right, then Left, and keeps a 4-unit gap from the selection.
        /// </summary>
        private Point GetLocation(Rect selection, LocationType locationType, out Orientation toolbarOrientation,
            Rect bounds)
        {
            selection = new Rect(RealPixelsToWpf(selection.TopLeft), RealPixelsToWpf(selection.BottomRight));
            toolbarOrientation = Orientation.Horizontal;
            Point p = default(Point);

            if ((locationType & LocationType.Bottom) == LocationType.Bottom)
            {
                p.X = selection.Left + (selection.Width / 2) - (TOOLBAR_WIDTH / 2);
                p.Y = selection.Bottom + 4;

                //if the location is not inside the window then switch to vertical orientation
                if (!bounds.Contains(new Rect(new Point(p.X, p.Y), new Point(p.X + TOOLBAR_WIDTH, p.Y + TOOLBAR_HEIGHT))))
                {
                    // For a selection at Left 100 with Width 200, X = 100 + 100 - 365 = -165,
                    // which is left of a screen starting at 0, so the vertical toolbar goes at X =
                    // 304.
                    if (p.X < bounds.Left)
                    {
                        p.X = selection.Right + 4;
                        p.Y = selection.Top + (selection.Height / 2) - (VERTICAL_TOOLBAR_HEIGHT / 2);
                        if (p.Y < bounds.Top) p.Y = bounds.Top;
                        // The clamps keep the 420-unit vertical toolbar between the screen's top
                        // and bottom. If the screen is shorter than that, the bottom clamp wins.
                        if (p.Y + VERTICAL_TOOLBAR_HEIGHT > bounds.Bottom) p.Y = bounds.Bottom - VERTICAL_TOOLBAR_HEIGHT;
                        toolbarOrientation = Orientation.Vertical;
                    }
                    else if (p.X + TOOLBAR_WIDTH > bounds.Right)
                    {
                        p.X = selection.Left - VERTICAL_TOOLBAR_WIDTH - 4;
                        p.Y = selection.Top + (selection.Height / 2) - (VERTICAL_TOOLBAR_HEIGHT / 2);
                        if (p.Y < bounds.Top) p.Y = bounds.Top;
                        if (p.Y + VERTICAL_TOOLBAR_HEIGHT > bounds.Bottom) p.Y = bounds.Bottom - VERTICAL_TOOLBAR_HEIGHT;
                        toolbarOrientation = Orientation.Vertical;
                    }
                }
            }
            else if ((locationType & LocationType.Top) == LocationType.Top)
            {
                p.X = selection.Left + (selection.Width / 2) - (TOOLBAR_WIDTH / 2);
                p.Y = selection.Top - TOOLBAR_HEIGHT - 4;

                //if the location is not inside the window then switch to vertical orientation
                if (!bounds.Contains(new Rect(new Point(p.X, p.Y), new Point(p.X + TOOLBAR_WIDTH, p.Y + TOOLBAR_HEIGHT))))
                {
                    if (p.X < bounds.Left)
                    {
                        p.X = selection.Right + 4;
                        p.Y = selection.Top + (selection.Height / 2) - (VERTICAL_TOOLBAR_HEIGHT / 2);
                        if (p.Y < bounds.Top) p.Y = bounds.Top;
                        if (p.Y + VERTICAL_TOOLBAR_HEIGHT > bounds.Bottom) p.Y = bounds.Bottom - VERTICAL_TOOLBAR_HEIGHT;
                        toolbarOrientation = Orientation.Vertical;
                    }
                    else if (p.X + TOOLBAR_WIDTH > bounds.Right)
                    {
                        p.X = selection.Left - VERTICAL_TOOLBAR_WIDTH - 4;
                        p.Y = selection.Top + (selection.Height / 2) - (VERTICAL_TOOLBAR_HEIGHT / 2);
                        if (p.Y < bounds.Top) p.Y = bounds.Top;
                        if (p.Y + VERTICAL_TOOLBAR_HEIGHT > bounds.Bottom) p.Y = bounds.Bottom - VERTICAL_TOOLBAR_HEIGHT;
                        toolbarOrientation = Orientation.Vertical;
                    }
                }
            }
            else if ((locationType & LocationType.Right) == LocationType.Right)
            {
                p.X = selection.Right + 4;
                // Centring here uses VERTICAL_TOOLBAR_HEIGHT, and the result is clamped.
                p.Y = selection.Top + (selection.Height / 2) - (VERTICAL_TOOLBAR_HEIGHT / 2);
                if (p.Y < bounds.Top) p.Y = bounds.Top;
                if (p.Y + VERTICAL_TOOLBAR_HEIGHT > bounds.Bottom) p.Y = bounds.Bottom - VERTICAL_TOOLBAR_HEIGHT;
                toolbarOrientation = Orientation.Vertical;
            }
            else if ((locationType & LocationType.Left) == LocationType.Left)
            {
                p.X = selection.Left - VERTICAL_TOOLBAR_WIDTH - 4;
                p.Y = selection.Top + (selection.Height / 2) - (VERTICAL_TOOLBAR_HEIGHT / 2);
                if (p.Y < bounds.Top) p.Y = bounds.Top;
                if (p.Y + VERTICAL_TOOLBAR_HEIGHT > bounds.Bottom) p.Y = bounds.Bottom - VERTICAL_TOOLBAR_HEIGHT;
                toolbarOrientation = Orientation.Vertical;
            }
            else
            {
                // With no matching flag, the Bottom rule is applied through a recursive call.
                p = GetLocation(selection, LocationType.Bottom, out toolbarOrientation, bounds);
            }

            return p;
        }

        /// <summary>
        /// Sizes the window to the horizontal or vertical dimensions and tells its content to
        /// match. The content must be a RecordingToolbar, or the cast throws.
        /// </summary>
        private void ResizeToolbar(Window toolbarWindow, Rect selection, Orientation orientation)
        {
            selection = new Rect(RealPixelsToWpf(selection.TopLeft), RealPixelsToWpf(selection.BottomRight));
            toolbarWindow.Width = orientation == Orientation.Horizontal ? TOOLBAR_WIDTH : VERTICAL_TOOLBAR_WIDTH;
            toolbarWindow.Height = orientation == Orientation.Horizontal ? TOOLBAR_HEIGHT : VERTICAL_TOOLBAR_HEIGHT;
            ((RecordingToolbar)toolbarWindow.Content).ChangeOrientation(orientation);
        }

        private void RelocateToolbar(ToolbarWindow toolbarWindow, double left, double top)
        {
            toolbarWindow.Relocate(left, top);
        }

        /// <summary>
        /// Effective DPI of the primary screen divided by 96, applied to every screen's
        /// coordinates. 144 DPI gives 1.5, and a reported 0 falls back to 1.
        /// </summary>
        private double GetScaleFactor()
        {
            uint dpiX, dpiY;
            _screenHelper.GetDpi(Screen.PrimaryScreen, ScreenHelper.DpiType.Effective, out dpiX, out dpiY);
            return dpiX > 0 ? dpiX / 96.0f : 1.0f;
        }

        #endregion
    }
}

/*
 * Places a floating recording toolbar window beside a screen area that the user selects. Loading
 * the control subscribes it to four view model events and centres the hint text on the primary
 * screen, and unloading removes those handlers. On each selection the code creates the toolbar if
 * it is missing and works out which sides of the area have room. It then places, sizes and shows
 * the toolbar on one such side and forwards the area to the view model; if no side has room, it
 * runs the full-screen command instead. Stop and cancel both close the toolbar window.
 */
namespace BrariVo.UI.Views
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using BrariVo.UI.Common;
    using BrariVo.Common;
    using BrariVo.Common.UserInterface;
    using BrariVo.Common.ViewModel;
    using BrariVo.UI.Controls;
    using BrariVo.UI.ViewModels;
    using Screen = System.Windows.Forms.Screen;

    public partial class ScreenRecordingView : UserControl
    {
        /// <summary>
        /// Thickness of the toolbar: its height when horizontal, its width when vertical, and the
        /// clearance a side of the selection needs before the toolbar can go there.
        /// </summary>
        private const double TOOLBAR_HEIGHT = 40;

        /// <summary>
        /// Created lazily by EnsureToolbarReady; null while no toolbar exists.
        /// </summary>
        private Window _toolbarWindow;

        private List<Window> _fullScreenToolbarWindows = new List<Window>();

        public ScreenRecordingView()
        {
            this.InitializeComponent();
            this.Loaded += ScreenRecordingView_Loaded;
            this.Unloaded += ScreenRecordingView_Unloaded;
        }

        /// <summary>
        /// Removes exactly the handlers attached in Loaded, so a control that is loaded again does
        /// not end up with duplicate handlers.
        /// </summary>
        private void ScreenRecordingView_Unloaded(object sender, RoutedEventArgs e)
        {
            this.ViewModel.RecordingStarted -= ViewModel_RecordingStarted;
            this.ViewModel.RecordingStopped -= ViewModel_RecordingStopped;
            ((WindowViewModelBase)this.ViewModel).Cancel -= ViewModel_Cancel;
            this.ViewModel.AreaSelected -= ViewModel_AreaSelected;
        }

        private void ScreenRecordingView_Loaded(object sender, RoutedEventArgs e)
        {
            this.ViewModel.RecordingStarted += ViewModel_RecordingStarted;
            this.ViewModel.RecordingStopped += ViewModel_RecordingStopped;
            ((WindowViewModelBase)this.ViewModel).Cancel += ViewModel_Cancel;
            this.ViewModel.AreaSelected += ViewModel_AreaSelected;

            try
            {
                // Centre of the primary screen in device pixels; for bounds (0, 0, 1920, 1080)
                // this gives (960, 540), which is then converted to this control's coordinates.
                var primaryScreen = Screen.PrimaryScreen;
                var x = primaryScreen.Bounds.X;
                var y = primaryScreen.Bounds.Y;
                x += primaryScreen.Bounds.Width / 2;
                y += primaryScreen.Bounds.Height / 2;

                var point = new Point(x, y);
                point = this.PointFromScreen(point);

                // The hint's top-left corner goes 200 units left of and 50 units above that
                // centre.
                Canvas.SetLeft(this.Description, point.X - 200);
                Canvas.SetTop(this.Description, point.Y - 50);
                this.Description.Visibility = Visibility.Visible;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Cancel is handled exactly like a stop.
        /// </summary>
        private void ViewModel_Cancel(object sender, EventArgs e)
        {
            this.ViewModel_RecordingStopped(sender, e);
        }

        private void EnsureToolbarReady()
        {
            if (this._toolbarWindow == null)
            {
                // The window is shown as soon as it is built, so later callers only reposition or
                // hide it.
                this._toolbarWindow = this.CreateToolbarWindow(this.ViewModel.Toolbar);
                this._toolbarWindow.Show();
            }
        }

        private Window CreateToolbarWindow(RecordingToolbarViewModel toolbarViewModel)
        {
            var toolbar = new RecordingToolbar();
            toolbar.DataContext = toolbarViewModel;
            // The toolbar starts horizontal; ResizeToolbar switches it when it sits on the left or
            // right side.
            toolbar.ChangeOrientation(Orientation.Horizontal);

            // A transparent, borderless, topmost window with no taskbar entry and a fixed size;
            // ResizeToolbar sets its Width and Height.
            var toolbarWindow = new BrariVoWindow
            {
                WindowStartupLocation = WindowStartupLocation.Manual,
                AllowsTransparency = true,
                Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent),
                Topmost = true,
                ShowInTaskbar = false,
                WindowStyle = WindowStyle.None,
                SizeToContent = SizeToContent.Manual,
                ResizeMode = ResizeMode.NoResize,
                Content = toolbar,
            };

            // Focus lost to anything other than the host window is undone, so the toolbar keeps focus while it is shown.
            toolbarWindow.Deactivated += (s, e) => toolbarWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Runs later on the dispatcher instead of inside the Deactivated handler; a hidden
                // toolbar or an active host window leaves focus where it went.
                var host = Window.GetWindow(this);
                if (((Window)s).IsVisible && (host == null || !host.IsActive))
                {
                    ((Window)s).Activate();
                }
            }));

            // Returned without being shown; EnsureToolbarReady shows it.
            return toolbarWindow;
        }

        /// <summary>
        /// The field is cleared after Close, so later calls to EnsureToolbarReady build a new
        /// window rather than reusing the closed one.
        /// </summary>
        private void ViewModel_RecordingStopped(object sender, EventArgs e)
        {
            // The null check lets a stop followed by a cancel run twice without error; the second
            // call only reaches CloseFullScreenToolbars.
            if (this._toolbarWindow != null)
            {
                this._toolbarWindow.Close();
                this._toolbarWindow = null;
            }

            this.CloseFullScreenToolbars();
        }

        private void CloseFullScreenToolbars()
        {
            foreach (var window in this._fullScreenToolbarWindows)
            {
                window.Close();
            }
        }

        private void ViewModel_AreaSelected(object sender, Rect e)
        {
            // Must come first, because RelocateToolbar and ResizeToolbar use _toolbarWindow
            // without checking it for null.
            this.EnsureToolbarReady();
            // The selection arrives in screen coordinates; both corners are converted to this
            // control's coordinates, which GetLocation and RelocateToolbar work in.
            var area = new Rect(this.PointFromScreen(e.TopLeft), this.PointFromScreen(e.BottomRight));

            var location = this.GetAvailibleLocation(area);
            // No side has room, so full-screen mode is requested, and the area is not sent through
            // AreaSelectedCommand.
            if (location == LocationType.None)
            {
                this.ViewModel.Toolbar.FullScreenCommand.Execute(null);
            }
            else
            {
                Orientation orientation;
                // GetLocation picks one of the free sides and reports whether that side needs a
                // vertical toolbar.
                var toolbarPoint = this.GetLocation(area, location, out orientation);

                this.RelocateToolbar(toolbarPoint.X, toolbarPoint.Y);
                this.ResizeToolbar(area, orientation);
                this.BringToolbarToTheFront();
                // The area reaches the view model only after the toolbar has been placed and
                // shown.
                this.ViewModel.AreaSelectedCommand.Execute(e);
            }
        }

        private void ViewModel_RecordingStarted(object sender, EventArgs e)
        {
            // From the first start onward, the host window reactivates itself whenever it is
            // deactivated; each start adds one more such handler.
            Window.GetWindow(this).Deactivated += (s, er) => ((Window)s).Activate();
        }

        public ScreenRecordingViewModel ViewModel
        {
            // Null when no DataContext is set, and an InvalidCastException when it holds another
            // type; the Loaded and Unloaded handlers rely on it being a ScreenRecordingViewModel.
            get { return (ScreenRecordingViewModel)this.DataContext; }
        }

        private void HideToolbar()
        {
            this.EnsureToolbarReady();
            // Creates the window if needed, so hiding never fails on a null field.
            this._toolbarWindow.Visibility = Visibility.Hidden;
        }

        private void BringToolbarToTheFront()
        {
            this.EnsureToolbarReady();
            this._toolbarWindow.Visibility = Visibility.Visible;
            // Made visible before Activate, since a hidden window cannot take activation.
            this._toolbarWindow.Activate();
        }

        private void RelocateToolbar(double left, double top)
        {
            // GetLocation returns control coordinates, and the window's Left and Top need screen
            // positions.
            var point = this.PointToScreen(new Point(left, top));
            this._toolbarWindow.Left = point.X;
            this._toolbarWindow.Top = point.Y;
        }

        private void ResizeToolbar(Rect selection, Orientation orientation)
        {
            const double TOOLBAR_WIDTH = 500;

            // Horizontal gives 500 × 40; vertical swaps this to 40 × 500.
            this._toolbarWindow.Width = orientation == Orientation.Horizontal ? TOOLBAR_WIDTH : TOOLBAR_HEIGHT;
            this._toolbarWindow.Height = orientation == Orientation.Horizontal ? TOOLBAR_HEIGHT : TOOLBAR_WIDTH;

            ((RecordingToolbar)this._toolbarWindow.Content).ChangeOrientation(orientation);
        }

        private Point GetLocation(Rect selection, LocationType locationType, out Orientation toolbarOrientation)
        {
            toolbarOrientation = Orientation.Horizontal;
            var point = new Point();

            // Flags are tested in the order Bottom, Top, Right, Left, so Top|Right puts a
            // horizontal toolbar above the area at (Left, Top − 40).
            if ((locationType & LocationType.Bottom) == LocationType.Bottom)
            {
                point.X = selection.Left;
                point.Y = selection.Bottom;
            }
            else if ((locationType & LocationType.Top) == LocationType.Top)
            {
                point.X = selection.Left;
                // For a selection whose top is at 100, the toolbar's top is at 60, so its bottom
                // edge touches the selection.
                point.Y = selection.Top - TOOLBAR_HEIGHT;
            }
            else if ((locationType & LocationType.Right) == LocationType.Right)
            {
                point.X = selection.Right;
                point.Y = selection.Top;
                toolbarOrientation = Orientation.Vertical;
            }
            else if ((locationType & LocationType.Left) == LocationType.Left)
            {
                // Vertical toolbars are TOOLBAR_HEIGHT wide, so this puts the toolbar's right edge
                // on the selection's left edge.
                point.X = selection.Left - TOOLBAR_HEIGHT;
                point.Y = selection.Top;
                toolbarOrientation = Orientation.Vertical;
            }
            else
            {
                // Only None reaches here; the recursion with Bottom takes the first branch and
                // puts a horizontal toolbar below. ViewModel_AreaSelected never passes None.
                point = this.GetLocation(selection, LocationType.Bottom, out toolbarOrientation);
            }

            return point;
        }

        /// <summary>
        /// For each side, takes a point on that edge of the selection, finds the screen that
        /// contains it, and converts that screen's working-area edge to control coordinates. The
        /// flag is set only when a 40-unit strip fits strictly inside; a selection bottom of 1000
        /// against a working-area bottom of 1040 fails because 1000 + 40 is not less than 1040.
        /// </summary>
        private LocationType GetAvailibleLocation(Rect x)
        {
            var availibleLocation = LocationType.None;

            // The int casts cut off fractions, so the edge tested can be up to one unit inside the
            // selection.
            var pTop = new System.Drawing.Point((int)x.Left, (int)x.Top);
            var screenTop = Screen.FromPoint(pTop);
            var topPoint = this.PointFromScreen(new Point(screenTop.WorkingArea.Left, screenTop.WorkingArea.Top));
            if (pTop.Y - TOOLBAR_HEIGHT > topPoint.Y)
            {
                availibleLocation |= LocationType.Top;
            }

            var pBottom = new System.Drawing.Point((int)x.Left, (int)x.Bottom);
            var screenBottom = Screen.FromPoint(pBottom);
            var bottomPoint = this.PointFromScreen(new Point(screenBottom.WorkingArea.Left, screenBottom.WorkingArea.Bottom));
            if (pBottom.Y + TOOLBAR_HEIGHT < bottomPoint.Y)
            {
                availibleLocation |= LocationType.Bottom;
            }

            // The left check reuses the top-left corner; the right check uses the top-right
            // corner.
            pTop = new System.Drawing.Point((int)x.Left, (int)x.Top);
            var screenLeft = Screen.FromPoint(pTop);
            var leftPoint = this.PointFromScreen(new Point(screenLeft.WorkingArea.Left, screenLeft.WorkingArea.Top));
            if (pTop.X - TOOLBAR_HEIGHT > leftPoint.X)
            {
                availibleLocation |= LocationType.Left;
            }

            pTop = new System.Drawing.Point((int)x.Right, (int)x.Top);
            var screenRight = Screen.FromPoint(pTop);
            var rightPoint = this.PointFromScreen(new Point(screenRight.WorkingArea.Right, screenRight.WorkingArea.Top));
            if (pTop.X + TOOLBAR_HEIGHT < rightPoint.X)
            {
                availibleLocation |= LocationType.Right;
            }

            return availibleLocation;
        }
    }
}

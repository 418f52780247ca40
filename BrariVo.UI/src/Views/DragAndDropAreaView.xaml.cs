/*
 * Hosts the selection overlay for picking a screen area. When loaded, it chooses the empty-state
 * template and an optional static-content template by keys from the view model context. Overlay
 * selection start and end events are forwarded to view model commands, and the end rectangle is
 * also stored in Area. RefreshEmptyState places the empty-state hint at the primary screen's
 * center and the static content at the selected hole, showing the hint only while no hole is
 * selected. SetClickThrough, reached through Freeze, makes the host window ignore mouse input.
 */
using System;
using System.Windows.Controls;
using System.Runtime.InteropServices;

using BrariVo.UI.Controls;
using BrariVo.UI.ViewModels;

using Screen = System.Windows.Forms.Screen;
using Interop = System.Windows.Interop;

namespace BrariVo.UI.Views
{
    /// <summary>
    /// Interaction logic for DragAndDropAreaView.xaml
    /// </summary>
    public partial class DragAndDropAreaView : UserControl
    {
        /// <summary>
        /// These are Win32 extended window styles; layered and transparent together let mouse
        /// clicks pass through the window to whatever lies beneath it.
        /// </summary>
        const int WS_EX_LAYERED = 0x80000;
        const int WS_EX_TRANSPARENT = 0x20;
        const int GWL_EXSTYLE = (-20);
        const UInt32 LWA_COLORKEY = 0x00000001;
        const UInt32 LWA_ALPHA = 0x00000002;

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool GetLayeredWindowAttributes(IntPtr hWnd,
            out uint crKey, out byte alpha, out uint dwFlags);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool SetLayeredWindowAttributes(IntPtr hWnd,
            /* color key */ UInt32 crKey,
            /* alpha value */ byte alpha,
            /* LWA_ flags */ UInt32 dwFlags);

        public System.Windows.Rect Area { get; set; }

        public DragAndDropAreaView()
        {
            this.InitializeComponent();
            this.Loaded += DragAndDropAreaView_Loaded;
        }

        private void DragAndDropAreaView_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                // Both templates come from this control's resources; the static content keeps its
                // XAML template when no key is given.
                EmptyState.Template = (ControlTemplate)Resources[ViewModel.Context.EmptyState_Key];

                if (!string.IsNullOrEmpty(ViewModel.Context.StaticContent_Key))
                {
                    StaticContent.Template = (ControlTemplate)Resources[ViewModel.Context.StaticContent_Key];
                }
            }

            RefreshEmptyState();
        }

        private DragAndDropAreaViewModel ViewModel
        {
            get { return (DragAndDropAreaViewModel)DataContext; }
        }

        private void Overlay_SelectionStart(object sender, EventArgs<System.Windows.Point> e)
        {
            RefreshEmptyState();
            ViewModel.SelectionStartCommand.Execute(e.Data);
        }

        private void Overlay_SelectionEnd(object sender, EventArgs<System.Windows.Rect> e)
        {
            Area = e.Data;
            ViewModel.SelectionEndCommand.Execute(e.Data);
        }

        public void RefreshEmptyState()
        {
            // Any failure while positioning, such as PointFromScreen throwing when the control is
            // not yet connected to a presentation source, is swallowed so the visibility update
            // below still runs.
            try
            {
                // Position the empty state in the middle of the primary screen
                Screen screen = Screen.PrimaryScreen;
                int x = screen.Bounds.X;
                int y = screen.Bounds.Y;
                x += screen.Bounds.Width / 2;
                y += screen.Bounds.Height / 2;
                var wpfPoint = new System.Windows.Point(x, y);
                // Screen.Bounds is in screen pixels, so PointFromScreen converts the center into
                // this control's coordinates; a 1920x1080 primary screen at the origin gives
                // 960,540 before conversion, and the hint's top-left then sits 200 units left of
                // and 50 units above it.
                wpfPoint = this.PointFromScreen(wpfPoint);
                Canvas.SetLeft(EmptyState, wpfPoint.X - 200);
                Canvas.SetTop(EmptyState, wpfPoint.Y - 50);

                // Position of the static text
                var Rect = Overlay.Hole.Rect;
                double middleX = Rect.Width / 2 + Rect.Left - 15;
                double middleY = Rect.Height / 2 + Rect.Top - 30;
                Canvas.SetLeft(StaticContent, middleX);
                Canvas.SetTop(StaticContent, middleY);
            }
            catch { }

            // VISIBILITY
            {
                // A hole that is neither all zeros nor Rect.Empty counts as a selection and hides
                // the hint; either empty form shows it.
                EmptyState.Visibility = !Overlay.Hole.Rect.Equals(new System.Windows.Rect(0, 0, 0, 0)) && !Overlay.Hole.Rect.Equals(System.Windows.Rect.Empty)
                    ? System.Windows.Visibility.Collapsed
                    : System.Windows.Visibility.Visible;
            }
        }

        public void Freeze()
        {
            SetClickThrough();
        }

        public void SetClickThrough()
        {
            var windowHandle = new Interop.WindowInteropHelper(System.Windows.Window.GetWindow(this)).Handle;
            var extendedStyle = GetWindowLong(windowHandle, GWL_EXSTYLE);
            // OR-ing keeps the window's existing extended styles and only adds the layered and
            // transparent styles.
            SetWindowLong(windowHandle, GWL_EXSTYLE, extendedStyle | WS_EX_LAYERED | WS_EX_TRANSPARENT);
        }

        public void HideOverlay()
        {
            Overlay.Visibility = System.Windows.Visibility.Collapsed;
        }

        public void ShowOverlay()
        {
            Overlay.Visibility = System.Windows.Visibility.Visible;
        }

        public void Select(System.Windows.Rect rect)
        {
            // Applies an absolute rectangle to the overlay, then refreshes so the hint hides and
            // the static content moves to the new hole.
            Overlay.ChangeSelectionAbs(rect);
            RefreshEmptyState();
        }

        public void HideEmptyState()
        {
            EmptyState.Visibility = System.Windows.Visibility.Collapsed;
        }
    }
}

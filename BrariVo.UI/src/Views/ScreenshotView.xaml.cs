/*
 * Lets the user select a screen area for a screenshot. On load it centres the hint text on the
 * primary screen. When a selection starts the hint is hidden; when it ends, a message is placed
 * near the area's centre and the area goes to the view model. The host window is then made
 * click-through with Win32 extended styles.
 */
namespace BrariVo.UI.Views
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using BrariVo.UI.ViewModels;
    using Screen = System.Windows.Forms.Screen;
    using WindowInteropHelper = System.Windows.Interop.WindowInteropHelper;

    public partial class ScreenshotView : UserControl
    {
        /// <summary>
        /// Win32 extended window style bits, and the GWL_EXSTYLE index used to read and write them.
        /// </summary>
        private const int WS_EX_LAYERED = 0x080000;
        private const int WS_EX_TRANSPARENT = 0x000020;
        private const int GWL_EXSTYLE = (-20);
        private const uint LWA_COLORKEY = 0x00000001;
        private const uint LWA_ALPHA = 0x00000002;

        /// <summary>
        /// Raw user32 entry points; SetLastError lets Marshal.GetLastWin32Error report a failed
        /// call.
        /// </summary>
        [DllImport("USER32.DLL", EntryPoint = "GetWindowLong", SetLastError = true)]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("USER32.DLL", EntryPoint = "SetWindowLong", SetLastError = true)]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("USER32.DLL", EntryPoint = "GetLayeredWindowAttributes", SetLastError = true)]
        public static extern bool GetLayeredWindowAttributes(IntPtr hWnd, out UInt32 crKey, out byte alpha, out UInt32 dwFlags);

        [DllImport("USER32.DLL", EntryPoint = "SetLayeredWindowAttributes", SetLastError = true)]
        public static extern bool SetLayeredWindowAttributes(IntPtr hWnd, UInt32 crKey, byte alpha, UInt32 dwFlags);

        public ScreenshotView()
        {
            this.InitializeComponent();
            this.Loaded += ScreenshotView_Loaded;
        }

        private void ScreenshotView_Loaded(object sender, RoutedEventArgs e)
        {
            // Same centring as in the recording view; any failure skips positioning and the
            // Visibility change without stopping the load.
            try
            {
                var primaryScreen = Screen.PrimaryScreen;
                var x = primaryScreen.Bounds.X;
                var y = primaryScreen.Bounds.Y;
                x += primaryScreen.Bounds.Width / 2;
                y += primaryScreen.Bounds.Height / 2;

                var point = new Point(x, y);
                point = this.PointFromScreen(point);

                Canvas.SetLeft(this.Description, point.X - 200);
                Canvas.SetTop(this.Description, point.Y - 50);
                this.Description.Visibility = Visibility.Visible;
            }
            catch
            {
            }
        }

        private ScreenshotViewModel ViewModel
        {
            get { return (ScreenshotViewModel)this.DataContext; }
        }

        private void Overlay_SelectionStart(object sender, EventArgs<Point> e)
        {
            // The hint is hidden as soon as dragging begins.
            this.Description.Visibility = Visibility.Hidden;
        }

        private void Overlay_SelectionEnd(object sender, EventArgs<Rect> e)
        {
            // For a selection at Left 100, Top 50, Width 200, Height 100, the message goes to
            // (185, 70): 15 left of and 30 above the centre at (200, 100).
            double xPosition = e.Data.Width / 2 + e.Data.Left - 15;
            double yPosition = e.Data.Height / 2 + e.Data.Top - 30;

            Canvas.SetLeft(this.StaticMessage, xPosition);
            Canvas.SetTop(this.StaticMessage, yPosition);

            this.ViewModel.AreaSelectedCommand.Execute(e.Data);

            // Runs after the command, so the view model receives the area before the window stops
            // taking mouse input.
            this.SetClickThrough();
        }

        public void SetClickThrough()
        {
            var win = Window.GetWindow(this);
            // Null when the control is not hosted in a window, and then the styles stay as they
            // were.
            if (win != null)
            {
                var hwnd = new WindowInteropHelper(win).Handle;
                var extendedStyle = GetWindowLong(hwnd, GWL_EXSTYLE);
                // The OR keeps the existing extended styles; layered plus transparent lets mouse
                // clicks pass through to the windows underneath.
                SetWindowLong(hwnd, GWL_EXSTYLE, extendedStyle | WS_EX_LAYERED | WS_EX_TRANSPARENT);
            }
        }
    }
}

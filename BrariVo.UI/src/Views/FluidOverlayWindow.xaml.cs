/*
 * Draws a borderless, semi-transparent overlay over whichever top-level window lies under a screen
 * point, then reports that window's bounds when the mouse is released. A caller feeds physical
 * coordinates to Move, which finds the root window at the point and rejects unsuitable ones. For
 * an accepted window, Move shows the overlay, fits it to that window and records its handle in
 * _selectedApp. On left button up the overlay hides, brings the recorded window forward, waits
 * briefly and passes its rectangle to the view model's SelectionEndCommand, so Move must have
 * selected a window first.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using BrariVo.Common.Win32;
using BrariVo.UI.ViewModels;

namespace BrariVo.UI.Views
{
    /// <summary>
    /// Interaction logic for FluidOverlayWindow.xaml
    /// </summary>
    public partial class FluidOverlayWindow : Window
    {
        #region Fields

        /// <summary>
        /// Handle of the last window accepted by Move; read again on mouse up.
        /// </summary>
        private IntPtr _selectedApp;

        #endregion

        #region Constructor

        public FluidOverlayWindow()
        {
            // WPF requires WindowStyle.None whenever AllowsTransparency is true, so these two go
            // together.
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Opacity = 0.4;

            ShowInTaskbar = false;
            // Manual placement because Move sets the position and size on every call.
            WindowStartupLocation = WindowStartupLocation.Manual;

            InitializeComponent();
            // This title is what IsOverlay matches, so the overlay never selects itself.
            Title = "OV";
        }

        #endregion

        #region Propeties

        private FluidOverlayViewModel ViewModel
        {
            get { return (FluidOverlayViewModel)DataContext; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns true whenever no exception is thrown, including when the window under the point
        /// is rejected and nothing moves.
        /// </summary>
        public bool Move(int x, int y)
        {
            try
            {
                IntPtr foundApp = NativeMethods.WindowFromPhysicalPoint(x, y);
                // Climbs from the child control at the point to its root window, so the whole
                // application window is outlined.
                foundApp = NativeMethods.GetParentRootWindow(foundApp);

                if (CanBeShown(foundApp))
                {
                    if (!IsVisible)
                    {
                        Show();
                    }
                    // Recorded only for accepted windows; a rejected point keeps the previous
                    // selection.
                    _selectedApp = foundApp;
                    var rect = NativeMethods.GetWindowRectangle(_selectedApp);
                    IntPtr prev = NativeMethods.GetPrevWindow(_selectedApp);

                    // Gives the overlay the target's exact rectangle and slots it into Z order
                    // relative to the handle from GetPrevWindow, without activating it.
                    if (!NativeMethods.SetWindowPos(
                        (new WindowInteropHelper(this)).Handle,
                        prev,
                        rect.X,
                        rect.Y,
                        rect.Width,
                        rect.Height,
                        NativeMethods.SetWindowPos_Cmd.SHOWWINDOW | NativeMethods.SetWindowPos_Cmd.NOACTIVATE))
                    {
                        var lastError = NativeMethods.GetLastError();
                        string message = new string('\0', 256);
                        NativeMethods.FormatMessage(4608, IntPtr.Zero, lastError, 0, message, 256, 0);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                
            }
            return false;
        }

        /// <summary>
        /// All four checks must pass: visible, not a CA_-titled window, not the overlay, and
        /// IsProgramMonitor false.
        /// </summary>
        private bool CanBeShown(IntPtr hwnd)
        {
            return NativeMethods.IsWindowVisible(hwnd) &&
                   !IsBrariVoWindow(hwnd) &&
                !IsOverlay(hwnd) &&
                   !NativeMethods.IsProgramMonitor(hwnd);
        }

        private bool IsBrariVoWindow(IntPtr newApp)
        {
            string title = NativeMethods.GetTitle(newApp);

            return title.StartsWith("CA_");
        }

        private bool IsOverlay(IntPtr newApp)
        {
            string title = NativeMethods.GetTitle(newApp);

            return title.Equals("OV");
        }

        #endregion

        #region Events

        public Rect Get(IntPtr hwnd)
        {
            var rect = NativeMethods.GetWindowRectangle(hwnd);

            return new Rect(rect.Left, rect.Top, rect.Width, rect.Height);
        }
        /// <summary>
        /// Hiding first and raising the target with HWND_TOP (zero handle), without moving or
        /// resizing it, means the capture sees the chosen window itself.
        /// </summary>
        protected override async void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            Hide();
            NativeMethods.SetWindowPos(_selectedApp, new IntPtr(0), 0, 0, 0, 0, NativeMethods.SetWindowPos_Cmd.NOSIZE | NativeMethods.SetWindowPos_Cmd.NOMOVE | NativeMethods.SetWindowPos_Cmd.SHOWWINDOW);
            await Task.Delay(100);   // needed to prevent showing old window before capturing
            
            // Bounds are converted to a WPF Rect from the window rectangle's left, top, width and
            // height.
            ViewModel.SelectionEndCommand.Execute(Get(_selectedApp));
        }

        #endregion
    }
}

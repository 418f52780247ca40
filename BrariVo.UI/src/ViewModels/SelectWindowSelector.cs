/*
 * Area selector that covers the whole virtual screen with one topmost, borderless
 * FluidOverlayWindow and moves it with the global mouse position. The overlay's view model reports
 * selection, completion and cancel: a selection is passed on through the base class's
 * OnAreaSelected, while completion and cancel close the window. The global mouse listener is
 * subscribed in the constructor and unsubscribed only by Dispose. Freeze and Hide do nothing.
 */
namespace BrariVo.UI.ViewModels
{
    using BrariVo.Common.Environment;
    using BrariVo.UI.Views;
    using CommonServiceLocator;

    using System;
    using System.Windows;

    public class SelectWindowSelector : AreaSelectorBase
    {
        #region Fields

        private IGlobalMouseListener _mouseListener;

        FluidOverlayWindow _window;

        FluidOverlayViewModel _viewModel;

        private bool disposedValue;

        #endregion

        #region Construction

        /// <summary>
        /// Subscribe happens at construction and Unsubscribe only in Dispose, so the instance has
        /// to be disposed to release the listener.
        /// </summary>
        public SelectWindowSelector(IGlobalMouseListener mouseListener) : base()
        {
            _mouseListener = mouseListener;

            mouseListener.Subscribe();
        }

        #endregion


        #region Private functions
        /// <summary>
        /// Forwards cursor positions to the overlay only while a window exists.
        /// </summary>
        private void _mouseListener_MouseMove(object sender, System.Drawing.Point e)
        {
            if (_window != null) _window.Move(e.X, e.Y);
        }

        #endregion

        #region Overrides
        /// <summary>
        /// A window that already exists is shown again without attaching its handlers a second
        /// time; otherwise the window is built once here.
        /// </summary>
        public override void Show()
        {
            if (_window != null)
            {
                _window.Show();

                return;
            }

            _window = new FluidOverlayWindow();

            _window.Title = "CA_";

            // Re-activates the overlay whenever it loses activation, so it keeps focus during
            // selection.
            _window.Deactivated += (s, e) =>
            {
                ((FluidOverlayWindow)s).Activate();
            };

            _viewModel = ServiceLocator.Current.GetInstance<FluidOverlayViewModel>();

            _window.DataContext = _viewModel;

            _window.WindowStartupLocation = WindowStartupLocation.Manual;

            // Uses the virtual-screen bounds that span all monitors; Left and Top can be negative
            // when a monitor sits left of or above the primary one.
            _window.Height = System.Windows.SystemParameters.VirtualScreenHeight;

            _window.Width = System.Windows.SystemParameters.VirtualScreenWidth;

            _window.Left = System.Windows.SystemParameters.VirtualScreenLeft;

            _window.Top = System.Windows.SystemParameters.VirtualScreenTop;

            _window.Topmost = true;
            _window.ShowInTaskbar = false;

            _window.WindowStyle = WindowStyle.None;

            _window.Closed += (s, e) =>
            {
                _mouseListener.MouseMove -= _mouseListener_MouseMove;

                // The reference check clears the field only if the closed window is still the
                // current one.
                if (ReferenceEquals(_window, s)) _window = null;
            };

            _viewModel.Complete += (s, e) =>
            {
                _window.Close();
            };

            // Any exception from closing on cancel is swallowed.
            _viewModel.Cancel += (s, e) =>
            {
                try
                {
                    _window.Close();

                }
                catch (Exception)
                {

                }

            };

            _viewModel.AreaSelected += (s, e) =>
            {
                OnAreaSelected(e);
            };

            _mouseListener.MouseMove += _mouseListener_MouseMove;

            _window.Show();
        }

        public override void Freeze()
        {

        }

        /// <summary>
        /// Detaches the mouse handler; the Closed handler then clears _window.
        /// </summary>
        public override void Close()
        {
            _mouseListener.MouseMove -= _mouseListener_MouseMove;

            if (_window != null) _window.Close();
        }

        public override void Hide()
        {

        }
        #endregion

        #region IDisposable Support

        /// <summary>
        /// Unsubscribes the mouse listener but does not close the overlay window.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {

                    _mouseListener.MouseMove -= _mouseListener_MouseMove;

                    _mouseListener.Unsubscribe();


                }


                disposedValue = true;
            }
        }

        ~SelectWindowSelector()
        {
            Dispose(false);
        }

        public override void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }
        #endregion

    }
}

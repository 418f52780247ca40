using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using BrariVo.Common.Win32;
using BrariVo.UI.Controls;
using GalaSoft.MvvmLight.Messaging;

using CommonServiceLocator;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace BrariVo.UI.ViewModels
{
	/// <summary>
	/// Keeps exactly one live selector, either drag-and-drop or window pick, and Space toggles
	/// between them. A window pick is handed to the drag selector as a preset rectangle.
	/// </summary>
	public class AreaSelectorSwitcher :IDisposable
	{
		private IGlobalKeyboardListener _keyboardListener;

		private AreaSelectorBase _selector;
		private SelectWindowSelector _windowSelector;
		public DragAndDropAreaSelector _dragSelector;

		private BrariVoWindow _timerWindow;
		private CountdownView _countdown;

		public AreaSelectorSwitcher(IGlobalKeyboardListener keyboardListener)
		{
			_keyboardListener = keyboardListener;
			// Captures the creating thread's context, so this must be constructed on the UI
			// thread; otherwise Current can be null and Send will fail.
			SynchronizationContext = System.Threading.SynchronizationContext.Current;
		}
		public void Initialize(CWorkingContext context)
		{
			Context = context;
			// Drag selection is the starting mode, and Space is claimed only after a selector
			// exists.
			SwitchToDragSelector(null);
			StartListening();
		}

		public CWorkingContext Context { get; set; }

		private System.Threading.SynchronizationContext SynchronizationContext { get; set; }

		// You can only hook into global key up events, not key down events, and we aren't hooking in to anything critical that we have to worry about responding to before the application is closed, so this makes sense.
		private void _keyboardListener_KeyUp(object sender, EventArgs<Key> e)
		{
			if (e.Data == Key.Space)
			{
				// Space bar was pressed

				SynchronizationContext.Send((state) =>
				{
					// Send runs Switch on the captured UI context and blocks the keyboard callback
					// until it finishes. The Guid state is not read.
					Switch();
				}, Guid.NewGuid());
			}
		}

		public AreaSelectorBase Selector
		{
			get
			{
				return _selector;
			}
			private set
			{
				_selector = value;
			}
		}

		/// <summary>
		/// Shows the window for the currently loaded selector
		/// </summary>
		public void Show()
		{
			Selector.Show();
		}

		private bool IsWindowSelector
		{
			get
			{
				return Selector == _windowSelector;
			}
		}
		internal void SwitchToWindowSelector()
		{
			// The old selector is closed and unhooked before disposal so that nothing it raises
			// later reaches this switcher.
			if (_dragSelector != null)
			{
				_dragSelector.Close();
				_dragSelector.AreaSelected -= _dragSelector_AreaSelected;
				_dragSelector.AreaSelectionStarted -= _dragSelector_AreaSelectionStarted;
				_dragSelector.Dispose();
				_dragSelector = null;
			}

			if (_windowSelector == null)
			{
				// Only AreaSelected is hooked for the window selector; it never forwards
				// AreaSelectionStarted.
				_windowSelector = ServiceLocator.Current.GetInstance<SelectWindowSelector>();
				_windowSelector.AreaSelected += _windowSelector_AreaSelected;
			}

			Selector = _windowSelector;
			_windowSelector.Show();
		}

		public void SwitchToDragSelector(Rect? selection)
		{
			if (_windowSelector != null)
			{
				_windowSelector.Close();
				_windowSelector.AreaSelected -= _windowSelector_AreaSelected;
				_windowSelector.Dispose();
				_windowSelector = null;
			}

			if (_dragSelector == null)
			{
				_dragSelector = ServiceLocator.Current.GetInstance<DragAndDropAreaSelector>();
				// Context is copied only when the selector is created, and Switch reassigns it
				// afterwards.
				_dragSelector.Context = Context;
				_dragSelector.AreaSelected += _dragSelector_AreaSelected;
				_dragSelector.AreaSelectionStarted += _dragSelector_AreaSelectionStarted;
			}

			Selector = _dragSelector;
			_dragSelector.Show();
			// The preset rectangle is applied after the window is shown.
			if (selection != null)
			{
				_dragSelector.Select((Rect)selection);
			}
		}

		private void _dragSelector_AreaSelectionStarted(object sender, Point e)
		{
			OnAreaSelectionStarted(e);
		}

		private void _dragSelector_AreaSelected(object sender, Rect e)
		{
			OnAreaSelected(e);
		}

		/// <summary>
		/// Toggle active selector between drag and drop and window selection
		/// </summary>
		public void Switch()
		{
			// By the time SelectorChanged fires, oldSelector has already been closed and disposed,
			// so handlers must not use it.
			var oldSelector = _selector;
			if (IsWindowSelector)
			{
				SwitchToDragSelector(null);
			}
			else
			{
				SwitchToWindowSelector();
			}
			_selector.Context = Context;
			OnSelectorChanged(oldSelector);
		}

		private void _windowSelector_AreaSelected(object sender, Rect e)
		{
			// A window pick switches straight to the drag selector. SelectorChanged is raised only
			// by Switch, so it does not fire on this path.
			SwitchToDragSelector(e);
		}

		public event EventHandler<Rect> AreaSelected;
		public event EventHandler<Point> AreaSelectionStarted;
		public event EventHandler<AreaSelectorBase> SelectorChanged;
		protected void OnAreaSelected(Rect rect)
		{
			AreaSelected?.Invoke(this, rect);
		}

		protected void OnAreaSelectionStarted(Point p)
		{
			AreaSelectionStarted?.Invoke(this, p);
		}

		protected void OnSelectorChanged(AreaSelectorBase previousSelector)
		{
			SelectorChanged?.Invoke(this, previousSelector);
		}

		/// <summary>
		/// Stop listening for the space bar
		/// </summary>
		public void StopListening()
		{
			// An empty array releases Space back to other applications.
			_keyboardListener.BlockedKeys = new Key[] { };
			_keyboardListener.KeyUp -= _keyboardListener_KeyUp;
		}
		/// <summary>
		/// Start listening for the space bar
		/// </summary>
		public void StartListening()
		{
			// We want to do this as lazily as possible to avoid consuming the space bar from other system resources while it is not needed by us.
			_keyboardListener.BlockedKeys = new Key[] { Key.Space };
			// Each call adds another handler, so calls must be paired with StopListening or one
			// Space press switches more than once.
			_keyboardListener.KeyUp += _keyboardListener_KeyUp;
		}
		public bool ShowingCountdown { get; set; }
		public void InitializeTimer(int left, int top, int width, int height)
		{
			_timerWindow = new BrariVoWindow();
			_countdown = new CountdownView();
			_countdown.CountdownText.Text = string.Empty;
			// Integer division: a 300-pixel-high overlay gives a 100-point font, and any height
			// below 3 gives 0.
			_countdown.CountdownText.FontSize = (height / 3);
			_timerWindow.AllowsTransparency = true;
			_timerWindow.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);
			_timerWindow.Opacity = 0.5f;
			_timerWindow.WindowStartupLocation = WindowStartupLocation.Manual;
			_timerWindow.Topmost = true;
			_timerWindow.ShowInTaskbar = false;
			_timerWindow.WindowStyle = WindowStyle.None;
			_timerWindow.Content = _countdown;

			var windowHandle = new System.Windows.Interop.WindowInteropHelper(_timerWindow);
			// The handle is created without showing the window, so SetWindowPos can place it
			// first. The arguments are therefore screen pixels, not WPF device-independent units.
			windowHandle.EnsureHandle();
			NativeMethods.SetWindowPos(windowHandle.Handle, IntPtr.Zero, left, top, width, height, NativeMethods.SetWindowPos_Cmd.ASYNCWINDOWPOS);
			_timerWindow.Show();
			ShowingCountdown = true;
		}

		public void UpdateCountdown(string text)
		{
			// Valid only after InitializeTimer has created _countdown.
			_countdown.CountdownText.Text = text;
		}

		public void CloseCountdown()
		{
			// A closed WPF window cannot be shown again, so each countdown needs a new
			// InitializeTimer call.
			_timerWindow.Close();
			ShowingCountdown = false;
		}
		#region IDisposable Support
		private bool disposedValue = false; // To detect redundant calls

		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					if (_windowSelector != null)
					{
						_windowSelector.Close();
						_windowSelector.AreaSelected -= _windowSelector_AreaSelected;
						_windowSelector.Dispose();
						_windowSelector = null;
					}

					if (_dragSelector != null)
					{
						_dragSelector.Close();
						_dragSelector.AreaSelected -= _dragSelector_AreaSelected;
						_dragSelector.AreaSelectionStarted -= _dragSelector_AreaSelectionStarted;
						_dragSelector.Dispose();
						_dragSelector = null;
					}

					if (Selector != null)
					{
						Selector.Dispose();
						Selector = null;
					}

					// Releases Space and removes the key handler even when no selector was live.
					StopListening();
				}
				disposedValue = true;
			}
		}

		// This code added to correctly implement the disposable pattern.
		public void Dispose()
		{
			// Do not change this code. Put cleanup code in Dispose(bool disposing) above.
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// The finalizer only marks the object disposed; selectors and the key hook are released
		/// only through Dispose().
		/// </summary>
		~AreaSelectorSwitcher() {
		  // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
		   Dispose(false);
		}
		#endregion
	}
}

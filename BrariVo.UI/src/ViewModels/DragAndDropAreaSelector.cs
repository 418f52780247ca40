using System.Windows;
using System.Windows.Media;
using BrariVo.UI.Views;
using CommonServiceLocator;

namespace BrariVo.UI.ViewModels
{
	/// <summary>
	/// Area picker that covers the whole virtual screen with a dimmed overlay on which the user
	/// drags out a rectangle.
	/// </summary>
	public class DragAndDropAreaSelector : AreaSelectorBase
	{
		private Window _window;
		private DragAndDropAreaView _view;
		private DragAndDropAreaViewModel _viewModel;

		public override void Show()
		{
			if (_window == null)
			{
				_viewModel = ServiceLocator.Current.GetInstance<DragAndDropAreaViewModel>();
				_viewModel.Context = Context;
				_viewModel.AreaSelected += (s, e) => OnAreaSelected(e);
				_viewModel.AreaSelectionStarted += (s, e) => OnAreaSelectionStarted(e);

				_view = new DragAndDropAreaView { DataContext = _viewModel };
				// The title starts with "CA_" so the window picker never offers this window.
				_window = new Window
				{
					Title = "CA_Selection",
					Content = _view,
					WindowStyle = WindowStyle.None,
					AllowsTransparency = true,
					Background = Brushes.Transparent,
					ShowInTaskbar = false,
					Topmost = true,
					ResizeMode = ResizeMode.NoResize,
					WindowStartupLocation = WindowStartupLocation.Manual,
					Left = SystemParameters.VirtualScreenLeft,
					Top = SystemParameters.VirtualScreenTop,
					Width = SystemParameters.VirtualScreenWidth,
					Height = SystemParameters.VirtualScreenHeight
				};
			}
			_window.Show();
			_window.Activate();
		}

		public override void Close()
		{
			if (_window != null)
			{
				_window.Close();
				_window = null;
			}
		}

		public override void Hide()
		{
			_window?.Hide();
		}

		/// <summary>
		/// Lets clicks pass through to the windows below while a recording runs.
		/// </summary>
		public override void Freeze()
		{
			_view?.Freeze();
		}

		/// <summary>
		/// Shows a preset area (a picked window, in screen pixels) as the selection; it counts as
		/// selected, as a dragged one does. Rect.Empty only clears the selection.
		/// </summary>
		public void Select(Rect rect)
		{
			_view?.Select(rect);
			if (!rect.IsEmpty)
				OnAreaSelected(rect);
		}

		public void HideOverlay()
		{
			_view?.HideOverlay();
		}

		public void ShowOverlay()
		{
			_view?.ShowOverlay();
		}

		public override void Dispose()
		{
			Close();
		}
	}
}

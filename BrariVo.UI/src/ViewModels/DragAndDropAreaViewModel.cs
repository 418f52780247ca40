using System;
using System.Windows;
using System.Windows.Input;
using BrariVo.Common.Environment;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

namespace BrariVo.UI.ViewModels
{
	/// <summary>
	/// View model of the full-screen overlay on which an area is dragged out. The view reports the
	/// press point and the finished rectangle through the two commands.
	/// </summary>
	public class DragAndDropAreaViewModel : ViewModelBase
	{
		protected ILogger _logger;

		public DragAndDropAreaViewModel(ILogger logger)
		{
			_logger = logger;
			SelectionStartCommand = new RelayCommand<Point>(p => AreaSelectionStarted?.Invoke(this, p));
			SelectionEndCommand = new RelayCommand<Rect>(r => AreaSelected?.Invoke(this, r));
		}

		public CWorkingContext Context { get; set; }

		public ICommand SelectionStartCommand { get; private set; }

		public ICommand SelectionEndCommand { get; private set; }

		public event EventHandler<Point> AreaSelectionStarted;

		public event EventHandler<Rect> AreaSelected;

		public event EventHandler<EventArgs> Complete;

		public event EventHandler<EventArgs> Cancel;
	}
}

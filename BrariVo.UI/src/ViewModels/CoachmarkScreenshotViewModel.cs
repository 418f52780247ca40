/*
 * Backs the screenshot coachmark window. The dismiss command records a tracking event and tells
 * the window manager to finish the coachmark, while an Escape key-up from the global keyboard
 * listener only hides the window. The key handler goes through the synchronization context
 * captured at construction, and the subscription lasts until ReleaseKeyboardListening is called.
 */
using System;
using System.Threading;
using System.Windows.Input;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using BrariVo.Common.UserInterface.Tracking;
using BrariVo.Common.ViewModel;
using GalaSoft.MvvmLight.CommandWpf;

namespace BrariVo.UI.ViewModels
{
	public class CoachmarkScreenshotViewModel
		: WindowViewModelBase	
	{
		private readonly ITrackingService      _tracking;
		private readonly IWindowManager        _manager;
		private readonly IGlobalKeyboardListener _keyboard;

		public SynchronizationContext SynchronizationContext { get; set; }

		public CoachmarkScreenshotViewModel
		(
			ILogger                logger,
			IGlobalKeyboardListener keyboard,
			ITrackingService       tracking,
			IWindowManager         manager
		)
			: base( logger )
		{
			_keyboard  = keyboard;
			_tracking  = tracking;
			_manager   = manager;

			CreateCommands();

			// Keyboard_KeyUp later uses this context to reach the thread that built the view
			// model; the setter is public, so a caller can replace it.
			SynchronizationContext = SynchronizationContext.Current;

			_keyboard.KeyUp += Keyboard_KeyUp;
		}

		#region DismissCommand

		public ICommand DismissCommand
		{
			get => _DismissCommand;
			set => Set( ref _DismissCommand, value, DismissCommand_Property );
		}

		private readonly string DismissCommand_Property = "DismissCommand";

		private ICommand _DismissCommand;

		#endregion

		private void CreateCommands()
		{
			DismissCommand = new RelayCommand( DoDismissCommand );
		}

		public void DoDismissCommand()
		{
			_tracking.ScreenshotCoachmarkDismissed();
			_manager.FinishScreenshotCoachmark();
		}

		private void Keyboard_KeyUp( object sender, EventArgs<Key> e )
		{
			if( e.Data == Key.Escape )
			{
				// Send blocks the handler until HideScreenshotCoachmarkWindow has run on the
				// captured context; every key other than Escape is ignored.
				SynchronizationContext.Send( s =>
				{
					_manager.HideScreenshotCoachmarkWindow();
				}, null );
			}
		}

		public void ReleaseKeyboardListening()
		{
			// Undoes the constructor's subscription; until this runs, the listener keeps a
			// reference to this view model and Escape keeps hiding the window.
			_keyboard.KeyUp -= Keyboard_KeyUp;
		}
	}
}

using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalbeVo;

namespace BrariVo.UI.ViewModels
{
	/// <summary>
	/// Shown when the server cannot be reached. Once the view is ready it tries to restore the
	/// session again every RetryInterval; a restored session leaves this screen through
	/// SessionStarted, as at start-up.
	/// </summary>
	public class ConnectionLostViewModel : ViewModelBase, IDisposable
	{
		public static readonly TimeSpan RetryInterval = TimeSpan.FromSeconds(15);

		private ILogger _logger;
		private ISessionManager _sessionManager;
		private IWindowManager _windowManager;
		private bool _disposed;
		private bool _retrying;

		#region Bindings Variables

		private const string ViewIsReady_Property = "ViewIsReady";
		private ICommand _ViewIsReady = null;

		private const string RetryCommand_Property = "RetryCommand";
		private ICommand _RetryCommand = null;

		private const string Message_Property = "Message";
		private string _Message = null;

		#endregion

		public ConnectionLostViewModel(ILogger logger, ISessionManager sessionManager, IWindowManager windowManager)
		{
			_logger = logger;
			_sessionManager = sessionManager;
			_windowManager = windowManager;
			Message = "Connection lost. Check your network; we will keep trying to reconnect.";
			ViewIsReady = new RelayCommand(DoViewIsReady);
			RetryCommand = new RelayCommand(async () => await Retry(), () => !_retrying);
		}

		#region Bindings

		public ICommand ViewIsReady
		{
			get { return this._ViewIsReady; }
			set { this.Set(ViewIsReady_Property, ref _ViewIsReady, value); }
		}

		public ICommand RetryCommand
		{
			get { return this._RetryCommand; }
			set { this.Set(RetryCommand_Property, ref _RetryCommand, value); }
		}

		public string Message
		{
			get { return this._Message; }
			set { this.Set(Message_Property, ref _Message, value); }
		}

		#endregion

		#region Commands

		private async void DoViewIsReady()
		{
			// Runs until the screen is replaced (the window manager disposes its view model).
			while (!_disposed)
			{
				await Task.Delay(RetryInterval);
				if (!_disposed)
					await Retry();
			}
		}

		/// <summary>
		/// Restores the saved session; on success SessionStarted shows the default view. Another
		/// connection failure keeps this screen, any other failure goes to sign-in.
		/// </summary>
		private async Task Retry()
		{
			if (_retrying)
				return;
			_retrying = true;
			try
			{
				await _sessionManager.RestoreSession();
			}
			catch (BrariVoConnectionException)
			{
			}
			catch (System.Net.Sockets.SocketException)
			{
			}
			catch (Exception ex)
			{
				_logger.Error(new BrariVoAccountException("Unable to restore the session", ex), false);
				_windowManager.SignIn(null);
			}
			finally
			{
				_retrying = false;
			}
		}

		#endregion

		public void Dispose()
		{
			_disposed = true;
		}
	}
}

/*
 * Boots and shuts down the tray application and relays a show-flyout request between processes.
 * Initialize configures the container and then brings services up in a fixed order, ending with a
 * named-pipe server; Start then hands control to the application root. Another process calls
 * OpenFlyout to send a message over the same pipe, which the listening process turns into a flyout
 * on its dispatcher. ExitApplication and RestartApp release the shared single-instance mutex
 * before the process leaves.
 */
using BrariVo.Common.Communication;
using BrariVo.Common.Configuration;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using NamedPipeWrapper;
using System.Linq;
using System.Threading.Tasks;

namespace BrariVo.Common.App
{
	public class AppStarter : System.IDisposable
	{
		#region DisposeLogic

		/// <summary>
		/// Runs once; disposing also disposes the static Ranger, which all AppStarter instances
		/// share, and stops the pipe server.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					if (Ranger != null)
						Ranger.Dispose();

					if (_server != null)
						_server.Stop();
				}

				disposedValue = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}
		#endregion

		protected IIoCContainer _IoC;
		private IHotkeyService _hotKeys;
		private BrariVoApplication _appRoot;

		public static SingleAppInstanceRanger Ranger = new SingleAppInstanceRanger();

		private readonly NamedPipeServer<string> _server = new NamedPipeServer<string>(PIPE_NAME);
		private readonly NamedPipeClient<string> _client = new NamedPipeClient<string>(PIPE_NAME);
		private const string PIPE_NAME = "BrariVo.Pipe";
		private const string SHOWFLYOUT_MESSAGE = "ShowFlyout";

		private bool disposedValue = false;

		/// <summary>
		/// Returns false after a trace line if any step throws; OpenPipe logs its own failures, so
		/// a pipe error still returns true.
		/// </summary>
		public async Task<bool> Initialize(string[] args, IIoCContainer ioc)
		{
			try
			{
				_IoC = ioc;
				// Configured before any GetInstance call, since every later step resolves services
				// through the locator.
				_IoC.Configure();

				await GetInstance<ISettingsProvider>().ReloadAsync();

				await GetInstance<ILogListener>().Start().ConfigureAwait(false);

				var appStateNotifier = GetInstance<IAppStateNotifier>();
				appStateNotifier.Initialize();
				await appStateNotifier.ChangeState(AppState.Default);

				if (_hotKeys == null)
					_hotKeys = GetInstance<IHotkeyService>();
				_hotKeys.Register();

				_appRoot = GetInstance<BrariVoApplication>();
				_appRoot.NavigateToLoadingView();

				OpenPipe();
			}
			catch (System.Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Error while trying to Start Application " + ex);
				return false;
			}
			return true;
		}

		public async Task Start()
		{
			await _appRoot.Start();
		}

		/// <summary>
		/// Releases the mutex so the relaunched process can hold it. If any argument starts with
		/// "/error" the process exits with code 1 without relaunching, so one relaunch with
		/// /error:after_crash happens and a call from that relaunched process just exits.
		/// </summary>
		public static void RestartApp()
		{
			Ranger.Release();

			var args = System.Environment.GetCommandLineArgs();
			if (args != null && args.Length > 0)
			{
				var lst = args.ToList();
				var errorArg = lst.FirstOrDefault(x => x.StartsWith("/error"));
				if (errorArg != null)
				{
					System.Environment.Exit(1);
					return;
				}
			}

			System.Diagnostics.Process.Start(System.Reflection.Assembly.GetEntryAssembly().Location, "/error:after_crash");
			System.Environment.Exit(1);
		}

		#region Pipe

		private void OpenPipe()
		{
			try
			{
				_server.ClientMessage += _server_ClientMessage;
				_server.Start();
			}
			catch (System.Exception ex)
			{
				GetInstance<ILogger>().Error(ex, true);
			}
		}

		private void _server_ClientMessage(NamedPipeConnection<string, string> connection, string message)
		{
			if (message == SHOWFLYOUT_MESSAGE)
			{
				BrariVoApplication.InvokeOnDispatcher(async () =>
														{
															await Task.Delay(200);
															GetInstance<IWindowManager>().ShowFlyout();
														});
			}
		}

		public async Task OpenFlyout()
		{
			try
			{
				_client.Start();
				_client.WaitForConnection(500);
				_client.PushMessage(SHOWFLYOUT_MESSAGE);
				await Task.Delay(1000);
				_client.Stop();
				_client.WaitForDisconnection(5000);
			}
			catch
			{
				// something wrong
			}
		}

		#endregion Pipe

		public virtual void ExitApplication()
		{
			Ranger.Release();

			if (_hotKeys != null)
				_hotKeys.Unregister();

			var iconHandler = GetInstance<ISystrayIcon>();
			if (iconHandler != null)
				iconHandler.ForceDispose();

			GetInstance<ILogListener>().Stop(true);

			_IoC.Dispose();
		}

		#region Helpers

		private TInstance GetInstance<TInstance>()
		{
			return CommonServiceLocator.ServiceLocator.Current.GetInstance<TInstance>();
		}

		#endregion Helpers
	}
}

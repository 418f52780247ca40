/*
 * Shows the application's state on the tray icon. ChangeState clears the shared animation flag and
 * picks a handler: drop-created and error icons stay for 2.5 s and 5 s and then fall back to the
 * default icon, while uploading cycles three progress icons until another state change clears the
 * flag. Once an update is reported, the default state shows the update icon instead.
 */
using BrariVo.Common.UserInterface;
using CommonServiceLocator;
using System.Drawing;
using System.Threading.Tasks;

namespace BrariVo.Common.App
{
	public class AppStateNotifier : IAppStateNotifier
	{
		private static readonly object changeLock = new object();
		/// <summary>
		/// Static, so a ChangeState on any instance stops a running upload animation.
		/// </summary>
		private static bool _keepAnimation = false;

		private IIconStorage _iconStorage;
		private ISystrayIcon _iconHandler;
		private bool _isUpdateAvailable;

		public AppStateNotifier(IIconStorage iconStorage)
		{
			_iconStorage = iconStorage;
		}

		public void Initialize()
		{
			_iconHandler = ServiceLocator.Current.GetInstance<ISystrayIcon>();
		}

		public Task ChangeState(AppState state)
		{
			lock (changeLock)
			{
				_keepAnimation = false;

				return ModifyState(state);
			}
		}

		private async Task ModifyState(AppState state)
		{
			switch (state)
			{
				case AppState.Default:
					await Default();
					break;

				case AppState.DropCreated:
					await DropCreated();
					break;

				case AppState.Uploading:
					await Uploading();
					break;

				case AppState.Error:
					await Error();
					break;

				case AppState.UpdateAvailable:
					await UpdateAvailable();
					break;
			}
		}

		private Task Default()
		{
			if (_isUpdateAvailable)
			{
				UpdateAvailable();
			}
			else
			{
				ChangeIcon(_iconStorage.DefaultAppIcon());
			}

			return Task.FromResult(true);
		}

		private async Task DropCreated()
		{
			ChangeIcon(_iconStorage.Success());
			await Task.Delay(2500); // display drop created icon for 2.5s
			await Default(); // reset to default icon
		}

		private async Task Uploading()
		{
			_keepAnimation = true;

			do
			{
				// Frames 1 to 3 at 300 ms each make a 900 ms cycle; the flag is checked before
				// each frame, so a state change stops it within one frame.
				for (int progress = 1; progress <= 3; progress++)
				{
					if (!_keepAnimation)
						break;

					ChangeIcon(_iconStorage.InProgress(progress));

					await Task.Delay(300);
				}
			} while (_keepAnimation);
		}

		private async Task Error()
		{
			ChangeIcon(_iconStorage.Error());
			await Task.Delay(5000); // display error icon for 5s
			await Default(); // reset to default icon
		}

		private Task UpdateAvailable()
		{
			_isUpdateAvailable = true;
			ChangeIcon(_iconStorage.UpdateAvailable());
			return Task.FromResult(true);
		}

		private void ChangeIcon(Icon newIcon)
		{
			_iconHandler?.ChangeIcon(newIcon);
		}
	}
}

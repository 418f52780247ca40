/*
 * Drives the tray icon to show app state: ChangeState cancels whatever animation is running and
 * starts the one for the new state. Uploading cycles three progress frames until cancelled. Error
 * and DropCreated show their icon for five seconds and then fall back to the idle icon. Default
 * sets the idle icon at once. Icons only change once _iconHandler has been assigned with a
 * non-null SuperNotifyIcon.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading.Tasks;
using BrariVo.Common.App;
using Uploadinator.Properties;
using System.Threading;

namespace Uploadinator
{
    public class AppStateNotifier : IAppStateNotifier
    {
        /// <summary>
        /// Static, so every instance cancels and replaces its token source under the same lock.
        /// </summary>
        static readonly object changeLock = new object();
        CancellationTokenSource _brakeAnimation;

        internal IconHandler _iconHandler;

        /// <summary>
        /// Cancelling the previous source stops a running loop or pending delay, so only the newest
        /// state's animation keeps changing the icon.
        /// </summary>
        public Task ChangeState(AppState state)
        {
            lock (changeLock)
            {
                if (_brakeAnimation != null)
                    _brakeAnimation.Cancel();

                _brakeAnimation = new CancellationTokenSource();
            }
                
            return ChangeState(state, _brakeAnimation.Token);
        }

        public async Task ChangeState(AppState state, CancellationToken cancel)
        {
            switch (state)
            {
                case AppState.Default:
                    await Default(cancel);
                    break;
                
                case AppState.DropCreated:
                    await DropCreated(cancel);
                    break;
                
                case AppState.Uploading:
                    await Uploading(cancel);
                    break;
                
                case AppState.Error:
                    await Error(cancel);
                    break;
                
                case AppState.Uninitilized:
                    break;
            }

            _brakeAnimation = null;
        }

        async Task Uploading(CancellationToken cancel)
        {
            // Runs until cancelled, showing frames 1, 2, 3 and then 1 again, each held for 300 ms,
            // so one full cycle takes 900 ms.
            while (!cancel.IsCancellationRequested)
            {
                for (int i = 0; i < 3; ++i)
                {
                    if (cancel.IsCancellationRequested) break;

                    switch (i)
                    {
                        case 0:
                            ChangeIcon(Resources.NotifyiconIdle_progress_1);
                            break;

                        case 1:
                            ChangeIcon(Resources.NotifyiconIdle_progress_2);
                            break;
                            
                        case 2:
                            ChangeIcon(Resources.NotifyiconIdle_progress_3);
                            break;
                    }

                    await Task.Delay(300, cancel);
                }
            }
        }
        
        async Task Error(CancellationToken cancel)
        {
            ChangeIcon(Resources.NotifyiconIdle_error);
            // If the token is cancelled during this wait, the await ends as cancelled and the
            // fallback to Default is skipped. The icon is then left to the state that cancelled
            // it.
            await Task.Delay(5000, cancel);
            await Default(cancel);
        }

        async Task DropCreated(CancellationToken cancel)
        {
            ChangeIcon(Resources.NotifyiconIdle_success);
            await Task.Delay(5000, cancel);
            await Default(cancel);
        }

        Task Default(CancellationToken cancel)
        {
            ChangeIcon(Resources.NotifyIconIdle);
            return Task.FromResult(true);
        }
        
        void ChangeIcon(Icon newIcon)
        {
            if (_iconHandler?.SuperNotifyIcon == null)
                return;

            // The Icon(Icon, Size) constructor picks the version of the resource icon closest to
            // the system icon size.
            _iconHandler.SuperNotifyIcon.Icon = new Icon(newIcon, SystemInformation.IconSize);
        }
    }
}

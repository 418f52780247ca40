/*
 * Wraps the SparkleDotNET shared updater behind IUpdateService. Initialize first patches the
 * updater's plist file in the user's application data folder. It then creates the shared updater
 * once and installs an UpdateServiceHandler as its delegate. When the updater reports a valid
 * update, the handler raises its own event, which UpdateService turns into IsUpdateAvailable, an
 * AppState.UpdateAvailable state change and its public UpdateAvailable event. A manual
 * CheckForUpdates arms the handler's Disabled flag so the next found update is not forwarded. The
 * other public methods need a successful Initialize first, since they use the updater and handler
 * fields it sets.
 */
using BrariVo.Common.Configuration;
using SparkleDotNET;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using BrariVo.Common.App;

namespace BrariVo.Common.Communication
{
    public class UpdateServiceHandler : SUUpdaterDelegate
    {
        /// <summary>
        /// One-shot suppression flag set by UpdateService.CheckForUpdates. Only the next
        /// UpdaterDidFindValidUpdate call clears it, so if the manual check finds nothing, the next
        /// update found later is the one suppressed.
        /// </summary>
        public bool Disabled { get; set; }
        public event EventHandler<EventArgs<string>> UpdateAvailable;
        public SUVersionComparison VersionComparatorForUpdater(SUUpdater updater)
        {
            return null;
        }
        public SUAppcastItem BestValidUpdateInAppcastForUpdater(SUAppcast appcast, SUUpdater updater)
        {
            return null;
        }
        public void UpdaterDidFinishLoadingAppcast(SUUpdater updater, SUAppcast appcast)
        {
        }
        public bool UpdaterDidFindValidUpdate(SUUpdater updater, SUAppcastItem item)
        {
            // When suppression is armed, it is cleared and false is returned without raising
            // UpdateAvailable; otherwise the result is whatever OnUpdateAvailable reports.
            if (Disabled)
            {
                Disabled = false;
                return false;
            }
            return OnUpdateAvailable(item.VersionString);

        }
        public void UpdaterDidNotFindUpdate(SUUpdater updater)
        {
        }
        /// <summary>
        /// Returns true only when at least one handler was subscribed and invoked, so with no
        /// subscribers the updater is told false.
        /// </summary>
        private bool OnUpdateAvailable(string version)
        {
            if (UpdateAvailable != null)
            {
                UpdateAvailable(this, new EventArgs<string>(version));
                return true;
            }
            return false;
        }
    }

    public class UpdateService : IUpdateService, IDisposable
    {
        private SUUpdater _sparkle;
        private UpdateServiceHandler _sparkleHandler;
        private ISettingsProvider _settings;
        private IAppStateNotifier _appState;
        private bool _initialized = false;
        private bool disposed = false;
        public event EventHandler<EventArgs<string>> UpdateAvailable;
        public bool IsUpdateAvailable { get; set; }
        public UpdateService(ISettingsProvider settings, IAppStateNotifier appState)
        {
            _settings = settings;
            _appState = appState;
        }
        public async Task Initialize()
        {
            await FixConfigurationFile();
            await Task.Run(() =>
            {
                // _initialized stays false if SharedUpdater returns null, so a later Initialize
                // call tries again; a call after success does nothing.
                if (!_initialized)
                {
                    _sparkle = SUUpdater.SharedUpdater();
                    if (_sparkle != null)
                    {
                        _sparkle.Delegate = _sparkleHandler = new UpdateServiceHandler();
                        _sparkleHandler.UpdateAvailable += _sparkleHandler_UpdateAvailable;
                        // Applies the stored setting as soon as the delegate is attached, so
                        // interval and flag match the user's choice from the start.
                        SetAutomaticallyChecksForUpdates(_settings.IsAutomaticUpdateEnabled);
                        _initialized = true;
                    }
                }
            });
        }
        /// <summary>
        /// IsUpdateAvailable is only ever set to true here; this class never resets it.
        /// </summary>
        private void _sparkleHandler_UpdateAvailable(object sender, EventArgs<string> e)
        {
            IsUpdateAvailable = true;
            _appState.ChangeState(AppState.UpdateAvailable);
            UpdateAvailable?.Invoke(this, e);
        }
        private async Task FixConfigurationFile()
        {
            var file = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "com.brarivo.windows.plist");
            // Any exception from opening, reading or writing is swallowed below, so Initialize
            // always goes on to create the updater.
            try
            {
                if (File.Exists(file))
                {
                    // FileShare.None keeps other handles from opening the file while it is
                    // rewritten in place.
                    using (var stream = new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    {
                        var bytes = new byte[stream.Length];
                        await stream.ReadAsync(bytes, 0, bytes.Length);
                        var text = Encoding.UTF8.GetString(bytes);


                        if (!text.Contains("SUEnableAutomaticChecks"))
                        {
                            // string.Replace affects every </dict> in the text, so the key and a
                            // true value are inserted before each closing dict tag.
                            text = text.Replace("</dict>", "<key>SUEnableAutomaticChecks</key><true /></dict>");
                        }

                        text = text.Replace("<real>30</real>", "<real>0</real>");
                        
                        var newBytes = Encoding.UTF8.GetBytes(text);
                        // Rewinds and overwrites from the start, then SetLength truncates. Without
                        // truncation a shorter text, such as one where 30 became 0, would leave
                        // stale trailing bytes of the old content.
                        stream.Seek(0, SeekOrigin.Begin);
                        await stream.WriteAsync(newBytes, 0, newBytes.Length);
                        stream.SetLength(newBytes.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                // couldn't fix the file.
            }
        }
        public void SetAutomaticallyChecksForUpdates(bool auto)
        {
            // Enabling sets a 15-minute interval, which is 900 seconds; disabling sets the
            // interval to 0 as well as turning the flag off.
            _sparkle.UpdateCheckInterval = auto ? TimeSpan.FromMinutes(15).TotalSeconds : 0;
            _sparkle.AutomaticallyChecksForUpdates = auto;
        }
        public bool IsAutomaticallyChecksForUpdates()
        {
            return _sparkle.AutomaticallyChecksForUpdates;
        }

        public void CheckForUpdates()
        {
            // Armed before the check so the update this manual check finds is not forwarded as
            // UpdateAvailable.
            _sparkleHandler.Disabled = true;
            _sparkle.CheckForUpdates();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {

                // Only the explicit Dispose path unsubscribes; the finalizer passes false and
                // touches no other objects.
                if (disposing)
                {
                    if (_sparkleHandler != null)
                    {
                        _sparkleHandler.UpdateAvailable -= _sparkleHandler_UpdateAvailable;
                    }
                }
                disposed = true;
            }
        }
        ~UpdateService()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

    }
}

namespace BrariVo.UI.ViewModels
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Net.Sockets;
    using System.Threading.Tasks;
    using System.Windows;
    using BrariVo.Common.Communication;
    using BrariVo.Common.Configuration;
    using BrariVo.Common.Data;
    using BrariVo.Common.Environment;
    using BrariVo.Common.UserInterface;
    using BrariVo.Common.UserInterface.Tracking;
    using BrariVo.Data.Exceptions;
    using BrariVo.Data.Services;
    using ZalbeVo;
    using CommonServiceLocator;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.CommandWpf;
    using GalaSoft.MvvmLight.Ioc;
    using GalaSoft.MvvmLight.Messaging;
    using BrariVo.Data.Model;

    /// <summary>
    /// View model for the main drop window: it enables the tool buttons, shows the hotkey texts and
    /// the last sync time, and uploads whatever is dropped onto the window.
    /// </summary>
    public class DropMainViewModel : ViewModelBase, IDisposable
    {
        private IWindowManager _windowManager;
        private ISettingsProvider _settings;
        private ITrackingService _tracking;

        /// <summary>
        /// The <see cref="IsScreenshotEnabled" /> property's name.
        /// </summary>
        private const string IsScreenshotEnabled_Property = "IsScreenshotEnabled";

        private bool _IsScreenshotEnabled;

        /// <summary>
        /// Sets and gets the IsScreenshotEnabled property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public bool IsScreenshotEnabled
        {
            get
            {
                return _IsScreenshotEnabled;
            }

            set
            {
                Set(IsScreenshotEnabled_Property, ref _IsScreenshotEnabled, value);
            }
        }

        /// <summary>
        /// The <see cref="IsRecordingEnabled" /> property's name.
        /// </summary>
        private const string IsRecordingEnabled_Property = "IsRecordingEnabled";

        private bool _IsRecordingEnabled;

        /// <summary>
        /// Sets and gets the IsRecordingEnabled property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public bool IsRecordingEnabled
        {
            get
            {
                return _IsRecordingEnabled;
            }

            set
            {
                // This setter passes a literal name instead of IsRecordingEnabled_Property, so
                // renaming the property means updating both strings to keep change notifications
                // firing.
                Set("IsRecordingEnabled", ref _IsRecordingEnabled, value);
            }
        }

        /// <summary>
        /// The <see cref="IsUploadEnabled" /> property's name.
        /// </summary>
        private const string IsUploadEnabled_Property = "IsUploadEnabled";

        private bool _IsUploadEnabled;

        /// <summary>
        /// Sets and gets the IsUploadEnabled property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public bool IsUploadEnabled
        {
            get
            {
                return _IsUploadEnabled;
            }

            set
            {
                Set(IsUploadEnabled_Property, ref _IsUploadEnabled, value);
            }
        }

        /// <summary>
        /// The <see cref="IsAnnotateEnabled" /> property's name.
        /// </summary>
        private const string IsAnnotateEnabled_Property = "IsAnnotateEnabled";

        private bool _IsAnnotateEnabled;

        /// <summary>
        /// Sets and gets the IsAnnotateEnabled property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public bool IsAnnotateEnabled
        {
            get
            {
                return _IsAnnotateEnabled;
            }

            set
            {
                Set(IsAnnotateEnabled_Property, ref _IsAnnotateEnabled, value);
            }
        }

        /// <summary>
        /// The <see cref="IsMoreEnabled" /> property's name.
        /// </summary>
        private const string IsMoreEnabled_Property = "IsMoreEnabled";

        private bool _IsMoreEnabled;

        /// <summary>
        /// Sets and gets the IsMoreEnabled property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public bool IsMoreEnabled
        {
            get
            {
                return _IsMoreEnabled;
            }

            set
            {
                Set(IsMoreEnabled_Property, ref _IsMoreEnabled, value);
            }
        }

        /// <summary>
        /// The <see cref="IsWebAppEnabled" /> property's name.
        /// </summary>
        private const string IsWebAppEnabled_Property = "IsWebAppEnabled";

        private bool _IsWebAppEnabled;

        /// <summary>
        /// Sets and gets the IsWebAppEnabled property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public bool IsWebAppEnabled
        {
            get
            {
                return _IsWebAppEnabled;
            }

            set
            {
                Set(IsWebAppEnabled_Property, ref _IsWebAppEnabled, value);
            }
        }

        /// <summary>
        /// The <see cref="IsSettingsEnabled" /> property's name.
        /// </summary>
        private const string IsSettingsEnabled_Property = "IsSettingsEnabled";

        private bool _IsSettingsEnabled;

        /// <summary>
        /// Sets and gets the IsSettingsEnabled property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public bool IsSettingsEnabled
        {
            get
            {
                return _IsSettingsEnabled;
            }

            set
            {
                Set(IsSettingsEnabled_Property, ref _IsSettingsEnabled, value);
            }
        }

        /// <summary>
        /// The <see cref="ScreenshotGesture" /> property's name.
        /// </summary>
        private const string ScreenshotGesture_Property = "ScreenshotGesture";

        private string _ScreenshotGesture;

        /// <summary>
        /// Sets and gets the ScreenshotGesture property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public string ScreenshotGesture
        {
            get
            {
                return _ScreenshotGesture;
            }

            set
            {
                Set(ScreenshotGesture_Property, ref _ScreenshotGesture, value);
            }
        }

        /// <summary>
        /// The <see cref="ScreenRecordingGesture" /> property's name.
        /// </summary>
        private const string ScreenRecordingGesture_Property = "ScreenRecordingGesture";

        private string _ScreenRecordingGesture;

        /// <summary>
        /// Sets and gets the ScreenRecordingGesture property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public string ScreenRecordingGesture
        {
            get
            {
                return _ScreenRecordingGesture;
            }

            set
            {
                Set(ScreenRecordingGesture_Property, ref _ScreenRecordingGesture, value);
            }
        }

        /// <summary>
        /// The <see cref="TakeScreenshotAndAnnotateGesture" /> property's name.
        /// </summary>
        private const string TakeScreenshotAndAnnotateGesture_Property = "TakeScreenshotAndAnnotateGesture";

        private string _TakeScreenshotAndAnnotateGesture;

        /// <summary>
        /// Sets and gets the TakeScreenshotAndAnnotateGesture property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public string TakeScreenshotAndAnnotateGesture
        {
            get
            {
                return _TakeScreenshotAndAnnotateGesture;
            }

            set
            {
                Set(TakeScreenshotAndAnnotateGesture_Property, ref _TakeScreenshotAndAnnotateGesture, value);
            }
        }

        /// <summary>
        /// The <see cref="IsScreenshotCoachmarkActive" /> property's name.
        /// </summary>
        private const string IsScreenshotCoachmarkActive_Property = "IsScreenshotCoachmarkActive";

        private bool _IsScreenshotCoachmarkActive;

        /// <summary>
        /// Sets and gets the IsScreenshotCoachmarkActive property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public bool IsScreenshotCoachmarkActive
        {
            get
            {
                return _IsScreenshotCoachmarkActive;
            }

            set
            {
                Set(IsScreenshotCoachmarkActive_Property, ref _IsScreenshotCoachmarkActive, value);
            }
        }

        /// <summary>
        /// Name used for change notification of UseNewRecording.
        /// </summary>
        private const string UseNewRecording_Property = "UseNewRecording";

        private bool _UseNewRecording;

        public bool UseNewRecording
        {
            get
            {
                return _UseNewRecording;
            }
            // Every assignment is also written to the settings provider, including the one made
            // during InitializeAsync, so reading and assigning the stored value writes it straight
            // back.
            set
            {
                Set(UseNewRecording_Property, ref _UseNewRecording, value);
                // Runs even when Set reports no change, so the settings provider sees every
                // assignment, not only real changes.
                _settings.UseNewRecordingMethod = value;
            }
        }

        /// <summary>
        /// Name used for change notification of IsWindows7System.
        /// </summary>
        private const string IsWindows7System_Property = "IsWindows7System";

        private bool _IsWindows7System;

        /// <summary>
        /// Set once by InitializeAsync; it is never reset to false.
        /// </summary>
        public bool IsWindows7System
        {
            get
            {
                return _IsWindows7System;
            }
            set
            {
                Set(IsWindows7System_Property, ref _IsWindows7System, value);
            }
        }

        /// <summary>
        /// The <see cref="DropCommand" /> property's name.
        /// </summary>
        private const string DropCommand_Property = "DropCommand";

        private System.Windows.Input.ICommand _DropCommand;

        /// <summary>
        /// Sets and gets the DropCommand property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public System.Windows.Input.ICommand DropCommand
        {
            get
            {
                return _DropCommand;
            }

            set
            {
                Set(DropCommand_Property, ref _DropCommand, value);
            }
        }

        /// <summary>
        /// The <see cref="RefreshCommand" /> property's name.
        /// </summary>
        private const string RefreshCommand_Property = "RefreshCommand";

        private System.Windows.Input.ICommand _RefreshCommand;

        /// <summary>
        /// Sets and gets the RefreshCommand property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public System.Windows.Input.ICommand RefreshCommand
        {
            get
            {
                return _RefreshCommand;
            }

            set
            {
                Set(RefreshCommand_Property, ref _RefreshCommand, value);
            }
        }

        /// <summary>
        /// The <see cref="RefreshCommandGestures" /> property's name.
        /// </summary>
        private const string RefreshCommandGestures_Property = "RefreshCommandGestures";

        private System.Windows.Input.ICommand _RefreshCommandGestures;

        /// <summary>
        /// Sets and gets the RefreshCommandGestures property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public System.Windows.Input.ICommand RefreshCommandGestures
        {
            get
            {
                return _RefreshCommandGestures;
            }

            set
            {
                Set(RefreshCommandGestures_Property, ref _RefreshCommandGestures, value);
            }
        }

        /// <summary>
        /// The <see cref="ShowScreenshotCoachmarkWindow" /> property's name.
        /// </summary>
        private const string ShowScreenshotCoachmarkWindow_Property = "ShowScreenshotCoachmarkWindow";

        private System.Windows.Input.ICommand _ShowScreenshotCoachmarkWindow;

        /// <summary>
        /// Sets and gets the ShowScreenshotCoachmarkWindow property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public System.Windows.Input.ICommand ShowScreenshotCoachmarkWindow
        {
            get
            {
                return _ShowScreenshotCoachmarkWindow;
            }

            set
            {
                Set(ShowScreenshotCoachmarkWindow_Property, ref _ShowScreenshotCoachmarkWindow, value);
            }
        }

        /// <summary>
        /// The <see cref="SelectedContentViewModel" /> property's name.
        /// </summary>
        private const string SelectedContentViewModel_Property = "SelectedContentViewModel";

        private object _SelectedContentViewModel;

        /// <summary>
        /// Sets and gets the SelectedContentViewModel property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public object SelectedContentViewModel
        {
            get
            {
                return _SelectedContentViewModel;
            }

            set
            {
                Set(SelectedContentViewModel_Property, ref _SelectedContentViewModel, value);
            }
        }

        /// <summary>
        /// The dropCreator and notify arguments are not kept; the drop handler resolves both from
        /// the service locator on each drop instead.
        /// </summary>
        public DropMainViewModel(IWindowManager windowManager, ISettingsProvider settings, IDropCreator dropCreator, ITrackingService tracking, INotificationService notify)
        {
            _windowManager = windowManager;
            _settings = settings;

            // The window manager is exposed to bindings as Commands, so views can call its members
            // directly.
            _Commands = windowManager;
            _tracking = tracking;

            // Commands must exist before any binding reads them, so they are built in the
            // constructor rather than in InitializeAsync.
            CreateCommands();
        }

        /// <summary>
        /// The drop list's search bar, shown above the list.
        /// </summary>
        public DropSearchBarViewModel SearchBar { get; } = ServiceLocator.Current.GetInstance<DropSearchBarViewModel>();

        /// <summary>
        /// The <see cref="Commands" /> property's name.
        /// </summary>
        private const string Commands_Property = "Commands";

        private IWindowManager _Commands;

        /// <summary>
        /// Sets and gets the Commands property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public IWindowManager Commands
        {
            get
            {
                return _Commands;
            }

            set
            {
                Set(Commands_Property, ref _Commands, value);
            }
        }

        /// <summary>
        /// The <see cref="DropList" /> property's name.
        /// </summary>
        private const string DropList_Property = "DropList";

        private DropListViewModel _DropList;

        /// <summary>
        /// Sets and gets the DropList property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public DropListViewModel DropList
        {
            get
            {
                return _DropList;
            }

            set
            {
                Set(DropList_Property, ref _DropList, value);
            }
        }

        /// <summary>
        /// The <see cref="LastSync" /> property's name.
        /// </summary>
        private const string LastSync_Property = "LastSync";

        private string _LastSync;

        /// <summary>
        /// Sets and gets the LastSync property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public string LastSync
        {
            get
            {
                return _LastSync;
            }

            set
            {
                Set(LastSync_Property, ref _LastSync, value);
            }
        }

        /// <summary>
        /// Must run before the refresh command is used: DropList is only assigned here, and
        /// DoRefreshDropList would throw on a null list.
        /// </summary>
        public async Task InitializeAsync()
        {
            // Assigns the backing field, so no change notification fires for DropList; bindings
            // get the list through SelectedContentViewModel on the next line.
            _DropList = ServiceLocator.Current.GetInstance<DropListViewModel>();
            this.SelectedContentViewModel = this.DropList;

            // All tool buttons start enabled; ChangeButtonAccess is the only place they are
            // toggled, and they are toggled together.
            ChangeButtonAccess(true);

            // Equals is called on InstallationSource, so a null installation source throws here
            // and stops the rest of initialization.
            if (ServiceLocator.Current.GetInstance<IVersionInfo>().InstallationSource.Equals("WinStore"))
            {
                WinStoreApp = true;
            }

            // Uses the local clock in the long time format, for example "Last sync 3:04:05 PM"
            // with an en-US culture.
            LastSync = "Last sync " + DateTime.Now.ToLongTimeString();

            var ss = ServiceLocator.Current.GetInstance<ISessionManager>();
            // The coachmark shows once per account. It stays active until this account's ID is
            // added to CoachmarkScreenshotDoneList, which this class never does.
            if (!_settings.CoachmarkScreenshotDoneList.Contains(ss.Session.Account.ID))
            {
                // The tracking call is awaited before the flag is set, so a tracking failure
                // leaves the coachmark hidden and aborts initialization.
                await _tracking.ScreenshotCoachmarkShowed();
                this.IsScreenshotCoachmarkActive = true;
            }

            var system = Environment.OSVersion;
            // Major version 6 with minor version 1 or lower, or any major version below 6, counts
            // as Windows 7 or older. For example, 6.1 gives true and 6.2 gives false. Without a
            // compatibility manifest, newer systems can also report 6.2 and so get false.
            if (system.Version.Major <= 6)
            {
                if (system.Version.Major != 6 || system.Version.Minor <= 1)
                {
                    IsWindows7System = true;
                }
            }
            // Assigning through the property also writes the same value back into the settings.
            UseNewRecording = _settings.UseNewRecordingMethod;
            DoRefreshCommandGestures();
            // Loads the list last, after all flags and gestures are set, so the window is usable
            // while items load.
            await this._DropList.RefreshItems();
        }

        /// <summary>
        /// Also bound to RefreshCommandGestures, so the view can redisplay the hotkeys after they
        /// are changed in the settings.
        /// </summary>
        public void DoRefreshCommandGestures()
        {
            ScreenshotGesture = _settings.ScreenshotHotKey.ToString();
            ScreenRecordingGesture = _settings.ScreenRecordingHotKey.ToString();
            TakeScreenshotAndAnnotateGesture = _settings.ScreenshotAndAnnotateHotKey.ToString();
        }

        /// <summary>
        /// The <see cref="WinStoreApp" /> property's name.
        /// </summary>
        private const string WinStoreApp_Property = "WinStoreApp";

        private bool _WinStoreApp;

        /// <summary>
        /// Sets and gets the WinStoreApp property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public bool WinStoreApp
        {
            get
            {
                return _WinStoreApp;
            }

            set
            {
                Set(WinStoreApp_Property, ref _WinStoreApp, value);
            }
        }

        #region Logic

        /// <summary>
        /// Sets all seven tool-button flags to the same value in one statement.
        /// </summary>
        private void ChangeButtonAccess(bool isEnabled)
        {
            this.IsWebAppEnabled = this.IsSettingsEnabled = this.IsMoreEnabled = this.IsUploadEnabled = this.IsRecordingEnabled = this.IsScreenshotEnabled = this.IsAnnotateEnabled = isEnabled;
        }

        #endregion

        #region Commands

        private void CreateCommands()
        {
            this.DropCommand = new RelayCommand<DragEventArgs>((args) => DoHandlePreviewDrop(args));
            this.RefreshCommand = new RelayCommand(() => DoRefreshDropList());
            this.RefreshCommandGestures = new RelayCommand(() => DoRefreshCommandGestures());
            this.ShowScreenshotCoachmarkWindow = new RelayCommand(() => DoShowScreenshotCoachmarkWindow());
        }

        /// <summary>
        /// Called through RefreshCommand. The sync time is stamped right after RefreshDropList is
        /// called; since the call is not awaited, the time does not show when the refresh
        /// completes.
        /// </summary>
        private void DoRefreshDropList()
        {
            this._DropList.RefreshDropList();

            LastSync = "Last sync " + DateTime.Now.ToLongTimeString();
        }

        /// <summary>
        /// Async void because a RelayCommand invokes it. Every upload branch catches its own
        /// exceptions, because an exception escaping here would reach the dispatcher unobserved.
        /// The tracking call and the service lookups sit outside those try blocks.
        /// </summary>
        private async void DoHandlePreviewDrop(DragEventArgs e)
        {
            // When the window manager disallows drops, the whole drop is ignored silently, with no
            // tracking and no message.
            if (_windowManager.AllowDrop)
            {
                await ServiceLocator.Current.GetInstance<ITrackingService>().DragAndDropFile(CampaignMedium.DesktopApp, DragAndDropSource.App);

                var dropCreator = ServiceLocator.Current.GetInstance<IDropCreator>();
                var _notify = ServiceLocator.Current.GetInstance<INotificationService>();
                var _logger = ServiceLocator.Current.GetInstance<ILogger>();

                // Only the first matching format is handled, in this order: bitmap, then text,
                // then file list. Content that offers several formats is uploaded once, as the
                // first match.
                if (e.Data.GetDataPresent(DataFormats.Bitmap))
                {
                    try
                    {
                        // The picture is asked for as a System.Drawing.Bitmap, which WPF converts
                        // the bitmap payload to.
                        Image image = (Image)e.Data.GetData(typeof(System.Drawing.Bitmap));

                        await dropCreator.UploadImage(image, BrariVo.Data.Model.UploadSource.ClipboardEntry);
                    }
                    catch (BrariVoInvalidDataException ex)
                    {
                        _notify.ShowError("Error", "It was not possible to upload image. Please try once again.");

                        _logger.Error(ex, false);
                    }
                    catch (BrariVoOutdatedAppVersionException ex)
                    {
                        // For an outdated app version, the exception's own message is shown and
                        // nothing is logged.
                        _notify.ShowError("Error", ex.Message);
                    }
                    catch (BrariVoAccessDeniedException ex)
                    {
                        _notify.ShowError("Error", "It was not possible to upload image. Please try once again.");

                        _logger.Error(ex, false);
                    }
                    catch (BrariVoNotFoundException ex)
                    {
                        _notify.ShowError("Error", "It was not possible to upload image. Please try once again.");

                        _logger.Error(ex, false);
                    }
                    catch (BrariVoConnectionException ex)
                    {
                        // Connection failures are shown to the user but not logged.
                        _notify.ShowError("Error", "It was not possible to upload image. Please check your connection and try once again.");
                    }
                    catch (SocketException ex)
                    {
                        _notify.ShowError(ex);
                    }
                    catch (Exception ex)
                    {
                        _notify.ShowError("Error", "It was not possible to upload image. Please try once again.");

                        _logger.Error(new BrariVoFileUploadException("Failed to upload image.", ex));
                    }
                }
                else if (e.Data.GetDataPresent(DataFormats.Text))
                {
                    try
                    {
                        string text = (string)e.Data.GetData(DataFormats.Text);

                        // Empty text and text on these two link hosts are dropped without a
                        // message.
                        if (String.IsNullOrEmpty(text) || text.StartsWith("https://links.example/") || text.StartsWith("https://media.example/")) 
                        {
                            return; // BrariVo limitation. You cannot add URLs
                        }
                        else if (IsValidUrl(text))
                        {
                            await ServiceLocator.Current.GetInstance<IBookmarkService>().AddBookmark(url: text, name: null);
                        }
                        else
                        {
                            await dropCreator.UploadText(text);
                        }
                    }
                    catch (BrariVoInvalidDataException ex)
                    {
                        _notify.ShowError("Error", "It was not possible to upload text. Please try once again.");

                        _logger.Error(ex, false);
                    }
                    catch (BrariVoOutdatedAppVersionException ex)
                    {
                        _notify.ShowError("Error", ex.Message);
                    }
                    catch (BrariVoAccessDeniedException ex)
                    {
                        _notify.ShowError("Error", "It was not possible to upload text. Please try once again.");

                        _logger.Error(ex, false);
                    }
                    catch (BrariVoNotFoundException ex)
                    {
                        _notify.ShowError("Error", "It was not possible to upload text. Please try once again.");

                        _logger.Error(ex, false);
                    }
                    catch (BrariVoConnectionException ex)
                    {
                        _notify.ShowError("Error", "It was not possible to upload text. Please check your internet connection.");
                    }
                    catch (SocketException ex)
                    {
                        _notify.ShowError(ex);
                    }
                    catch (Exception ex)
                    {
                        _notify.ShowError("Error", "It was not possible to upload text. Please try once again.");

                        _logger.Error(new BrariVoFileUploadException("Failed to upload text.", ex));
                    }
                }
                else if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    try
                    {
                        string[] paths = (string[])e.Data.GetData(DataFormats.FileDrop);

                        // An empty path array falls through both branches, so nothing is uploaded.
                        if (paths.Length == 1)
                        {
                            // A single dropped directory goes through the multi-file upload, the
                            // same path as dropping several items.
                            if (Directory.Exists(paths[0]))
                            {    
                                await dropCreator.UploadFiles(paths, BrariVo.Data.Model.UploadSource.DraggedFile);
                            }
                            else
                            {
                                // A file dragged out of the drop cache directory and back in is
                                // ignored, which avoids re-uploading the app's own cached copy.
                                // Any file under the cache directory counts, whatever its subfolder.
                                if (paths[0].StartsWith(ServiceLocator.Current.GetInstance<IDropCacheStorageManager>().DirPath, StringComparison.OrdinalIgnoreCase))
                                {
                                    return;
                                }

                                await dropCreator.UploadFile(paths[0], null, BrariVo.Data.Model.UploadSource.DraggedFile, copytoTempCache: true);
                            }
                        }
                        else if (paths.Length > 1)
                        {
                            await dropCreator.UploadFiles(paths, BrariVo.Data.Model.UploadSource.DraggedFile);
                        }
                    }
                    catch (BrariVoInvalidDataException ex)
                    {
                        _notify.ShowError("Error", "It was not possible to upload one or more files. Please make sure the files you want to upload are not in use by another program.");

                        _logger.Error(ex, false);
                    }
                    catch (BrariVoOutdatedAppVersionException ex)
                    {
                        _notify.ShowError("Error", ex.Message);
                    }
                    catch (BrariVoAccessDeniedException ex)
                    {
                        _notify.ShowError("Error", "It was not possible to upload one or more files.");

                        _logger.Error(ex, false);
                    }
                    catch (BrariVoNotFoundException ex)
                    {
                        _notify.ShowError("Error", "It was not possible to upload one or more files.");

                        _logger.Error(ex, false);
                    }
                    catch (BrariVoConnectionException ex)
                    {
                        _notify.ShowError("Error", "It was not possible to upload one or more files. Please make sure you are connected to internet.");
                    }
                    catch (SocketException ex)
                    {
                        _notify.ShowError(ex);
                    }
                    catch (Exception ex)
                    {
                        _notify.ShowError("Error", "It was not possible to upload one or more files. Please make sure the files you want to upload are not in use by another program.");

                        _logger.Error(new BrariVoFileUploadException("Failed to upload file.", ex));
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when the Uri constructor accepts the text as an absolute URI and
        /// IsWellFormedUriString agrees. Text such as plain words fails in the constructor and is
        /// caught.
        /// </summary>
        private bool IsValidUrl(string url)
        {
            if (url == null)
            {
                return false;
            }
            try
            {
                Uri uri = new Uri(url);
                return Uri.IsWellFormedUriString(url, UriKind.RelativeOrAbsolute);
            }
            catch { return false; }
        }

        private void DoShowScreenshotCoachmarkWindow()
        {
            _tracking.ScreenshotCoachmarkDisplayed();
            _windowManager.ShowScreenshotCoachmarkWindow(this);
        }

        #endregion

        #region IDisposable Implementation

        /// <summary>
        /// The standard dispose pattern. SuppressFinalize has no effect in practice, since the
        /// class declares no finalizer.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the drop list and clears the reference. Repeat calls are harmless, because the
        /// null check skips the second call.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (DropList != null)
            {
                DropList.Dispose();
                DropList = null;
            }
        }

        #endregion
    }
}

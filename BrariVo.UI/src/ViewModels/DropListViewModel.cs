/*
 * Keeps the drop list shown in the UI in step with a streaming data source and a local content
 * cache. The constructor subscribes to data-source, cache and session events, starts streaming,
 * and starts a one-second timer. From then on, the data-source handlers insert, replace or remove
 * DropItem entries in Drops by matching Href, and the timer refreshes each item's expiry label and
 * removes expired items. RefreshItems reloads the newest six items and GetMoreItems pages further
 * items in. Both return early while IsRefreshing is set, so overlapping loads are turned away.
 * Signing out detaches the handlers and clears the cache, while Dispose stops the timer, detaches
 * handlers and stops streaming.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using BrariVo.Common.Communication;
using BrariVo.Common.Configuration;
using BrariVo.Common.Data;
using BrariVo.Common.Environment;
using BrariVo.Common.Model;
using BrariVo.Common.UserInterface;
using BrariVo.Common.UserInterface.Tracking;
using BrariVo.Data.Exceptions;
using BrariVo.Data.Services;
using ZalbeVo;
using BrariVo.Common.Utility;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using BrariVo.UI.Localization;

namespace BrariVo.UI.ViewModels
{
    /// <summary>
    /// SystemEvents.SessionSwitch is a static event, so the subscription made in the constructor
    /// keeps this instance reachable until Dispose removes it. The finalizer therefore cannot stand
    /// in for calling Dispose.
    /// </summary>
    public class DropListViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Raises the add, update, remove and check events handled below and owns the streaming
        /// connection. Dispose(true) stops streaming and sets this field to null.
        /// </summary>
        private IDataSource _dataSource;
        private ILogger _logger;
        private ISessionManager _sessionManager;
        /// <summary>
        /// Initialized in AttachHandlers. It supplies cache and thumbnail paths for fetched items
        /// and downloads their files, and UserSignedOut clears it.
        /// </summary>
        private IDropContentCacheService _cache;
        private ISettingsProvider _settings;
        /// <summary>
        /// Used here only to open annotatable items in the viewer after a file change.
        /// </summary>
        private IWindowManager _manager;
        private ItemService _itemService;
        /// <summary>
        /// Ticks once a second on the dispatcher and drives timer_Tick; DisposeDropDestructionTimer
        /// stops it and clears this field.
        /// </summary>
        private DispatcherTimer _destructionTimer;
        private INotificationService _notification;
        /// <summary>
        /// Receives the link of an item found by DataSource_CreationCheck; its result tells the
        /// notification whether the copy succeeded.
        /// </summary>
        private IClipboard _clipboard;
        private ISoundService _soundService;

        #region Public properties

        #region Drops

        /// <summary>
        /// The <see cref="Drops" /> property's name.
        /// </summary>
        private const string Drops_Property = "Drops";

        /// <summary>
        /// Created in the constructor as an AsyncObservableCollection but exposed as
        /// ObservableCollection. Index 0 holds the newest item: streaming inserts go there and
        /// fetched pages are sorted newest first. timer_Tick reads this field directly.
        /// </summary>
        private ObservableCollection<DropItem> _Drops;

        /// <summary>
        /// Sets and gets the Drops property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public ObservableCollection<DropItem> Drops
        {
            get
            {
                return _Drops;
            }

            set
            {
                // MvvmLight's Set raises PropertyChanged only when the new value differs from the
                // stored one. Changes to the list's contents are reported by the collection's own
                // events, not through this property.
                Set(Drops_Property, ref _Drops, value);
            }
        }

        #endregion

        #region SelectedDrop

        /// <summary>
        /// The <see cref="SelectedDrop" /> property's name.
        /// </summary>
        private const string SelectedDrop_Property = "SelectedDrop";

        /// <summary>
        /// RefreshItems sets this to the first item after a reload that returned items; no other
        /// member here assigns it.
        /// </summary>
        private DropItem _SelectedDrop;

        /// <summary>
        /// Sets and gets the SelectedDrop property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public DropItem SelectedDrop
        {
            get
            {
                return _SelectedDrop;
            }

            set
            {
                // Assigning the same item again raises no PropertyChanged, because Set compares
                // the old and new values first.
                Set(SelectedDrop_Property, ref _SelectedDrop, value);
            }
        }

        #endregion

        #region ButtonCommand

        /// <summary>
        /// The <see cref="ButtonCommand" /> property's name.
        /// </summary>
        private const string ButtonCommand_Property = "ButtonCommand";

        /// <summary>
        /// Built in CreateCommands with CampaignMedium.Button from the same services as
        /// MenuCommand.
        /// </summary>
        private DropListCommandContainer _ButtonCommand;

        /// <summary>
        /// Sets and gets the ButtonCommand property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public DropListCommandContainer ButtonCommand
        {
            get
            {
                return _ButtonCommand;
            }

            set
            {
                Set(ButtonCommand_Property, ref _ButtonCommand, value);
            }
        }

        #endregion

        #region MenuCommand

        /// <summary>
        /// The <see cref="MenuCommand" /> property's name.
        /// </summary>
        private const string MenuCommand_Property = "MenuCommand";

        /// <summary>
        /// Built in CreateCommands with CampaignMedium.ContextMenu; only this container gets the
        /// share-settings flag.
        /// </summary>
        private DropListCommandContainer _MenuCommand;

        /// <summary>
        /// Sets and gets the MenuCommand property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public DropListCommandContainer MenuCommand
        {
            get
            {
                return _MenuCommand;
            }

            set
            {
                Set(MenuCommand_Property, ref _MenuCommand, value);
            }
        }

        #endregion

        #region TeamViewModel

        /// <summary>
        /// The <see cref="TeamViewModel" /> property's name.
        /// </summary>
        private const string TeamViewModel_Property = "TeamViewModel";

        /// <summary>
        /// Resolved from the global service locator in the constructor rather than passed in.
        /// </summary>
        private MainViewTeamViewModel _TeamViewModel;

        /// <summary>
        /// Sets and gets the TeamViewModel property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public MainViewTeamViewModel TeamViewModel
        {
            get
            {
                return _TeamViewModel;
            }

            set
            {
                Set(TeamViewModel_Property, ref _TeamViewModel, value);
            }
        }

        #endregion

        #region ServerMessages

        /// <summary>
        /// The <see cref="ServerMessages" /> property's name.
        /// </summary>
        private const string ServerMessages_Property = "ServerMessages";

        /// <summary>
        /// Resolved from the service locator. DataSource_AccountUpdated hides its current message
        /// when an account update is handled.
        /// </summary>
        private ServerMessagesViewModel _ServerMessages;

        /// <summary>
        /// Sets and gets the ServerMessages property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public ServerMessagesViewModel ServerMessages
        {
            get
            {
                return _ServerMessages;
            }

            set
            {
                Set(ServerMessages_Property, ref _ServerMessages, value);
            }
        }

        #endregion

        #region IsServerMessageVisible

        /// <summary>
        /// The <see cref="IsServerMessageVisible" /> property's name.
        /// </summary>
        private const string IsServerMessageVisible_Property = "IsServerMessageVisible";

        /// <summary>
        /// ShowToolbars sets this to true; no member in this class sets it back to false.
        /// </summary>
        private bool _IsServerMessageVisible;

        /// <summary>
        /// Sets and gets the IsServerMessageVisible property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsServerMessageVisible
        {
            get
            {
                return _IsServerMessageVisible;
            }

            set
            {
                Set(IsServerMessageVisible_Property, ref _IsServerMessageVisible, value);
            }
        }

        #endregion

        #region IsTeamToolbarVisible

        /// <summary>
        /// The <see cref="IsTeamToolbarVisible" /> property's name.
        /// </summary>
        private const string IsTeamToolbarVisible_Property = "IsTeamToolbarVisible";

        /// <summary>
        /// Set to true in the constructor and again by ShowToolbars; nothing here sets it false.
        /// </summary>
        private bool _IsTeamToolbarVisible;

        /// <summary>
        /// Sets and gets the IsTeamToolbarVisible property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsTeamToolbarVisible
        {
            get
            {
                return _IsTeamToolbarVisible;
            }

            set
            {
                Set(IsTeamToolbarVisible_Property, ref _IsTeamToolbarVisible, value);
            }
        }

        #endregion

        #region IsLoadingDrops

        /// <summary>
        /// The <see cref="IsLoadingDrops" /> property's name.
        /// </summary>
        private const string IsLoadingDrops_Property = "IsLoadingDrops";

        /// <summary>
        /// True from construction until the first RefreshItems or GetMoreItems call that gets past
        /// its guard and finishes. While it is true, RefreshItems leaves IsRefreshing false, so the
        /// first load shows as loading rather than refreshing.
        /// </summary>
        private bool _IsLoadingDrops;

        /// <summary>
        /// Sets and gets the IsLoadingDrops property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsLoadingDrops
        {
            get
            {
                return _IsLoadingDrops;
            }

            set
            {
                Set(IsLoadingDrops_Property, ref _IsLoadingDrops, value);
            }
        }

        #endregion

        #region SynchronizationProgress

        /// <summary>
        /// The <see cref="SynchronizationProgress" /> property's name.
        /// </summary>
        private const string SynchronizationProgress_Property = "SynchronizationProgress";

        /// <summary>
        /// Last value reported by the cache's SynchronizationProgressChanged event. A report of 0
        /// or 100 hides the progress display.
        /// </summary>
        private int _SynchronizationProgress;

        /// <summary>
        /// Sets and gets the SynchronizationProgress property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public int SynchronizationProgress
        {
            get
            {
                return _SynchronizationProgress;
            }

            set
            {
                Set(SynchronizationProgress_Property, ref _SynchronizationProgress, value);
            }
        }

        #endregion

        #region ShowSynchronizationProgress

        /// <summary>
        /// The <see cref="ShowSynchronizationProgress" /> property's name.
        /// </summary>
        private const string ShowSynchronizationProgress_Property = "ShowSynchronizationProgress";

        /// <summary>
        /// Set on each progress report and cleared again when the reported value is 0 or 100.
        /// </summary>
        private bool _ShowSynchronizationProgress;

        /// <summary>
        /// Sets and gets the ShowSynchronizationProgress property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool ShowSynchronizationProgress
        {
            get
            {
                return _ShowSynchronizationProgress;
            }

            set
            {
                Set(ShowSynchronizationProgress_Property, ref _ShowSynchronizationProgress, value);
            }
        }

        #endregion

        #region IsRefreshing

        /// <summary>
        /// The <see cref="IsRefreshing" /> property's name.
        /// </summary>
        private const string IsRefreshing_Property = "IsRefreshing";

        /// <summary>
        /// Re-entry guard for RefreshItems and GetMoreItems: both return at once while it is true,
        /// and both reset it when they finish. GetMoreItems always sets it; RefreshItems sets it
        /// only once IsLoadingDrops is false.
        /// </summary>
        private bool _IsRefreshing;

        /// <summary>
        /// Sets and gets the IsRefreshing property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsRefreshing
        {
            get
            {
                return _IsRefreshing;
            }

            set
            {
                Set(IsRefreshing_Property, ref _IsRefreshing, value);
            }
        }

        #endregion

        #region UpperBannerTooltip

        /// <summary>
        /// The <see cref="UpperBannerTooltip" /> property's name.
        /// </summary>
        private const string UpperBannerTooltip_Property = "UpperBannerTooltip";

        /// <summary>
        /// Built by UpdateUpperBannerTooltip from two caption parts around the clipboard-upload
        /// hotkey.
        /// </summary>
        private string _UpperBannerTooltip;

        /// <summary>
        /// Sets and gets the UpperBannerTooltip property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string UpperBannerTooltip
        {
            get
            {
                return _UpperBannerTooltip;
            }

            set
            {
                Set(UpperBannerTooltip_Property, ref _UpperBannerTooltip, value);
            }
        }

        #endregion

        #endregion


        #region Constructors


        public DropListViewModel(ILogger logger, IDropContentCacheService cache, IDataSource dataSource, ItemService itemService,
            ISessionManager sessionManager, INotificationService notification, IClipboard clipboard, ISoundService soundService, ISettingsProvider settings, IWindowManager manager)
        {
            _logger = logger;
            _cache = cache;
            _dataSource = dataSource;
            _sessionManager = sessionManager;
            _settings = settings;
            _manager = manager;
            _itemService = itemService;
            _notification = notification;
            _clipboard = clipboard;
            _soundService = soundService;

            // Handlers are attached before InitStreaming below runs, so they are already in place
            // when streaming starts. The cache overload also calls cache.Initialize() as a side
            // effect.
            AttachHandlers(_dataSource);
            AttachHandlers(_cache);
            AttachHandlers(_sessionManager);

            // Assigned to the backing field directly, so no PropertyChanged is raised; the view
            // picks it up when it binds.
            _Drops = new AsyncObservableCollection<DropItem>();

            // CreateCommands reads _sessionManager.Session.Account.Plan, so a session with an
            // account must exist when this view model is constructed.
            CreateCommands();
            
            TeamViewModel = CommonServiceLocator.ServiceLocator.Current.GetInstance<MainViewTeamViewModel>();
            ServerMessages = CommonServiceLocator.ServiceLocator.Current.GetInstance<ServerMessagesViewModel>();

            // InitStreaming is async void. The constructor does not wait for it, and a failure
            // only reaches the logger.
            InitStreaming();

            InitializeDropDestructionTimer();

            // Marks the initial load as pending; the first completed RefreshItems or GetMoreItems
            // clears it.
            IsLoadingDrops = true;

            IsTeamToolbarVisible = true;

            UpdateUpperBannerTooltip();

            // The static subscription holds a reference to this instance until Dispose(true)
            // removes it.
            Microsoft.Win32.SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
        }

        /// <summary>
        /// Stops streaming when the workstation locks and restarts it one second after unlock;
        /// every other switch reason is ignored. Exceptions are caught and logged here because an
        /// exception leaving an async void method reaches no caller.
        /// </summary>
        private async void SystemEvents_SessionSwitch(object sender, Microsoft.Win32.SessionSwitchEventArgs e)
        {
            try
            {
                switch (e.Reason)
                {
                    case Microsoft.Win32.SessionSwitchReason.SessionLock:
                        _dataSource.StopStreaming();
                        _logger.Info("[DataSource] Session locked, stop streaming");
                        break;
                    case Microsoft.Win32.SessionSwitchReason.SessionUnlock:
                        await Task.Delay(1000);
                        // InitStreaming catches and logs its own failures, so the info line below
                        // is written even when reconnecting failed.
                        InitStreaming();
                        _logger.Info("[DataSource] Session unlocked, init streaming");
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

        }

        #endregion

        #region Private methods

        /// <summary>
        /// Creates two command containers that share the logger, item service, session manager and
        /// this view model, and differ only by CampaignMedium.
        /// </summary>
        private void CreateCommands()
        {
            var actionHandler = CommonServiceLocator.ServiceLocator.Current.GetInstance<IBrariVoNavigator>();
            ButtonCommand = new DropListCommandContainer(_logger, _itemService, _sessionManager, this, CampaignMedium.Button);
            MenuCommand = new DropListCommandContainer(_logger, _itemService, _sessionManager, this, CampaignMedium.ContextMenu);

            // Evaluated once, from the account plan at construction time; nothing else in this
            // class reassigns it.
            MenuCommand.CanChangeShareSettings = _sessionManager.Session.Account.Plan.IsPro;
        }

        /// <summary>
        /// Fire-and-forget wrapper, so the constructor and the unlock handler can start streaming
        /// without awaiting. Failures are logged, not rethrown.
        /// </summary>
        private async void InitStreaming()
        {
            try
            {
                await _dataSource.InitStreaming();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Create the Timer object and start it.
        /// </summary>
        private void InitializeDropDestructionTimer()
        {
            // DispatcherTimer raises Tick on the dispatcher thread that created it. timer_Tick can
            // therefore change Drops without marshalling.
            _destructionTimer = new DispatcherTimer();
            _destructionTimer.Interval = TimeSpan.FromSeconds(1);
            _destructionTimer.Tick += new EventHandler(timer_Tick);
            _destructionTimer.Start();
        }
        #endregion

        #region Attach/detach handlers

        /// <summary>
        /// Attach event handlers to a SessionManager's events.
        /// </summary>
        /// <param name="sessionManager"></param>
        private void AttachHandlers(ISessionManager sessionManager)
        {        
            // Only UserSignedOut is subscribed. That handler detaches all three sources, including
            // this one.
            sessionManager.UserSignedOut += UserSignedOut;
        }

        /// <summary>
        /// Detach event handlers from a SessionManager's events.
        /// </summary>
        /// <param name="sessionManager"></param>
        private void DetachHandlers(ISessionManager sessionManager)
        {
            sessionManager.UserSignedOut -= UserSignedOut;
        }


        /// <summary>
        /// Attach event handlers from an IDropContentCacheService object.
        /// </summary>
        /// <param name="cache"></param>
        private void AttachHandlers(IDropContentCacheService cache)
        {
            // A null cache is skipped entirely, so it is neither initialized nor subscribed.
            if (cache != null)
            {
                // The cache is initialized before its progress event is subscribed.
                cache.Initialize();
                cache.SynchronizationProgressChanged += Cache_SynchronizationProgressChanged;                
            }
        }

        /// <summary>
        /// Detach event handlers from an IDropContentCacheService object.
        /// </summary>
        /// <param name="cache"></param>
        private void DetachHandlers(IDropContentCacheService cache)
        {
            if (cache != null)
            {
                cache.SynchronizationProgressChanged -= Cache_SynchronizationProgressChanged;                
            }
        }

        /// <summary>
        /// Attach event handlers from an IDataSource object.
        /// </summary>
        /// <param name="dataSource"></param>
        private void AttachHandlers(IDataSource dataSource)
        {
            // A null data source is skipped, leaving no handlers attached.
            if (dataSource != null)
            {
                dataSource.Added += DataSource_Added;
                dataSource.Updated += DataSource_Updated;
                dataSource.FileChanged += DataSource_FileChanged;
                dataSource.Removed += DataSource_Removed;
                dataSource.UploadInProgressRequested += dataSource_UploadInProgressRequested;
                dataSource.AccountUpdated += DataSource_AccountUpdated;
                // CreationCheck and UpdateCheck report items by Href. The handlers refetch them
                // through the item service instead of using the reported data directly.
                dataSource.CreationCheck += DataSource_CreationCheck;
                dataSource.UpdateCheck += DataSource_UpdateCheck;
            }
        }

        /// <summary>
        /// Detach event handlers from an IDataSource object.
        /// </summary>
        /// <param name="dataSource"></param>
        private void DetachHandlers(IDataSource dataSource)
        {
            // Mirrors AttachHandlers(IDataSource) event for event, so a detach removes every
            // subscription an attach made.
            if (dataSource != null)
            {
                dataSource.Added -= DataSource_Added;
                dataSource.Updated -= DataSource_Updated;
                dataSource.FileChanged -= DataSource_FileChanged;
                dataSource.Removed -= DataSource_Removed;
                dataSource.UploadInProgressRequested -= dataSource_UploadInProgressRequested;
                dataSource.AccountUpdated -= DataSource_AccountUpdated;
                dataSource.CreationCheck -= DataSource_CreationCheck;
                dataSource.UpdateCheck -= DataSource_UpdateCheck;
            }
        }
        #endregion

        #region Handlers

        /// <summary>
        /// Detaches from the data source, the cache and the session manager that raised this event,
        /// so this instance stops reacting to them. The timer and streaming keep running until
        /// Dispose.
        /// </summary>
        private void UserSignedOut(object sender, EventArgs e)
        {
            DetachHandlers(_dataSource);
            DetachHandlers(_cache);
            DetachHandlers(_sessionManager);
            _cache.Clear();
        }

        /// <summary>
        /// Shows the progress display on each report and then hides it again at 0 or 100. For
        /// example, 40 shows a bar at 40, while 100 stores 100 but leaves the bar hidden.
        /// </summary>
        private void Cache_SynchronizationProgressChanged(object sender, int e)
        {
            ShowSynchronizationProgress = true;
            SynchronizationProgress = e;

            if (SynchronizationProgress == 100 || SynchronizationProgress == 0)
            {
                ShowSynchronizationProgress = false;
            }
        }

        /// <summary>
        /// Inserts at index 0 to keep the list newest first. No Href check is made here, so an item
        /// already listed is inserted a second time.
        /// </summary>
        private void DataSource_Added(object sender, EventArgs<DropItem> e)
        {
            try
            {
                Drops.Insert(0, e.Data);
                ShowToolbars();
            }
            catch (Exception ex)
            {
                // Every exception from the insert or ShowToolbars is logged wrapped in
                // BrariVoCacheException, whatever its actual source.
                _logger.Error(new BrariVoCacheException("Unable to cache file.", ex));
            }
        }

        private void DataSource_Updated(object sender, EventArgs<DropItem> e)
        {
            try
            {
                ReplaceItem(e.Data);
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoCacheException("Unable to cache file", ex));
            }
        }

        /// <summary>
        /// Finds the listed item with the same Href. If none is found, the update is dropped rather
        /// than inserted. Also used by DataSource_UpdateCheck.
        /// </summary>
        protected internal void ReplaceItem(DropItem toReplace)
        {
            DropItem old = Drops
                .Where(x => x.Data.Href == toReplace.Data.Href)
                .FirstOrDefault();

            if (old == null)
            {
                return;
            }

            // When the cache path changed, the cached file is renamed to the new path before the
            // swap, so the new entry points at the existing file.
            if (toReplace.CachePath != old.CachePath)
            {
                var storageManager =  CommonServiceLocator.ServiceLocator.Current.GetInstance<IStorageManager>();
                storageManager.RenameFile(old.CachePath, toReplace.CachePath);
            }

            // Assigning by index keeps the item's position and raises a single Replace change
            // instead of Remove plus Add.
            Drops[Drops.IndexOf((old))] = toReplace;
        }


        /// <summary>
        /// Re-caches the changed file unless the cached copy was accessed within the last 15
        /// seconds. It then reloads the list in the staging environment and may open the viewer,
        /// depending on the signed-in user's saved preference.
        /// </summary>
        private async void DataSource_FileChanged(object sender, EventArgs<DropItem> e)
        {
            try
            {
                if (e.Data is DropItemInProgress)
                {
                    return; // skip temp. item
                }

                // Example: a cached file last accessed 20 seconds ago is older than 15 seconds and
                // is cached again, while one accessed 5 seconds ago is left as it is. A missing
                // file is always cached.
                if (File.Exists(e.Data.CachePath))
                {
                    DateTime lastAccessTime = File.GetLastAccessTime(e.Data.CachePath);

                    if (DateTime.Now.Subtract(lastAccessTime) > TimeSpan.FromSeconds(15))
                    {
                        await _cache.CacheFile(e.Data, false);
                    }
                }
                else
                {
                    await _cache.CacheFile(e.Data, false);
                }

                // Only with the staging setting does a file change also reload the whole list
                // through RefreshItems.
                if (_settings.UseStagingEnvironment)
                {
                    await RefreshItems();
                }

                // The preference is looked up by the signed-in account ID. A null result means
                // this user has never answered the prompt below.
                LaunchViewerPreference preference = _settings.LaunchViewerUsersPreferences.Find(x => x.UserId == _sessionManager.Session.Account.ID);

                // The viewer opens when no preference exists yet or the saved preference allows
                // it.
                if (e.Data != null && e.Data.Data.IsAnnotable)
                {
                    if(preference == null || preference.LaunchViewer)
                    {
                        _manager.Annotate(e.Data);
                        // On first use only, the viewer opens first and then the user is asked
                        // whether it should keep doing so.
                        if(preference == null)
                        {
                            MessageBoxResult mb = MessageBox.Show("Would you like to automatically preview your Drops after capture?\nOn by default, you can update this setting at any time in your preferences pane.", "Open in Viewer", MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Yes);
                           // Yes stores true and No stores false. Cancel stores nothing, so the
                           // question comes back on the next annotatable change; SaveAsync runs in
                           // every case.
                           if(mb != MessageBoxResult.Cancel) _settings.LaunchViewerUsersPreferences.Add(new LaunchViewerPreference() { LaunchViewer = (mb == MessageBoxResult.Yes), UserId = _sessionManager.Session.Account.ID });
                           _settings.SaveAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoCacheException("Unable to cache file.", ex));
            }
        }

        /// <summary>
        /// When an item is removed from the server we need to update our cache and UI.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void DataSource_Removed(object sender, EventArgs<DropItem> e)
        {
            // Matches by Href. When nothing matches, the list is left unchanged, but the toolbars
            // are still shown.
            DropItem old = Drops
                .Where(x => x.Data.Href == e.Data.Data.Href)
                .FirstOrDefault();

            if (old != null)
            {
                Drops.Remove(old);
            }
            ShowToolbars();
        }

        /// <summary>
        /// This allows the receiver to query for DropItemInProgress items.  There might be some
        /// default upload in progress that we need to add to the list when we come on-line with
        /// streaming.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataSource_UploadInProgressRequested(object sender, EventArgs<List<DropItemInProgress>> e)
        {
            // Collects every listed DropItemInProgress and hands them back by assigning e.Data.
            // The raiser reads the result from the event args after the handler returns, and an
            // empty list means none are in progress.
            List<DropItemInProgress> itemsToRequest = new List<DropItemInProgress>();
            foreach (var item in Drops.Where(x => x is DropItemInProgress))
            {
                itemsToRequest.Add((DropItemInProgress)item);
            }

            e.Data = itemsToRequest;
        }

        /// <summary>
        /// Handle "account: updated" messages coming in over streaming.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataSource_AccountUpdated(object sender, EventArgs<string> e)
        {
            // Throttles account updates: one arriving within 10 seconds of the last handled one is
            // ignored. _lastAccountUpdate starts at DateTime.MinValue, so the first message is
            // always handled. With messages at 0 s, 4 s and 12 s, the one at 4 s is skipped and
            // the one at 12 s is handled.
            if (DateTime.Now.Subtract(_lastAccountUpdate) > TimeSpan.FromSeconds(10))
            {
                _lastAccountUpdate = DateTime.Now;

                // If we get an account update message, notify the account change to the session manager

                _sessionManager.UpdateUserPlan();

                // Hides any server message currently shown once the plan update has been
                // requested.
                if (ServerMessages.Message != null) ServerMessages.Message.IsVisible = false;
            }
        }

       

        /// <summary>
        /// Time of the last handled account update; only DataSource_AccountUpdated reads or writes
        /// it.
        /// </summary>
        private DateTime _lastAccountUpdate;

        /// <summary>
        /// Handles a creation the streaming channel did not report. It fetches the item, puts it at
        /// the top, caches it, copies its link and notifies the user. It logs
        /// BrariVoMissingNotificationException as an error so the missed notification is recorded.
        /// Errors go to Trace, not to the logger.
        /// </summary>
        private async void DataSource_CreationCheck(object sender, EventArgs<BrariVoItem> e)
        {
            try
            {
                // Acts only when no listed item has the reported Href, so a creation that
                // streaming already delivered is not added twice.
                if (!Drops.Any(p => p.Data.Href == e.Data.Href))
                {
                    var newBrariVoItem = await _itemService.GetItemAsync(e.Data.Href);
                    if (newBrariVoItem != null)
                    {
                        DropItem newItem = new DropItem(newBrariVoItem);
                        newItem.CachePath = _cache.GetCachePath(newBrariVoItem);
                        newItem.ThumbnailPath = _cache.GetThumbnailPath(newBrariVoItem);
                        // Inserted before caching, so the item is listed even if CacheFile throws;
                        // the clipboard, notification and sound steps are then skipped.
                        Drops.Insert(0, newItem);
                        await _cache.CacheFile(newItem, false);
                        // The result of copying the link is passed to the notification.
                        bool roomToCopy = await _clipboard.SetDropLink(newItem);
                        _notification.DropAdded(newItem.Data, roomToCopy);
                        _soundService.DropUploaded();
                        _logger.Error(new BrariVoMissingNotificationException("Creation Notification not received"));
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
        }

        /// <summary>
        /// Counterpart of CreationCheck for items already listed. It refetches the item by Href,
        /// rebuilds its cache and thumbnail paths, and swaps it in through ReplaceItem, which may
        /// rename the cached file. Items not listed are ignored, and errors go to Trace.
        /// </summary>
        private async void DataSource_UpdateCheck(object sender, EventArgs<BrariVoItem> e)
        {
            try
            {
                if (Drops.Any(p => p.Data.Href == e.Data.Href))
                {
                    var updatedBrariVoItem = await _itemService.GetItemAsync(e.Data.Href);
                    if (updatedBrariVoItem != null)
                    {
                        DropItem toReplace = new DropItem(updatedBrariVoItem);
                        toReplace.CachePath = _cache.GetCachePath(updatedBrariVoItem);
                        toReplace.ThumbnailPath = _cache.GetThumbnailPath(updatedBrariVoItem);
                        ReplaceItem(toReplace);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
        }

        /// <summary>
        /// Refresh items displayed on Drop List
        /// </summary>
        /// <returns></returns>
        public async Task RefreshItems()
        {
            // Returns at once when signed out, or while another refresh or page load has set
            // IsRefreshing.
            if (!_sessionManager.IsSignedIn || IsRefreshing)
            {
                return;
            }

            // During the first load IsLoadingDrops is still true, so IsRefreshing stays false and
            // the view shows only the loading state.
            if (!IsLoadingDrops)
            {
                IsRefreshing = true;
            }
            
            // Fetched items are staged in this queue, so Drops is cleared and refilled only after
            // the fetch has completed. If the fetch throws, the queue stays empty.
            ConcurrentQueue<DropItem> newItems = new ConcurrentQueue<DropItem>();
            
            try
            {
                // Asks for the six newest items by count; no page is passed.
                var items = await GetItemsTask(6);
                foreach (var dropItem in items)
                {
                    newItems.Enqueue(dropItem);
                }

                // Items are queued before caching, so a caching failure still leaves them to be
                // shown below.
                await _cache.CacheItems(items.Select(x => x.Data).ToList());
            }
            catch (BrariVoOutdatedAppVersionException e)
            {
                // An outdated-app response shows the server's message to the user and closes the
                // session instead of only logging.
                CommonServiceLocator.ServiceLocator.Current.GetInstance<INotificationService>().ShowError("Error", e.Message);
                await _sessionManager.CloseSession();
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to get items", ex);
            }

            if (newItems != null)
            {
                // Rebuilds the list from the queue in fetched order, which GetItemsTask has
                // already sorted newest first.
                Drops.Clear();

                DropItem item = null;
                while (newItems.TryDequeue(out item))
                {
                    // make sure we don't already have the item cached from streaming
                    EnsureDontExists(item.Data.Href);

                    Drops.Add(item);
                }

                // Selects the newest item only when the reload produced at least one.
                if (Drops.Count > 0)
                {
                    SelectedDrop = Drops.FirstOrDefault();
                }
            }

            ShowToolbars();

            // Both flags are cleared on every path that reaches here, including after a caught
            // error.
            IsLoadingDrops = false;
            IsRefreshing = false;
        }

        private void ShowToolbars()
        {
            // Sets both toolbar flags to true; neither is set false anywhere in this class.
            IsTeamToolbarVisible = IsServerMessageVisible = true;
        }

        /// <summary>
        /// Get previous items
        /// </summary>
        public async void RefreshDropList()
        {
            try
            {
                await GetMoreItems(true);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }


        /// <summary>
        /// Get next page of drops
        /// </summary>
        public async Task GetMoreItems(bool refresh = false, bool loadAfterDeletion = false)
        {
            // Same guard as RefreshItems: signed out or already refreshing returns without
            // changes.
            if (!_sessionManager.IsSignedIn || IsRefreshing)
            {
                return;
            }

            // Set before the page is computed, so an overlapping call returns at the guard above.
            IsRefreshing = true;
            
            // Pages hold 6 items, so this is the number of full pages already shown, rounding a
            // partial page down. For example, 13 items give floor(2.17) = 2 and the next request is
            // page 3, and 12 items also give 2 and the next request is page 3.
            int lastPage = (int)Math.Floor(Drops.Count / 6d);

            try
            {
                List<DropItem> items;

                // Refresh fetches the six newest items by count. Drops is cleared only after the
                // fetch returns, so a failed fetch leaves the list as it was.
                if (refresh)
                {
                    items = await GetItemsTask(6);

                    Drops.Clear();
                }
                else if (loadAfterDeletion)
                {
                    // Requests a page of one item numbered Drops.Count + 1. For example, 11 listed
                    // items give count 1, page 12.
                    items = await GetItemsTask(1, Drops.Count + 1);
                }
                else
                {
                    // Otherwise asks for the next six-item page after the full pages already
                    // shown.
                    items = await GetItemsTask(6, lastPage + 1);
                }

                foreach (var dropItem in items)
                {
                    // Removes any listed item with the same Href before appending, so the fetched
                    // copy replaces it at the end of the list.
                    EnsureDontExists(dropItem.Data.Href);
                    Drops.Add(dropItem);
                }

                await _cache.CacheItems(items.Select(x => x.Data).ToList());
            }
            catch (BrariVoOutdatedAppVersionException e)
            {
                CommonServiceLocator.ServiceLocator.Current.GetInstance<INotificationService>().ShowError("Error", e.Message);
                await _sessionManager.CloseSession();
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to get items", ex);
            }

            // The toolbars are shown and IsRefreshing is cleared on every path, including after
            // errors.
            ShowToolbars();

            IsRefreshing = false;
        }


        /// <summary>
        /// Create async Get items task
        /// </summary>
        /// <param name="count">number of items to get.  If page is specified it maps to a lastPage query if this is null then query by count not offset.</param>
        /// <param name="page"></param>
        /// <returns></returns>
        private async Task<List<DropItem>> GetItemsTask(int count, int? page = null)
        {
            // Passes a page only when one is given; otherwise the service is asked by count alone.
            var list = new List<BrariVoItem>();
            if (page != null)
                list = await _itemService.GetItemsAsync(count, page.Value);
            else
                list = await _itemService.GetItemsAsync(count, null);
            // Sorted newest first by CreatedAt whatever order the service returned, so callers can
            // append in display order.
            list = list.OrderByDescending(x => x.CreatedAt).ToList();
            
            List<DropItem> newList = new List<DropItem>();

            foreach (var item in list)
            {
                DropItem toAdd = new DropItem(item);
                toAdd.CachePath = _cache.GetCachePath(item);
                toAdd.ThumbnailPath = _cache.GetThumbnailPath(item);

                // Items with a blank or malformed Url, StandardUrl or StatsUrl are still returned.
                // The check only logs a BrariVoInvalidDataException whose Data carries the item's
                // fields, with "[null]" in place of empty values.
                if (!IsValidUrl(item.Url) || !IsValidUrl(item.StandardUrl) || !IsValidUrl(item.StatsUrl))
                {
                    BrariVoInvalidDataException invalidData = new BrariVoInvalidDataException("Incomplete data retrieved from server");
                    invalidData.Data.Add("item_id", item.Id);
                    invalidData.Data.Add("url", string.IsNullOrEmpty(item.Url) ? "[null]" : item.Url);
                    invalidData.Data.Add("standard_url", string.IsNullOrEmpty(item.StandardUrl) ? "[null]" : item.StandardUrl);
                    invalidData.Data.Add("stats_url", string.IsNullOrEmpty(item.StatsUrl) ? "[null]" : item.StatsUrl);
                    invalidData.Data.Add("file_name", string.IsNullOrEmpty(item.FileName) ? "[null]" : item.FileName);
                    invalidData.Data.Add("href", string.IsNullOrEmpty(item.Href) ? "[null]" : item.Href);
                    invalidData.Data.Add("source", string.IsNullOrEmpty(item.Source) ? "[null]" : item.Source);

                    _logger.Error(invalidData);
                }

                newList.Add(toAdd);
            }
            return newList;
        }

        /// <summary>
        /// Sets or removes mouse listener
        /// </summary>
        /// <param name="enable"></param>
        public void SwitchMouseEvents(bool enable)
        {
          
        }
        #endregion

        #region helpers 

        /// <summary>
        /// Builds the expiry label that timer_Tick assigns. An item with both a view limit and an
        /// expiry time reads "Custom". A time limit alone gives the largest whole unit left, a view
        /// limit alone gives the remaining views, and neither gives "Secure".
        /// </summary>
        private string ToReadableString(BrariVoItem item)
        {
            string removeToken = string.Empty;

            if (item.ExpiresAfterViews != null)
            {
                if (item.ExpiresAt != null)
                {
                    return "Custom";
                }
            }

            if (item.ExpiresAt != null)
            {
                var expires = (DateTime)item.ExpiresAt;
                TimeSpan expiresIn = expires.AddMinutes(1) - DateTime.Now;                               //Adding a minute to get a better looking string value
                // Example: expiring in 3 days 5 hours, expiresIn becomes 3 d 5 h 1 m; 3/30 and 3/7
                // are 0, so the label is "3d". 45 days give 45/30 = 1, "1mo"; 20 days give 20/7 =
                // 2, "2wk". Under 60 seconds after the added minute, including already past, gives
                // "< 1m".
                if (expiresIn.TotalSeconds < 60) removeToken = "< 1m";
                else
                    if (expiresIn.Duration().Days / 30 > 0) removeToken = string.Format("{0:0}mo", Math.Abs(expiresIn.Duration().Days / 30));
                else
                    if (expiresIn.Duration().Days / 7 > 0) removeToken = string.Format("{0:0}wk", Math.Abs(expiresIn.Duration().Days / 7));
                else
                    if (expiresIn.Duration().Days > 0) removeToken = string.Format("{0:0}d", expiresIn.Days, expiresIn.Days == 1 ? String.Empty : "s");
                else
                    if (expiresIn.Duration().Hours > 0) removeToken = string.Format("{0:0}h", expiresIn.Hours, expiresIn.Hours == 1 ? String.Empty : "s");
                else
                    if (expiresIn.Duration().Minutes > 0) removeToken = string.Format("{0:0}m", expiresIn.Minutes, expiresIn.Minutes == 1 ? String.Empty : "s");

                return removeToken;
            }

            if (item.ExpiresAfterViews != null)
            {
                // Remaining views are the limit minus ViewCounter; for example, a limit of 10 with
                // 3 views gives "7 views".
                var remainingViews = item.ExpiresAfterViews - item.ViewCounter;
                removeToken = string.Format("{0} views", remainingViews);
                return removeToken;
            }

            return "Secure";
        }

        /// <summary>
        /// Removes at most one listed item with this Href, the first match, so the caller can add a
        /// fresh copy without creating a duplicate.
        /// </summary>
        private bool EnsureDontExists(string dropHref)
        {
            DropItem itemAlreadyExists = Drops.FirstOrDefault(x => x.Data.Href == dropHref);

            if (itemAlreadyExists != null)
            {
                Drops.Remove(itemAlreadyExists);
            }

            return true;
        }

        /// <summary>
        /// Runs each second on the dispatcher. It flags items with under 15 minutes left for
        /// blinking, refreshes every item's label and removes items whose expiry has passed.
        /// Removals are collected first and applied after the loop, because changing _Drops while
        /// enumerating it throws.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            List<DropItem> dropsForDeletion = new List<DropItem>();
            foreach (DropItem item in _Drops)
            {
                if (item.Data.ExpiresAt != null)
                {
                    var timeLeft = item.Data.ExpiresAt.Value - DateTime.Now;
                    // Example: 10 minutes left sets the blink flag, 20 minutes clears it, and an
                    // already passed time is also under 15 minutes.
                    item.LeftToExpireBlink = timeLeft < TimeSpan.FromMinutes(15);

                    if (timeLeft <= TimeSpan.Zero) dropsForDeletion.Add(item);
                }
                item.LeftToExpire = ToReadableString(item.Data);
            }
            foreach (DropItem item in dropsForDeletion)
            {
                _Drops.Remove(item);
            }
        }

        /// <summary>
        /// Rejects null, empty or whitespace strings. Otherwise both the Uri constructor and
        /// IsWellFormedUriString must accept the string, and any exception from the constructor
        /// returns false.
        /// </summary>
        private bool IsValidUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return false;
            }

            try
            {
                Uri uriResult = new Uri(url);
                return Uri.IsWellFormedUriString(url, UriKind.RelativeOrAbsolute);
            }
            catch
            {
                return false;
            }
        }

        public void UpdateUpperBannerTooltip()
        {
            // Call again after the hotkey setting changes; the text is rebuilt from the current
            // UploadClipboardContentHotKey.
            UpperBannerTooltip = Captions.Tooltip_Flyout_UpperBanner1 + _settings.UploadClipboardContentHotKey.ToString() + Captions.Tooltip_Flyout_UpperBanner2;
        }
        #endregion 

        #region Dispose

        /// <summary>
        /// Only the disposing path releases anything. The timer stops first so no tick runs during
        /// teardown, then the data-source and cache handlers are detached, streaming stops, and the
        /// static SessionSwitch subscription is removed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeDropDestructionTimer();
                DetachHandlers(_dataSource);
                DetachHandlers(_cache);

                // Runs after the handlers are detached, so events raised while stopping reach no
                // handler in this class.
                _dataSource.StopStreaming();
                _dataSource = null;

                Microsoft.Win32.SystemEvents.SessionSwitch -= SystemEvents_SessionSwitch;
            }
        }


        private void DisposeDropDestructionTimer()
        {
            if (_destructionTimer != null)
            {
                // Removing with a new delegate works because delegates for the same method and
                // target compare equal.
                _destructionTimer.Tick -= new EventHandler(timer_Tick);
                _destructionTimer.Stop();
                _destructionTimer = null;
            }
        }

        ~DropListViewModel()
        {
            // Dispose(false) releases nothing, so cleanup depends on callers invoking Dispose.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // Disposal is complete, so the finalizer is skipped.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}

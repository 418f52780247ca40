/*
 * Receives push events and republishes them as drop, message and account events for the UI.
 * InitStreaming captures the caller's SynchronizationContext, resolves an IPusherWrapper by the
 * configured method, connects with retries and subscribes _pusher_EventReceived. That handler
 * filters event names, queues each event and posts the decoding to the captured context, so
 * subscribers run there. An added item also sets the drop link on the clipboard, notifies and
 * plays a sound. AddItem, UpdateItem and Remove raise the same events directly. StopStreaming
 * unhooks and disconnects, and one-shot timers raise delayed creation and update checks.
 */
using BrariVo.Common.Communication;
using BrariVo.Common.Configuration;
using BrariVo.Common.Data;
using BrariVo.Common.Environment;
using BrariVo.Common.Model;
using ZalbeVo;
using CommonServiceLocator;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Threading;

namespace BrariVo.UI.AppLogic
{
    public class DataSource : IDataSource
    {
        #region Events

        public event System.EventHandler<EventArgs<DropItem>> Added;

        public event System.EventHandler<EventArgs<DropItem>> Updated;

        public event System.EventHandler<EventArgs<DropItem>> FileChanged;

        public event System.EventHandler<EventArgs<DropItem>> Removed;

        public event System.EventHandler<EventArgs<ServerMessageItem>> ShowMessage;

        public event System.EventHandler<EventArgs<List<DropItemInProgress>>> UploadInProgressRequested;

        public event System.EventHandler<EventArgs<string>> AccountUpdated;

        #endregion
        /// <summary>
        /// Captured by InitStreaming before connecting, so pushed events are handed to the thread
        /// that started streaming; callers may also assign it.
        /// </summary>
        public SynchronizationContext SynchronizationContext { get; set; }

        #region Fields

        private IPusherWrapper _pusher;
        private IDropCacheStorageManager _cacheStorage;
        private INotificationService _notification;
        private IClipboard _clipboard;
        private ISoundService _soundService;
        private ILogger _logger;
        private ISettingsProvider _settings;

        /// <summary>
        /// Only these names pass the handler's filter; any other pushed event is dropped before it
        /// is queued.
        /// </summary>
        private static readonly string[] EVENT_NAMES = new string[]
        {
            "create",
            "update",
            "delete",
            "old-api-message",
            "account-update",
            "drop-file-update"
        };
        #endregion

        public DataSource(IDropCacheStorageManager cacheStorage, INotificationService notification, IClipboard clipboard, ISoundService soundService, ILogger logger, ISettingsProvider settings)
        {
            _cacheStorage = cacheStorage;
            _notification = notification;
            _clipboard = clipboard;
            _soundService = soundService;
            _logger = logger;
            _settings = settings;
        }

        public async Task InitStreaming()
        {
            // A negative PushNotificationMethod turns streaming off: no context is captured and no
            // pusher is resolved.
            if (_settings.PushNotificationMethod < 0)
                return;

            SynchronizationContext = SynchronizationContext.Current;

            try
            {
                bool success = false;
                int attemps = 0;

                do
                {
                    // Looks up the IPusherWrapper registered under the method number's text,
                    // resolving it again on every pass.
                    _pusher = ServiceLocator.Current.GetInstance<IPusherWrapper>(_settings.PushNotificationMethod.ToString());

                    // continue jumps straight to the while test without counting an attempt, so
                    // these 2 s waits are not limited by the 60-attempt cap.
                    if (_pusher == null)
                    {
                        await Task.Delay(2000);
                        continue;
                    }

                    success = await _pusher.Connect();

                    if (success)
                    {
                        // The handler is attached only after a successful connect; StopStreaming
                        // removes it from the same instance.
                        _pusher.EventReceived += _pusher_EventReceived;
                    }
                    else
                    {
                        // The wait grows linearly: the first failure (attempts 0) retries at once,
                        // the next after 1 s, then 2 s, up to 59 s, so 60 failures wait 1770 s in
                        // total.
                        await Task.Delay(1000 * attemps);
                    }

                    attemps++;
                }
                while (attemps < 60 && !success);
            }
            catch (Exception ex)
            {
                // An exception from resolution or connect ends the retries; it is logged, not
                // rethrown, so the returned task completes normally.
                _logger.Error("Error on Data Source Init Streaming", ex, false);
            }
        }

        private void _pusher_EventReceived(object sender, IIncomingEvent e)
        {
            #region Validation
            if (!EVENT_NAMES.Contains(e.EventName))
                return;
            #endregion

            // Each accepted event is enqueued on the raising thread before its decoding is posted.
            PusherEventQueue.Enqueue(e);

            // Decoding and every raised event run inside this posted callback, so subscribers see
            // them on the captured context, and a JSON error surfaces there rather than in this
            // handler.
            SynchronizationContext.Post((sp) =>
            {
                if (new[] { "create", "update", "delete" }.Contains(e.EventName))
                {
                    BrariVoItem item = JsonConvert.DeserializeObject<BrariVoItem>(e.Data);

                    switch (e.EventName)
                    {
                        case "create":
                            OnAdded(item);
                            _logger.Info("[CREATE] " + e.Data);
                            break;
                        case "update":
                            // An update that carries DeletedAt raises no event and is only logged.
                            if (item.DeletedAt == null)
                            {
                                OnUpdated(item);
                            }
                            _logger.Info("[UPDATE] " + e.Data);
                            break;
                        // A drop deleted elsewhere leaves the list; the list finds it by Href.
                        case "delete":
                            OnRemoved(item);
                            break;
                    }
                }
                else if (e.EventName.Equals("drop-file-update"))
                {
                    // File updates arrive as a collection; only its first item is raised, and a
                    // null or empty list raises nothing.
                    var wrapper = JsonConvert.DeserializeObject<BrariVoItemApiV3Collection>(e.Data);
                    var item = wrapper.GetItems();

                    if (item != null && item.Count > 0)
                        OnFileUpdated(item.First());
                }
                else if (e.EventName.Equals("old-api-message"))
                {
                    var message = JsonConvert.DeserializeObject<BrariVoMessage>(e.Data);
                    OnShowMessage(new ServerMessageItem(message));
                }
                else if (e.EventName.Equals("account-update"))
                {
                    OnAccountUpdated(e.Data);
                }

            }, null);
        }

        private void OnAdded(BrariVoItem item)
        {
            var dropItem = new DropItem(item);
            // Cache and thumbnail paths are derived before subscribers see the item; OnUpdated and
            // OnFileUpdated repeat this, while OnRemoved skips it.
            dropItem.CachePath = _cacheStorage.CreateDropCachePath(item);
            dropItem.ThumbnailPath = _cacheStorage.CreateThumbnailCachePath(item);

            OnAdded(dropItem);
        }

        /// <summary>
        /// async void: Added subscribers run synchronously first, then the clipboard await yields.
        /// The notification and sound follow later, and an exception after the await does not reach
        /// the caller.
        /// </summary>
        private async void OnAdded(DropItem item)
        {
            this.Added?.Invoke(this, new EventArgs<DropItem>(item));

            // In-progress placeholders appear in the list but get no clipboard link, notification
            // or sound.
            if (item is DropItemInProgress)
                return;

            var hasLink = await _clipboard.SetDropLink(item);
            _notification.DropAdded(item.Data, hasLink);
            _soundService.DropUploaded();
        }

        private void OnUpdated(BrariVoItem item)
        {
            var dropItem = new DropItem(item);
            dropItem.CachePath = _cacheStorage.CreateDropCachePath(item);
            dropItem.ThumbnailPath = _cacheStorage.CreateThumbnailCachePath(item);

            OnUpdated(dropItem);
        }

        private void OnUpdated(DropItem item)
        {
            // Each update calls the notification service's NothingToDo before raising Updated.
            _notification.NothingToDo();
            this.Updated?.Invoke(this, new EventArgs<DropItem>(item));
        }

        private void OnFileUpdated(BrariVoItem item)
        {
            var dropItem = new DropItem(item);
            dropItem.CachePath = _cacheStorage.CreateDropCachePath(item);
            dropItem.ThumbnailPath = _cacheStorage.CreateThumbnailCachePath(item);
            this.FileChanged?.Invoke(this, new EventArgs<DropItem>(dropItem));
        }

        private void OnRemoved(BrariVoItem item)
        {
            OnRemoved(new DropItem(item));
        }

        private void OnRemoved(DropItem item)
        {
            this.Removed?.Invoke(this, new EventArgs<DropItem>(item));
        }

        public void OnShowMessage(ServerMessageItem message)
        {
            ShowMessage?.Invoke(this, new EventArgs<ServerMessageItem>(message));
        }

        public void OnAccountUpdated(string data)
        {
            AccountUpdated?.Invoke(this, new EventArgs<string>(data));
        }

        public List<DropItemInProgress> GetItemsInProgress()
        {
            // A subscriber is expected to fill eventArgs.Data. If subscribers exist but none fills
            // it, the result is null; with no subscribers the result is an empty list.
            var eventArgs = new EventArgs<List<DropItemInProgress>>(null);

            if (UploadInProgressRequested != null)
            {
                UploadInProgressRequested(this, eventArgs);
                return eventArgs.Data;
            }
            else
                return new List<DropItemInProgress>();
        }

        /// <summary>
        /// async void, so the caller cannot await the disconnect. The handler is unhooked first so
        /// no event arrives during it, and _pusher is cleared only if Disconnect completes without
        /// throwing.
        /// </summary>
        public async void StopStreaming()
        {
            try
            {
                if (_pusher != null)
                {
                    _pusher.EventReceived -= _pusher_EventReceived;
                    await _pusher.Disconnect();
                    _pusher = null;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, false);
            }
        }

        #region Drop Creation Check
        public event System.EventHandler<EventArgs<BrariVoItem>> CreationCheck;
        public event System.EventHandler<EventArgs<BrariVoItem>> UpdateCheck;

        public void StartDropCreationCheck(BrariVoItem item)
        {
            // Each call makes its own timer; with AutoReset false, Elapsed fires once after 3 s on
            // a thread-pool thread, not on the captured context.
            var timer = new System.Timers.Timer(3000);
            timer.Elapsed += (s, e) =>
            {
                CreationCheck?.Invoke(this, new EventArgs<BrariVoItem>(item));
            };
            timer.AutoReset = false;
            timer.Start();
        }

        public void StartDropUpdateCheck(BrariVoItem item)
        {
            //We wait 10 seconds because it takes time to process and create the drop
            var timer = new System.Timers.Timer(10000);
            timer.Elapsed += (s, e) =>
            {
                UpdateCheck?.Invoke(this, new EventArgs<BrariVoItem>(item));
            };
            // Same one-shot pattern, so UpdateCheck subscribers, like CreationCheck ones, run off
            // the UI thread.
            timer.AutoReset = false;
            timer.Start();
        }
        #endregion

        /// <summary>
        /// Raises the same events as pushed items, including clipboard, notification and sound for
        /// an add that is not in progress, but on the caller's thread.
        /// </summary>
        public void AddItem(DropItem item)
        {
            OnAdded(item);
        }
        public void Remove(DropItem item)
        {
            OnRemoved(item);
        }

        public void UpdateItem(DropItem item)
        {
            OnUpdated(item);
        }

        /// <summary>
        /// Dispatcher.CurrentDispatcher belongs to the calling thread, so these run the action on
        /// whichever thread calls them; the generic form blocks until the action returns.
        /// </summary>
        private void RunOnUIThread(Action action)
        {
            var dispatcher = Dispatcher.CurrentDispatcher;
            dispatcher.BeginInvoke(action);
        }

        private TResult RunOnUIThread<TResult>(Func<TResult> action)
        {
            var dispatcher = Dispatcher.CurrentDispatcher;
            return dispatcher.Invoke(action);
        }
    }
}

/*
 * Drives a history list of uploaded items for a signed-in account. It loads items in pages of
 * five, keeps the list current from a Pusher channel stream, and exposes commands for capturing,
 * copying links, changing privacy, renaming, opening and trashing the selected item. The
 * constructor ties each command's availability to IsRefreshing, the adder's busy flag or the
 * selected item, starts streaming, then loads the first page. Server calls run on worker tasks,
 * while stream events are moved to the main-thread scheduler before they touch the shared list.
 * Streaming is torn down on suspend and rebuilt on resume.
 */
using System;
using Uploadinator.Cloud;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using ZalbeVo;
using Microsoft.Win32;
using Newtonsoft.Json;
using ReactiveUI;
using Uploadinator.Properties;
using Pusher;

namespace Uploadinator.ViewModels
{
    public class HistoryViewModel : ReactiveObject, IDisposable
    {
        /// <summary>
        /// Guards RefreshItems and GetMoreItems against overlapping loads and, through
        /// IsRefreshing, disables the refresh command while set.
        /// </summary>
        bool _isRefreshing;
        ReactiveList<BrariVoItem> _items;
        BrariVoItem _selectedItem;
        BrariVoWrapper _brariVoWrapper;
        DropAdder _itemAdder;
        /// <summary>
        /// Current stream connection; replaced by InitStreaming and InitializePusherWrapper, and
        /// set to null by StopStreaming.
        /// </summary>
        PusherWrapper _pusher;

        public HistoryViewModel(BrariVoWrapper brariVoWrapper, DropAdder itemAdder)
        {
            _items = new ReactiveList<BrariVoItem>();
            _brariVoWrapper = brariVoWrapper;
            _itemAdder = itemAdder;

            // Lets the socket be dropped on suspend and rebuilt on resume; see
            // SystemEvents_PowerModeChanged.
            SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;

            // Not awaited: connecting continues in the background while the commands below are
            // created.
            InitStreaming();

            OpenMyBrariVoCommand = ReactiveCommand.Create();
            OpenMyBrariVoCommand.Subscribe(_ => OpenWebsite.MyBrariVo());

            // Capture commands are enabled only while the adder reports it is not busy, so a
            // second capture cannot start during an upload.
            var canAddDrop = this.WhenAny(x => x._itemAdder.IsBusy, x => !x.Value);

            ScreenCaptureCommand = ReactiveCommand.Create(canAddDrop);
            ScreenCaptureCommand.Subscribe(_ => _itemAdder.UploadRegion(null));

            ScreenRecordingCommand = ReactiveCommand.Create(canAddDrop);
            ScreenRecordingCommand.Subscribe(_ => _itemAdder.UploadScreenRecording());

            // Refresh is disabled while a load runs; RefreshItems also checks the flag itself
            // because it is called directly as well.
            var refreshCanExecute = this.WhenAny(x => x.IsRefreshing, x => !x.GetValue());
            RefreshItemsCommand = ReactiveCommand.Create(refreshCanExecute);
            RefreshItemsCommand.Subscribe(_ => RefreshItems());

            // Availability rules: any selection enables primary link, rename, view and trash;
            // bookmarks get no direct or download link; annotations need an image.
            var selectedItemIsDrop = this.WhenAny(x => x.SelectedItem, x => x.GetValue() != null);
            var selectedItemIsNotBookmark =
                this.WhenAny(x => x.SelectedItem, x => x.GetValue() != null && x.GetValue().ItemType != BrariVoItemType.Bookmark);
            var selectedItemIsImage =
                this.WhenAny(x => x.SelectedItem, x => x.GetValue() != null && x.GetValue().ItemType == BrariVoItemType.Image);

            CopySelectedPrimaryLinkCommand = ReactiveCommand.Create(selectedItemIsDrop);
            CopySelectedPrimaryLinkCommand.Subscribe(_ => Helpers.SetClipboard(SelectedItem.Url, true));

            CopySelectedDirectLinkCommand = ReactiveCommand.Create(selectedItemIsNotBookmark);
            CopySelectedDirectLinkCommand.Subscribe(_ => Helpers.SetClipboard(SelectedItem.ContentUrl, true));

            CopySelectedDownloadLinkCommand = ReactiveCommand.Create(selectedItemIsNotBookmark);
            CopySelectedDownloadLinkCommand.Subscribe(_ => Helpers.SetClipboard(SelectedItem.DownloadUrl, true));

            // Only the privacy command that would change the current state is enabled, so the two
            // are never enabled together.
            var selectedItemIsPrivate = this.WhenAny(x => x.SelectedItem, x => x.GetValue() != null && x.GetValue().Private);
            var selectedItemIsPublic = this.WhenAny(x => x.SelectedItem, x => x.GetValue() != null && !x.GetValue().Private);

            MakeSelectedPublicCommand = ReactiveCommand.Create(selectedItemIsPrivate);
            MakeSelectedPublicCommand.Subscribe(_ => SetSelectedItemPrivacy(false));

            MakeSelectedPrivateCommand = ReactiveCommand.Create(selectedItemIsPublic);
            MakeSelectedPrivateCommand.Subscribe(_ => SetSelectedItemPrivacy(true));

            RenameSelectedCommand = ReactiveCommand.Create(selectedItemIsDrop);
            // The command parameter carries the new name and is cast to string.
            RenameSelectedCommand.Subscribe(newName => RenameSelectedItem((string)newName));

            ViewSelectedInBrowserCommand = ReactiveCommand.Create(selectedItemIsDrop);
            ViewSelectedInBrowserCommand.Subscribe(_ => OpenWebsite.Url(SelectedItem.Url));

            AnnotationsCommand = ReactiveCommand.Create(selectedItemIsImage);
            AnnotationsCommand.Subscribe(_ => OpenAnnotations());

            TrashSelectedCommand = ReactiveCommand.Create(selectedItemIsDrop);
            TrashSelectedCommand.Subscribe(_ => TrashSelectedItem());

            // Loads the first page only after every command has been created.
            RefreshItems();
        }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { this.RaiseAndSetIfChanged(ref _isRefreshing, value); }
        }

        public ReactiveList<BrariVoItem> Items
        {
            get { return _items; }
            private set { this.RaiseAndSetIfChanged(ref _items, value); }
        }

        public BrariVoItem SelectedItem
        {
            get { return _selectedItem; }
            set { this.RaiseAndSetIfChanged(ref _selectedItem, value); }
        }

        public ReactiveCommand<object> OpenMyBrariVoCommand { get; private set; }
        public ReactiveCommand<object> ScreenCaptureCommand { get; private set; }
        public ReactiveCommand<object> ScreenRecordingCommand { get; private set; }
        public ReactiveCommand<object> RefreshItemsCommand { get; private set; }
        public ReactiveCommand<object> UploadFileCommand { get; private set; }
        public ReactiveCommand<object> CopySelectedPrimaryLinkCommand { get; private set; }
        public ReactiveCommand<object> CopySelectedDirectLinkCommand { get; private set; }
        public ReactiveCommand<object> CopySelectedDownloadLinkCommand { get; private set; }
        public ReactiveCommand<object> MakeSelectedPublicCommand { get; private set; }
        public ReactiveCommand<object> MakeSelectedPrivateCommand { get; private set; }
        public ReactiveCommand<object> RenameSelectedCommand { get; private set; }
        public ReactiveCommand<object> ViewSelectedInBrowserCommand { get; private set; }
        public ReactiveCommand<object> AnnotationsCommand { get; private set; }
        public ReactiveCommand<object> TrashSelectedCommand { get; private set; }

        /// <summary>
        /// Replaces the list with the first page of five when signed in and idle. The fetch runs on
        /// a worker task; on any exception items becomes null, so the list keeps its old contents
        /// instead of being cleared.
        /// </summary>
        public async void RefreshItems()
        {
            if (_brariVoWrapper.IsSignedIn && !_isRefreshing)
            {
                IsRefreshing = true;

                List<BrariVoItem> items = null;
                try
                {
                    items = new List<BrariVoItem>();
                    items.AddRange(await Task.Factory.StartNew(() => _brariVoWrapper.GetBrariVo().GetItems(5)));
                }
                catch
                {
                    items = null;
                }
               
                if (items != null)
                {
                    // Clearing waits until the fetch has succeeded, so the list is not left empty
                    // while the request is pending.
                    _items.Clear();
                    _items.AddRange(items);
                }

                IsRefreshing = false;
            }
        }

        /// <summary>
        /// Appends the next five items after those already loaded, choosing the server page from
        /// the current count. Exceptions are swallowed and the list keeps whatever it already held.
        /// </summary>
        public async void GetMoreItems()
        {
            if (_brariVoWrapper.IsSignedIn && !_isRefreshing)
            {
                IsRefreshing = true;

                // Example: 10 items gives currentPage 2 and the divisible branch fetches page 3; 7
                // items gives ceil(1.4) = 2 and takes the other branch.
                var currentPage = (int) Math.Ceiling(_items.Count/(double) 5);
                // An empty list counts as divisible (0 / 5 = 0), so the else branch always has a
                // last item to look up.
                if (_items.Count / (double)5 % 1 == 0) // if total items is divisible by page size, we are on the next page
                {
                    try
                    {
                        _items.AddRange(await Task.Factory.StartNew(() => _brariVoWrapper.GetBrariVo().GetItems(5, currentPage + 1)));
                    }
                    catch
                    {
                    }
                }
                else
                {
                    try
                    {
                        // With the last page only partly loaded, pages currentPage and currentPage
                        // + 1 are merged so the items after the last loaded one can be found
                        // wherever they fall across the two.
                        var moreItems = new List<BrariVoItem>();
                        moreItems.AddRange(await Task.Factory.StartNew(() => _brariVoWrapper.GetBrariVo().GetItems(5, currentPage)));
                        moreItems.AddRange(await Task.Factory.StartNew(() => _brariVoWrapper.GetBrariVo().GetItems(5, currentPage + 1)));

                        // Matching is by Href. Example: with 7 loaded and the last at index 1 of
                        // 10 merged items, numNewItems is 8 and GetRange(2, 5) appends five. With
                        // no match, FindIndex gives -1 and the range starts at index 0.
                        var lastIndex = moreItems.FindIndex(x => x.Href == _items.Last().Href);
                        var numNewItems = moreItems.Count - lastIndex - 1;
                        if (numNewItems > 0)
                        {
                            _items.AddRange(
                                moreItems.GetRange(lastIndex + 1, Math.Min(5, moreItems.Count - lastIndex - 1)));
                        }
                    }
                    catch
                    {
                    }
                }
                
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// Disposing and nulling makes repeated calls harmless and lets InitStreaming build a fresh
        /// connection later.
        /// </summary>
        public void StopStreaming()
        {
            // force disconnect from pusher websocket
            if (_pusher != null)
            {
                _pusher.Dispose();
                _pusher = null;
            }
        }

        /// <summary>
        /// Builds a connection for the account's items channel, authenticated with the socket
        /// details and the session's cookie container, then subscribes once the connect attempt
        /// finishes.
        /// </summary>
        public async void InitStreaming()
        {
            var brariVoSocket = _brariVoWrapper.AccountDetails.Socket;
            var authenticator = new PusherAuthenticator(brariVoSocket, _brariVoWrapper.GetBrariVo().CookieContainer);
            _pusher = new PusherWrapper(authenticator, brariVoSocket.ApiKey, brariVoSocket.Channels.items);
            var connected = await _pusher.Connect();
            await SubscribeToPusherEvents(connected);
        }

        /// <summary>
        /// On success, forwards item events to the list; on failure, builds a new wrapper and calls
        /// itself again, repeating until Connect returns true.
        /// </summary>
        private async Task SubscribeToPusherEvents(bool connected)
        {
            if (connected)
            {
                _pusher.Events.Subscribe(e =>
                {
                    // Each event is handled on the main-thread scheduler so the shared list is
                    // changed only there.
                    RxApp.MainThreadScheduler.Schedule(() =>
                    {
                        D.Write("Received event {0} with data {1}", e.EventName, e.Data);
                        // Other event names are ignored before any JSON is parsed.
                        if (new[] {"create", "update", "delete"}.Contains(e.EventName))
                        {
                            var item = JsonConvert.DeserializeObject<BrariVoItem>(e.Data);
                            // existing is null when an item with that Href is not in the loaded
                            // list.
                            var existing = _items.Where(x => x.Href == item.Href).FirstOrDefault();
                            switch (e.EventName)
                            {
                                case "create":
                                    _items.Insert(0, item);
                                    break;
                                case "update":
                                    if (existing != null)
                                    {
                                        // An update with DeletedAt set counts as a removal;
                                        // otherwise the item is replaced in place and keeps its
                                        // position.
                                        if (item.DeletedAt == null)
                                            _items[_items.IndexOf(existing)] = item;
                                        else
                                        {
                                            _items.Remove(existing);
                                        }
                                    }
                                    break;
                                case "delete":
                                    if (existing != null)
                                    {
                                        _items.Remove(existing);
                                        // Falling below one page of five triggers a refresh;
                                        // RefreshItems does nothing if a load is already running.
                                        if (_items.Count < 5)
                                            RefreshItems();
                                    }
                                    break;
                            }
                        }
                    });
                    
                });
            }
            else
            {
                InitializePusherWrapper();
                connected = await _pusher.Connect();
                await SubscribeToPusherEvents(connected);
            }
        }

        /// <summary>
        /// Builds the same connection as InitStreaming but does not connect; used before each
        /// retry.
        /// </summary>
        private void InitializePusherWrapper()
        {
            var brariVoSocket = _brariVoWrapper.AccountDetails.Socket;
            var authenticator = new PusherAuthenticator(brariVoSocket, _brariVoWrapper.GetBrariVo().CookieContainer);
            _pusher = new PusherWrapper(authenticator, brariVoSocket.ApiKey, brariVoSocket.Channels.items);
        }

        private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            switch (e.Mode)
            {
                // Status changes are ignored; only suspend and resume touch the stream.
                case PowerModes.StatusChange:
                    break;
                case PowerModes.Suspend:
                    // force disconnect from pusher websocket
                    StopStreaming();
                    break;
                case PowerModes.Resume:
                    // force reconnect to pusher websocket
                    InitStreaming();
                    break;
            }
        }

        /// <summary>
        /// Sends the privacy change on a worker task; a returned item replaces the old one at the
        /// same index and becomes the selection. The clipboard copy and notification then follow
        /// the AutoClipboard and Notifications settings, with the message chosen by the selection's
        /// Private flag.
        /// </summary>
        async void SetSelectedItemPrivacy(bool setPrivate)
        {
            BrariVoItem item =
                await RunAsyncItemAction(() => _brariVoWrapper.GetBrariVo().SetPrivacy(SelectedItem, setPrivate));
            if (item != null)
            {
                Items[Items.IndexOf(SelectedItem)] = item;
                SelectedItem = item;
            }
            if (Settings.Default.AutoClipboard)
            {
                Helpers.SetClipboard(SelectedItem.Url, true);
            }
            if (Settings.Default.Notifications)
            {
                UserMessage.Send(Strings.NotificationTitleDropPrivacyUpdated, string.Format(
                        SelectedItem.Private ? Strings.NotificationItemMadePrivate : Strings.NotificationItemMadePublic, 
                        SelectedItem.Name), System.Windows.Forms.ToolTipIcon.Info);
            }
        }

        /// <summary>
        /// The item leaves the list before the server call, so the view updates at once; a later
        /// "delete" event for it finds no match and is ignored.
        /// </summary>
        async void TrashSelectedItem()
        {
            var selectedItem = SelectedItem;
            Items.Remove(selectedItem);
            // The lambda uses the item captured before the removal above.
            await RunAsyncItemAction(() => _brariVoWrapper.GetBrariVo().DeleteItem(selectedItem));
        }

        /// <summary>
        /// The result is not applied to the list here; an "update" event for the item, if one
        /// arrives, replaces it.
        /// </summary>
        async void RenameSelectedItem(string newName)
        {
            await RunAsyncItemAction(() => _brariVoWrapper.GetBrariVo().RenameItem(SelectedItem, newName));
        }

        /// <summary>
        /// Adapts a void action to the generic overload by returning Unit.Default, so both share
        /// the same error handling.
        /// </summary>
        static async Task RunAsyncItemAction(Action action)
        {
            await RunAsyncItemAction(() =>
            {
                action();
                return Unit.Default;
            });
        }

        /// <summary>
        /// Runs action on a worker task and returns its result. If ErrorHandling.TryHandleException
        /// accepts the failure, or it is a WebException with a 404 response, default(T) is
        /// returned, after a warning for the 404; any other exception is rethrown.
        /// </summary>
        static async Task<T> RunAsyncItemAction<T>(Func<T> action)
        {
            ExceptionDispatchInfo capturedException = null;
            try
            {
                return await Task.Factory.StartNew(action);
            }
            catch (Exception ex)
            {
                // Capturing keeps the exception for the checks below and preserves its original
                // stack trace for the rethrow.
                capturedException = ExceptionDispatchInfo.Capture(ex);
            }

            if (ErrorHandling.TryHandleException(capturedException.SourceException, false))
            {
                return default(T);
            }

            // handle 404 error
            var webException = capturedException.SourceException as WebException;
            if (webException != null)
            {
                // Response can be null, for example when no connection was made, hence the check
                // before reading StatusCode.
                var webResponse = (HttpWebResponse) webException.Response;
                if (webResponse != null && webResponse.StatusCode == HttpStatusCode.NotFound)
                {
                    await UserError.Throw(new UserError(Strings.NotificationTitleWarning,
                        Strings.ErrorItemDeleted, null, null, webException));
                    return default(T);
                }
            }

            // re-throw captured exception if it wasnt successfully handled
            capturedException.Throw();
            // Not reached, because Throw always throws; the method still needs a return on this
            // path.
            return default(T);
        }

        private void OpenAnnotations()
        {
            // Opens a browser page built from the stored auth token, with the selected item's URL
            // passed as the redirect target.
            string token = Settings.Default.AuthToken;
            string source = SelectedItem.Url;
            string url = string.Format(
                "https://my.cl.ly/mac?token={0}&redirect_to={1}?mode=annotations", token, source);
            OpenWebsite.Url(url);
        }

        public void Dispose()
        {
        }
    }
}

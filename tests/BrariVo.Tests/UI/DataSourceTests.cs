using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using BrariVo.Common.Communication;
using BrariVo.Common.Configuration;
using BrariVo.Common.Data;
using BrariVo.Common.Environment;
using BrariVo.Common.Model;
using BrariVo.Common.UserInterface;
using BrariVo.Data.Uploading;
using BrariVo.Tests.Common;
using BrariVo.Tests.Stubs;
using BrariVo.UI.AppLogic;
using ZalbeVo;
using Xunit;

namespace BrariVo.Tests.UI
{
    /// <summary>
    /// DataSource, the drop list's source of added, updated and removed drops, as IoC joins it:
    /// DropCacheStorageManager for the cache paths, the settings' push method, and the push wrapper
    /// that the service locator gives for it.
    /// </summary>
    [Collection("ServiceLocator")]
    public class DataSourceTests
    {
        readonly Notifications _notifications = new Notifications();
        readonly Pusher _pusher = new Pusher();
        readonly DataSource _source;
        readonly JSONSettingsProvider _settings = new JSONSettingsProvider(new MemoryStorage(), TestApp.Version);

        public DataSourceTests()
        {
            Locator.Use(_settings, TestApp.Version, _pusher);
            _settings.ReloadAsync().Wait();
            // Clipboard and sound are left out: only drops still uploading may reach them here.
            _source = new DataSource(new DropCacheStorageManager(), _notifications, null, null, new VSLogger(), _settings);
        }

        async Task Stream()
        {
            await _source.InitStreaming();
            // Pushed events are posted to this context; here they run at once.
            _source.SynchronizationContext = new Inline();
        }

        [Fact]
        public async Task PushedUpdate_GivesTheDropWithItsCachePaths_AndDeletedDropsAreRemoved()
        {
            var updated = new List<DropItem>();
            var removed = new List<DropItem>();
            _source.Updated += (s, e) => updated.Add(e.Data);
            _source.Removed += (s, e) => removed.Add(e.Data);
            await Stream();

            _pusher.Raise("update", "{\"id\":7,\"name\":\"Notes.txt\"}");
            _pusher.Raise("update", "{\"id\":8,\"name\":\"Old.txt\",\"deleted_at\":\"2020-01-02T00:00:00Z\"}");
            _pusher.Raise("delete", "{\"id\":9,\"href\":\"http://127.0.0.1/drops/9\"}");

            var drop = Assert.Single(updated);
            Assert.Equal(7, drop.Data.Id);
            Assert.Equal(new DropCacheStorageManager().CreateDropCachePath(drop.Data), drop.CachePath);
            Assert.EndsWith("7.png", drop.ThumbnailPath);
            Assert.Equal(1, _notifications.NothingToDo);
            Assert.Equal("http://127.0.0.1/drops/9", Assert.Single(removed).Data.Href);
        }

        [Fact]
        public async Task PushedAccountUpdateAndMessage_AreHandedOn_AndUnknownEventsDropped()
        {
            string account = null;
            ServerMessageItem message = null;
            _source.AccountUpdated += (s, e) => account = e.Data;
            _source.ShowMessage += (s, e) => message = e.Data;
            _source.Updated += (s, e) => throw new InvalidOperationException("not an update");
            await Stream();

            _pusher.Raise("account-update", "{\"plan\":\"pro\"}");
            _pusher.Raise("old-api-message", "{\"id\":3,\"body\":\"Hello\"}");
            _pusher.Raise("something-else", "{}");

            Assert.Equal("{\"plan\":\"pro\"}", account);
            Assert.Equal("Hello", message.Data.Body);
            Assert.True(message.IsVisible);
        }

        [Fact]
        public void AddedUploadInProgress_IsListedWithoutLinkOrNotice_AndRemovedAgain()
        {
            var events = new List<string>();
            _source.Added += (s, e) => events.Add("added");
            _source.Removed += (s, e) => events.Add("removed");
            var item = new DropItemInProgress();

            _source.AddItem(item);
            _source.Remove(item);

            Assert.Equal(new[] { "added", "removed" }, events);
            Assert.Equal(0, _notifications.NothingToDo);
        }

        [Fact]
        public void ItemsInProgress_ComeFromTheListener_OrAreEmpty()
        {
            Assert.Empty(_source.GetItemsInProgress());

            var uploading = new List<DropItemInProgress> { new DropItemInProgress() };
            _source.UploadInProgressRequested += (s, e) => e.Data = uploading;
            Assert.Same(uploading, _source.GetItemsInProgress());
        }

        class Inline : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => d(state);
        }

        class Pusher : IPusherWrapper
        {
            public event EventHandler<IIncomingEvent> EventReceived;
            public bool IsConnected => true;
            public Task<bool> Connect() => Task.FromResult(true);
            public Task Disconnect() => Task.CompletedTask;
            public void Dispose() { }
            public void Raise(string name, string data) =>
                EventReceived?.Invoke(this, new IncomingEvent { EventName = name, Data = data });
        }

        class MemoryStorage : ISettingsStorage
        {
            public Task<ISettingsBucket> GetSettings() => Task.FromResult<ISettingsBucket>(new SettingsBucket());
            public Task StoreSettings(ISettingsBucket bucket) => Task.CompletedTask;
        }

        class Notifications : INotificationService
        {
            public int NothingToDo;
            public void DropPrivacyChanged(BrariVoItem item) { }
            public void ShowMessage(string header, string message, object data = null, bool overrideShowSetting = false) { }
            public void ShowError(string header, string message) { }
            public void ShowError(Exception ex) { }
            public void ShowError(WebException ex) { }
            public void ShowError(SocketException ex) { }
            public void ShowError(BrariVoInvalidCredentialsException ex) { }
            public void ShowError(BrariVoForbiddenException ex) { }
            public void ShowError(UploadLimitException ex) { }
            public void DropAdded(BrariVoItem item, bool linkReady) { }
            public void LinkCopied(BrariVoItem item, bool linkReady) { }
            public void Uploading() { }
            void INotificationService.NothingToDo() => NothingToDo++;
            public void Error() { }
            public void UpdateAvailable() { }
            public void ShowConnectionError() { }
        }
    }
}

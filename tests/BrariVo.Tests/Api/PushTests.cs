using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using BrariVo.Common.Communication;
using BrariVo.Common.Configuration;
using BrariVo.Common.Data;
using BrariVo.Common.Model;
using BrariVo.Data.Model;
using BrariVo.Data.Services;
using BrariVo.UI.AppLogic;
using Xunit;

namespace BrariVo.Tests.Api
{
    /// <summary>
    /// Live updates after sign-in, reached through settings only (BrariVoHost, BrariVoPushHost/Key, with UseBrarivoPusher
    /// left off, PushNotificationMethod "0"): DataSource.InitStreaming connects the PusherWrapper the locator gives over the
    /// Pusher client stand-in, and drops made and deleted through the API arrive as added and removed drops.
    /// </summary>
    [Collection("ServiceLocator")]
    public class PushTests : IDisposable
    {
        readonly ApiApp _app = new ApiApp();

        public void Dispose() => _app.Dispose();

        [Fact]
        public async Task UploadedDropIsAdded_AndDeletedOneRemoved()
        {
            await _app.SignIn();
            var settings = _app.Get<ISettingsProvider>();
            settings.PushNotificationMethod = 0;
            settings.IsPlaySoundsEnabled = false;
            var source = (DataSource)_app.Get<IDataSource>();
            await source.InitStreaming();
            // The UI dispatcher the events are posted to. After raising Added, DataSource copies the link
            // through IClipboard, which names WPF types Mono cannot load: here it is null and that failure
            // stays in this context.
            source.SynchronizationContext = new Dispatcher();
            var added = Next(h => source.Added += h);
            var removed = Next(h => source.Removed += h);

            var path = Path.GetTempFileName();
            File.WriteAllText(path, "pushed");
            var drop = await _app.Get<IDropCreator>().UploadFile(path, "pushed.txt", UploadSource.DraggedFile);
            File.Delete(path);
            Assert.Equal(drop.Data.Href, (await added).Data.Href);

            await _app.Get<IItemService>().DeleteAsync(drop.Data);
            Assert.Equal(drop.Data.Href, (await removed).Data.Href);
            source.StopStreaming();
        }

        /// <summary>The first drop raised that is no upload in progress.</summary>
        static async Task<DropItem> Next(Action<EventHandler<EventArgs<DropItem>>> subscribe)
        {
            var received = new TaskCompletionSource<DropItem>();
            subscribe((s, e) => { if (!(e.Data is DropItemInProgress)) received.TrySetResult(e.Data); });
            var done = await Task.WhenAny(received.Task, Task.Delay(15000));
            Assert.Same(received.Task, done);
            return received.Task.Result;
        }

        class Dispatcher : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                var previous = Current;
                SetSynchronizationContext(this);
                try { d(state); }
                catch (Exception) { }
                finally { SetSynchronizationContext(previous); }
            }
        }
    }
}

using System;
using System.IO;
using System.Threading.Tasks;
using ApiServer;
using BrariVo.Common;
using BrariVo.Common.Communication;
using BrariVo.Common.Configuration;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using BrariVo.Data.Core;
using BrariVo.Data.Model;
using BrariVo.Data.Services;
using BrariVo.UI.Pusher;
using Newtonsoft.Json;
using Xunit;
using ZalbeVo;

namespace BrariVo.Tests.Api
{
    /// <summary>
    /// Live updates after sign-in: drops made and deleted through the API reach the push wrapper (PusherWrapper
    /// over the Pusher client stand-in) as the events DataSource turns into added and removed drops.
    /// </summary>
    [Collection("ServiceLocator")]
    public class PushTests : IDisposable
    {
        readonly ApiApp _app = new ApiApp();

        public void Dispose() => _app.Dispose();

        [Fact]
        public async Task UploadedDropArrivesAsCreate_AndDeletedOneAsDelete()
        {
            var sessions = _app.Get<ISessionManager>();
            await _app.SignIn();
            var settings = _app.Get<ISettingsProvider>();
            settings.UseBrarivoPusher = true;
            var wrapper = new PusherWrapper(_app.Get<ILogger>(), sessions, new LocalPushConstants(_app.Server), settings,
                _app.Get<PushNotificationsInitService>());
            var connected = false;
            for (var attempt = 0; attempt < 3 && !connected; attempt++)
                connected = await wrapper.Connect();
            Assert.True(connected);
            try
            {
                var created = Next(wrapper, "create");
                var path = Path.GetTempFileName();
                File.WriteAllText(path, "pushed");
                var drop = await _app.Get<IDropCreator>().UploadFile(path, "pushed.txt", UploadSource.DraggedFile);
                File.Delete(path);
                Assert.Equal(drop.Data.Href, JsonConvert.DeserializeObject<BrariVoItem>(await created).Href);

                var deleted = Next(wrapper, "delete");
                await _app.Get<IItemService>().DeleteAsync(drop.Data);
                Assert.NotNull(JsonConvert.DeserializeObject<BrariVoItem>(await deleted).DeletedAt);
            }
            finally
            {
                await wrapper.Disconnect();
            }
        }

        static async Task<string> Next(IPusherWrapper wrapper, string eventName)
        {
            var received = new TaskCompletionSource<string>();
            wrapper.EventReceived += (s, e) => { if (e.EventName == eventName) received.TrySetResult(e.Data); };
            Assert.Same(received.Task, await Task.WhenAny(received.Task, Task.Delay(10000)));
            return received.Task.Result;
        }

        /// <summary>The push hosts and key are fixed constants with no setting: here they name the stand-in's.</summary>
        class LocalPushConstants : AppConstants, IConstants
        {
            readonly ApiServerHost _server;
            public LocalPushConstants(ApiServerHost server) { _server = server; }
            public new string BrariVoApiProductionHost => new Uri(_server.TlsBaseUrl).Authority;
            public new string BrariVoProductionPusherHost => _server.PushHost;
            public new string BrariVoProductionPusherKey => ApiServerHost.PushKey;
        }
    }
}

using System;
using System.Threading.Tasks;
using BrariVo.Common.Configuration;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using BrariVo.Data.Services;
using BrariVo.Tests.Api;
using BrariVo.UI.Pusher;
using Xunit;

namespace BrariVo.Tests.Stubs
{
    /// <summary>
    /// Private-channel auth through PusherWrapper and the `Pusher` client stand-in, after a sign-in,
    /// against the API stand-in's auth endpoint and push host on 127.0.0.1, reached through settings only.
    /// </summary>
    [Collection("ServiceLocator")]
    public class PushClientTests : IDisposable
    {
        readonly ApiApp _app = new ApiApp();

        public void Dispose() => _app.Dispose();

        [Fact]
        public async Task OnlyTheSignedInUsersOwnChannelsAreAuthorized()
        {
            await _app.SignIn();
            _app.Get<ISettingsProvider>().UseBrarivoPusher = true;

            var own = await Connect(attempts: 3);
            _app.Get<ISessionManager>().Session.Account.Socket.Channels.items = "private-items_999999";
            // Two tries: the wrapper's first Connect may come before its own set-up has finished.
            var foreign = await Connect(attempts: 2);

            Assert.True(own);
            Assert.False(foreign);
        }

        async Task<bool> Connect(int attempts)
        {
            var wrapper = new PusherWrapper(_app.Get<ILogger>(), _app.Get<ISessionManager>(), _app.Get<IConstants>(),
                _app.Get<ISettingsProvider>(), _app.Get<PushNotificationsInitService>());
            var connected = false;
            for (var attempt = 0; attempt < attempts && !connected; attempt++)
                connected = await wrapper.Connect();
            await wrapper.Disconnect();
            return connected;
        }
    }
}

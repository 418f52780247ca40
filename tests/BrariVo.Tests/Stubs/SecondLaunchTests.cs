using System;
using System.Threading.Tasks;
using BrariVo.Common.App;
using NamedPipeWrapper;
using Xunit;

namespace BrariVo.Tests.Stubs
{
    /// <summary>A second launch reaches the running copy through AppStarter.OpenFlyout and the named pipe.</summary>
    public class SecondLaunchTests
    {
        [Fact]
        public async Task SecondLaunchSendsShowFlyoutToTheRunningCopy()
        {
            // The running copy's side: the server AppStarter opens on its pipe name.
            var server = new NamedPipeServer<string>("BrariVo.Pipe");
            var received = new TaskCompletionSource<string>();
            server.ClientMessage += (connection, message) => received.TrySetResult(message);
            server.Start();
            try
            {
                await new AppStarter().OpenFlyout();

                Assert.Same(received.Task, await Task.WhenAny(received.Task, Task.Delay(5000)));
                Assert.Equal("ShowFlyout", received.Task.Result);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public async Task SecondLaunchWithNoRunningCopyEndsQuietly()
        {
            var started = DateTime.UtcNow;
            await new AppStarter().OpenFlyout();
            Assert.True(DateTime.UtcNow - started < TimeSpan.FromSeconds(10));
        }
    }
}

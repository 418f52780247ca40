using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using BrariVo.Common.App;
using BrariVo.Common.Communication;
using Xunit;

namespace BrariVo.Tests.Stubs
{
    /// <summary>
    /// The update check as the program wires it: UpdateService (settings with automatic updates on)
    /// over the SparkleDotNET stand-in, reading an appcast served on 127.0.0.1.
    /// </summary>
    [Collection("ServiceLocator")]
    public class UpdateCheckTests : IDisposable
    {
        const string Appcast = "<?xml version=\"1.0\"?><rss version=\"2.0\" xmlns:sparkle=\"http://www.andymatuschak.org/xml-namespaces/sparkle\"><channel>"
            + "<item><enclosure url=\"http://127.0.0.1/BrariVo-999.2.0.msi\" sparkle:version=\"999.2.0\"/></item>"
            + "<item><enclosure url=\"http://127.0.0.1/BrariVo-999.10.0.msi\" sparkle:version=\"999.10.0\"/></item>"
            + "<item><enclosure url=\"http://127.0.0.1/BrariVo-1.0.msi\" sparkle:version=\"1.0\"/></item></channel></rss>";

        readonly HttpListener _feed = new HttpListener();
        readonly string _home = Path.Combine(Path.GetTempPath(), "brarivo-update-" + Guid.NewGuid().ToString("N"));
        readonly string _oldDataHome = System.Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public UpdateCheckTests()
        {
            var port = FreePort();
            _feed.Prefixes.Add($"http://127.0.0.1:{port}/");
            _feed.Start();
            Task.Run(Serve);
            System.Environment.SetEnvironmentVariable("SUFeedURL", $"http://127.0.0.1:{port}/appcast.xml");
            System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", _home);
        }

        public void Dispose()
        {
            System.Environment.SetEnvironmentVariable("SUFeedURL", null);
            System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", _oldDataHome);
            _feed.Close();
            if (Directory.Exists(_home))
                Directory.Delete(_home, true);
        }

        [Fact]
        public async Task AutomaticCheckReportsTheNewestVersionOfTheAppcast()
        {
            var settings = await TestApp.LoadSettings();
            var appState = new AppStateRecorder();
            var service = new UpdateService(settings, appState);
            var found = new TaskCompletionSource<string>();
            service.UpdateAvailable += (sender, e) => found.TrySetResult(e.Data);

            await service.Initialize();

            Assert.Same(found.Task, await Task.WhenAny(found.Task, Task.Delay(10000)));
            Assert.Equal("999.10.0", found.Task.Result);
            Assert.True(service.IsUpdateAvailable);
            Assert.Contains(AppState.UpdateAvailable, appState.States);
        }

        async Task Serve()
        {
            while (_feed.IsListening)
            {
                HttpListenerContext context;
                try { context = await _feed.GetContextAsync(); }
                catch (Exception) { return; }
                var body = Encoding.UTF8.GetBytes(Appcast);
                context.Response.ContentType = "application/rss+xml";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        class AppStateRecorder : IAppStateNotifier
        {
            public readonly List<AppState> States = new List<AppState>();
            public void Initialize() { }
            public Task ChangeState(AppState state) { lock (States) States.Add(state); return Task.CompletedTask; }
        }
    }
}

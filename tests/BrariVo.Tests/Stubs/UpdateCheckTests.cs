using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVo.Common.App;
using BrariVo.Common.Communication;
using BrariVo.Tests.Common;
using BrariVo.Tests.Data;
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

        // The appcast host (the locator LocalApi sets is replaced by TestApp.LoadSettings).
        readonly LocalApi _feed = new LocalApi { Body = Appcast };
        readonly TempFolder _home = new TempFolder("brarivo-update-");
        readonly EnvironmentVariables _variables = new EnvironmentVariables();

        public UpdateCheckTests()
        {
            _variables.Set("SUFeedURL", _feed.Url + "appcast.xml");
            _variables.Set("XDG_DATA_HOME", _home.Path);
        }

        public void Dispose()
        {
            _variables.Dispose();
            _feed.Dispose();
            _home.Dispose();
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

        class AppStateRecorder : IAppStateNotifier
        {
            public readonly List<AppState> States = new List<AppState>();
            public void Initialize() { }
            public Task ChangeState(AppState state) { lock (States) States.Add(state); return Task.CompletedTask; }
        }
    }
}

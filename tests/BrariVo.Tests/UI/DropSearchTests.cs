using System;
using System.Threading.Tasks;
using BrariVo.Common.Communication;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using BrariVo.Tests.Common;
using BrariVo.Tests.Stubs;
using BrariVo.UI.AppLogic;
using BrariVo.UI.ViewModels;
using Xunit;

namespace BrariVo.Tests.UI
{
    /// <summary>
    /// The drop list's search: the search bar hands its text to BrariVoNavigator, which opens the
    /// web app's search page on the host SettingsContextLocator names (the BrariVoHost variable).
    /// </summary>
    [Collection("ServiceLocator")]
    public class DropSearchTests : IDisposable
    {
        readonly EnvironmentVariables _variables = new EnvironmentVariables();

        public DropSearchTests() => _variables.Set("BrariVoHost", "http://127.0.0.1:5000/");

        public void Dispose() => _variables.Dispose();

        [Fact]
        public void Search_OpensTheSearchPageWithTheEscapedText_AndClearsTheBar()
        {
            var browser = new Browser();
            var navigator = new BrariVoNavigator(new SignedOut(), null, browser, TestApp.Version, new SettingsContextLocator(null));
            var bar = new DropSearchBarViewModel(navigator) { Text = "a&b c" };

            bar.SearchCommand.Execute(null);

            Assert.Equal("http://127.0.0.1:5000/redirect/search?version=BrariVoWin%2f1.0.0.0&token=&query=a%26b+c", browser.Opened);
            Assert.Equal(string.Empty, bar.Text);
        }

        class Browser : IClientBrowser
        {
            public string Opened;
            public void Open(string url) => Opened = url;
            public void Email(string email) { }
            public void Dispose() { }
        }

        class SignedOut : ISessionManager
        {
            public BrariVoSession Session => null;
            public bool IsSignedIn => false;
            public Task<BrariVoSession> RestoreSession() => throw new NotSupportedException();
            public Task<BrariVoSession> BeginSession(string userName, string password) => throw new NotSupportedException();
            public Task<BrariVoSession> BeginGoogleSession(string email, string token) => throw new NotSupportedException();
            public Task UpdateUserPlan() => throw new NotSupportedException();
            public Task CloseSession() => throw new NotSupportedException();
            public event EventHandler<EventArgs> SessionStarted;
            public event EventHandler<EventArgs> SessionClosed;
            public event EventHandler<EventArgs> UserSignedOut;
        }
    }
}

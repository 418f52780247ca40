using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVo.Common.Communication;
using BrariVo.Common.Environment;
using BrariVo.Tests.Api;
using BrariVo.UI.AppLogic;
using Unity;
using Xunit;

namespace BrariVo.Tests.UI
{
    /// <summary>
    /// A relative OpenWithToken target ("View plans") opened through BrariVoNavigator as IoC joins it,
    /// signed out and signed in, against the API stand-in.
    /// </summary>
    [Collection("ServiceLocator")]
    public class OpenWithTokenTests : IDisposable
    {
        readonly ApiApp _app = new ApiApp();
        readonly Browser _browser = new Browser();

        public OpenWithTokenTests()
        {
            _app.Container.RegisterInstance<IClientBrowser>(_browser);
            _app.Container.RegisterType<IBrariVoNavigator, BrariVoNavigator>();
        }

        public void Dispose() => _app.Dispose();

        [Fact]
        public async Task RelativeTarget_GetsTheApiHostInFront_WithOrWithoutAToken()
        {
            var navigator = _app.Get<IBrariVoNavigator>();
            var plans = _app.Server.TlsBaseUrl + "plans?source_app=win_app%26source_referral=settings_menu";

            navigator.OpenPlans("settings_menu");
            var token = (await _app.SignIn()).Account.Token;
            navigator.OpenPlans("settings_menu");

            Assert.Equal(new[] { plans, _app.Server.TlsBaseUrl + "mac?token=" + token + "&redirect_to=" + plans }, _browser.Opened);
        }

        class Browser : IClientBrowser
        {
            public readonly List<string> Opened = new List<string>();
            public void Open(string url) => Opened.Add(url);
            public void Email(string email) { }
            public void Dispose() { }
        }
    }
}

using System;
using System.Linq;
using System.Threading.Tasks;
using BrariVo.Common.Communication;
using BrariVo.Common.Data;
using BrariVo.Common.Environment;
using BrariVo.Common.Model;
using BrariVo.Common.UserInterface;
using BrariVo.Common.UserInterface.Tracking;
using BrariVo.Data.Services;
using BrariVo.UI.AppLogic;
using BrariVo.UI.ViewModels;
using Unity;
using Unity.Lifetime;
using Xunit;

namespace BrariVo.Tests.Api
{
    /// <summary>
    /// The flyout's drop list (DropListViewModel, with what it takes from the locator registered as IoC.cs
    /// registers it) against the API stand-in. WindowManager names WPF types Mono cannot load and is not
    /// reached here, so it is left out.
    /// </summary>
    [Collection("ServiceLocator")]
    public class DropListJobsTests : IDisposable
    {
        readonly ApiApp _app = new ApiApp();

        public void Dispose() => _app.Dispose();

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task NextPage_FollowsTheFirst_WithoutRepeatingDrops(bool dropStreamedInFirst)
        {
            await _app.SignIn();
            for (var i = 0; i < 8; i++)
                await _app.Get<IDropCreator>().AddBookmark("https://example.org/" + i);
            var ioc = _app.Container;
            ioc.RegisterType<ITrackingStorage, TrackingStorage>(new ContainerControlledLifetimeManager());
            ioc.RegisterType<ITrackingService, TrackingService>();
            ioc.RegisterType<IUpdateService, UpdateService>(new ContainerControlledLifetimeManager());
            ioc.RegisterType<IStringTools, StringTools>(new ContainerControlledLifetimeManager());
            ioc.RegisterType<IClientBrowser, ClientBrowser>();
            ioc.RegisterType<IBrariVoNavigator, BrariVoNavigator>();
            ioc.RegisterType<ServerMessagesViewModel>(new ContainerControlledLifetimeManager());
            ioc.RegisterFactory<IWindowManager>(c => null);

            using (var list = _app.Get<DropListViewModel>())
            {
                await list.RefreshItems();
                if (dropStreamedInFirst)
                {
                    // A drop made elsewhere goes on top, as DataSource_Added puts it, and leaves a partial page.
                    await _app.Get<IDropCreator>().AddBookmark("https://example.org/8");
                    list.Drops.Insert(0, new DropItem((await _app.Get<ItemService>().GetItemsAsync(1, 1)).Single()));
                }
                var first = list.Drops.Select(d => d.Data.Href).ToList();
                await list.GetMoreItems();

                Assert.Equal(dropStreamedInFirst ? 7 : 6, first.Count);
                Assert.Equal(first, list.Drops.Take(first.Count).Select(d => d.Data.Href));
                Assert.Equal(first.Count + 2, list.Drops.Select(d => d.Data.Href).Distinct().Count());
                Assert.Equal(new[] { "https://example.org/1", "https://example.org/0" }, list.Drops.Skip(first.Count).Select(d => d.Data.RemoteUrl));
            }
        }
    }
}

using System;
using System.IO;
using System.Threading.Tasks;
using BrariVo.Common.Communication;
using BrariVo.Common.Data;
using BrariVo.Common.Environment;
using BrariVo.Common.Model;
using BrariVo.Data.Model;
using BrariVo.Data.Services;
using BrariVo.Tests.Common;
using BrariVo.UI.AppLogic;
using Unity;
using Xunit;

namespace BrariVo.Tests.Api
{
    /// <summary>
    /// Saving a drop that is not in the cache, as WindowManager does it: a DownloadItem from the locator takes the
    /// drop's download link through BrariVoNavigator.AddTokenToUrl (the "mac" sign-in redirect) into the chosen path.
    /// </summary>
    [Collection("ServiceLocator")]
    public class DownloadJobTests : IDisposable
    {
        readonly ApiApp _app = new ApiApp();
        readonly TempFolder _dir = new TempFolder("brarivo-download-");

        public DownloadJobTests()
        {
            _app.Container.RegisterType<IBrariVoNavigator, BrariVoNavigator>();
            _app.Container.RegisterType<IClientBrowser, ClientBrowser>();
        }

        public void Dispose()
        {
            _app.Dispose();
            _dir.Dispose();
        }

        [Fact]
        public async Task UncachedDrop_IsDownloadedThroughTheSignInRedirect()
        {
            await _app.SignIn();
            var source = Path.Combine(_dir.Path, "report.txt");
            File.WriteAllText(source, "quarterly numbers");
            await _app.Get<IDropCreator>().UploadFile(source, null, UploadSource.DraggedFile);
            var listed = (await _app.Get<IItemService>().GetItemsAsync())[0];
            var drop = new DropItem(listed) { CachePath = _app.Get<IDropContentCacheService>().GetCachePath(listed) };
            Assert.False(File.Exists(drop.CachePath));

            var download = _app.Get<DownloadItem>();
            download.Item = drop;
            download.OutputPath = Path.Combine(_dir.Path, "saved.txt");
            var finished = new TaskCompletionSource<DownloadState>();
            download.PropertyChanged += (s, e) =>
            {
                if (download.State == DownloadState.Downloaded || download.State == DownloadState.Failed)
                    finished.TrySetResult(download.State);
            };
            download.Start();

            Assert.Same(finished.Task, await Task.WhenAny(finished.Task, Task.Delay(15000)));
            Assert.Equal(DownloadState.Downloaded, await finished.Task);
            Assert.Equal("quarterly numbers", File.ReadAllText(download.OutputPath));
        }
    }
}

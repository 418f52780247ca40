using System;
using System.Net;
using System.Threading.Tasks;
using ApiServer;
using BrariVo.Common;
using BrariVo.Common.App;
using BrariVo.Common.Communication;
using BrariVo.Common.Configuration;
using BrariVo.Common.Data;
using BrariVo.Common.Environment;
using BrariVo.Common.Model;
using BrariVo.Common.Services;
using BrariVo.Common.UserInterface;
using BrariVo.Data.Core;
using BrariVo.Data.Services;
using BrariVo.Tests.Common;
using BrariVo.Tests.Stubs;
using BrariVo.UI.AppLogic;
using BrariVo.UI.Pusher;
using CommonServiceLocator;
using Unity;
using Unity.Lifetime;
using Unity.ServiceLocation;

namespace BrariVo.Tests.Api
{
    /// <summary>
    /// The program's non-UI classes joined as IoC.cs joins them (same registrations, the locator a
    /// UnityServiceLocator over the container), pointed at the API stand-in on 127.0.0.1 through the
    /// BrariVoHost setting (its TLS address, as the push wrappers ask "https://" + host) and at its push host
    /// through BrariVoPushHost/BrariVoPushKey, with the stand-in's certificate trusted and settings in a
    /// folder of the test's own.
    /// </summary>
    sealed class ApiApp : IDisposable
    {
        public const string Email = "ada@example.com", Password = "s3cret";

        public readonly ApiServerHost Server = new ApiServerHost();
        public readonly UnityContainer Container = new UnityContainer();
        readonly TempFolder _home = new TempFolder("brarivo-api-");
        readonly EnvironmentVariables _variables = new EnvironmentVariables();

        public ApiApp()
        {
            Server.Start();
            Server.AddUser(Email, Password, "free", "Analytical Engines");
            _variables.Set("XDG_DATA_HOME", _home.Path);
            _variables.Set("BrariVoHost", Server.TlsBaseUrl);
            _variables.Set("BrariVoPushHost", Server.PushHost);
            _variables.Set("BrariVoPushKey", ApiServerHost.PushKey);
            ServicePointManager.ServerCertificateValidationCallback = (s, cert, chain, errors) =>
                errors == System.Net.Security.SslPolicyErrors.None || cert?.GetCertHashString() == Server.Certificate.GetCertHashString();

            var ioc = Container;
            ioc.RegisterType<IProxyConfig, ProxyConfig>();
            ioc.RegisterType<IProxyHelper, ProxyHelper>();
            ioc.RegisterType<IBrariVoContextLocator, SettingsContextLocator>(new ContainerControlledLifetimeManager());
            ioc.RegisterType<IIconStorage, IconStorage>(new ContainerControlledLifetimeManager());
            ioc.RegisterType<IAppStateNotifier, AppStateNotifier>(new ContainerControlledLifetimeManager());
            ioc.RegisterType<IFileDownloader, FileDownloader>();
            ioc.RegisterType<IDropCacheStorageManager, DropCacheStorageManager>(new ContainerControlledLifetimeManager());
            ioc.RegisterType<IDropContentCacheService, DropContentCacheService>(new ContainerControlledLifetimeManager());
            ioc.RegisterType<ILogger, AirBrakeLogger>(new ContainerControlledLifetimeManager());
            ioc.RegisterType<IJSONConverter, JSONConverter>();
            ioc.RegisterType<IConstants, AppConstants>(new ContainerControlledLifetimeManager());
            // VersionInfo reads the entry assembly, which here is the test host: a fixed version stands in.
            ioc.RegisterInstance<IVersionInfo>(TestApp.Version);
            ioc.RegisterType<IDropCreator, DropCreator>();
            ioc.RegisterType<IPusherWrapper, PusherWrapper>("0", new ContainerControlledLifetimeManager());
            ioc.RegisterType<IPusherWrapper, PurePusherWrapper>("1", new ContainerControlledLifetimeManager());
            ioc.RegisterType<IDataSource, DataSource>(new ContainerControlledLifetimeManager());
            // ClipboardHelper names WPF's IDataObject, which Mono cannot load; only DataSource's copy of a pushed
            // drop's link reaches it here (PushTests).
            ioc.RegisterFactory<IClipboard>(c => null);
            ioc.RegisterType<INotificationService, NotificationService>();
            ioc.RegisterType<ISettingsStorage, SettingsStorage>();
            ioc.RegisterType<ISettingsProvider, JSONSettingsProvider>(new ContainerControlledLifetimeManager());
            ioc.RegisterType<ISessionManager, SessionManager>(new ContainerControlledLifetimeManager());
            ioc.RegisterType<IStorageManager, StorageManager>();
            ioc.RegisterType<ISoundService, SoundService>();
            ioc.RegisterType<ISecurityServiceWrapper, SecurityServiceWrapper>();
            ioc.RegisterInstance<IUserAgentSource>(TestApp.Version);
            ioc.RegisterType<IAccountService, AccountService>();
            ioc.RegisterType<IServerMessageService, ServerMessageService>();
            ioc.RegisterType<IPlanService, PlanService>();
            ioc.RegisterType<IBookmarkService, BookmarkService>();
            ioc.RegisterType<IItemService, ItemService>();
            ioc.RegisterType<ISupportService, SupportService>();
            ioc.RegisterType<ITeamService, TeamService>();
            ioc.RegisterType<IShareService, ShareService>();
            ioc.RegisterType<ISecurityService, SecurityService>();
            ioc.RegisterType<ICommentService, CommentService>();
            ioc.RegisterType<ICommentServiceWrapper, CommentServiceWrapper>();
            ServiceLocator.SetLocatorProvider(() => new UnityServiceLocator(ioc));
            Get<ISettingsProvider>().ReloadAsync().Wait();
        }

        public T Get<T>() => Container.Resolve<T>();

        public async Task<BrariVoSession> SignIn() => await Get<ISessionManager>().BeginSession(Email, Password);

        public void Dispose()
        {
            Server.Stop();
            ServicePointManager.ServerCertificateValidationCallback = null;
            _variables.Dispose();
            _home.Dispose();
        }
    }
}

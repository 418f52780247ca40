/*
 * Builds one Unity container shared through a static field and exposes it to the rest of the
 * program through CommonServiceLocator. Configure only installs a provider delegate. The container
 * is created and filled with registrations the first time ServiceLocator.Current is read, and that
 * call logs through the ILogger it has just registered. Other parts of the program can then reach
 * the same container through GetMainContainer or derive children with CreateChildContainer.
 * Disposing any IoC instance disposes that shared container.
 */
using BrariVo.Common;
using BrariVo.Common.Communication;
using BrariVo.Common.Configuration;
using BrariVo.Common.Data;
using BrariVo.Common.App;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using BrariVo.Common.UserInterface.Tracking;
using BrariVo.Data.Core;
using BrariVo.Data.Services;
using BrariVo.UI.ViewModels;
using BrariVo.UI.Views;
using Unity.ServiceLocation;
using BrariVo.Common.Model;
using System;
using Unity;
using CommonServiceLocator;
using BrariVo.UI.AppLogic;
using BrariVo.UI.Pusher;
using Unity.Lifetime;
using BrariVo.UI.Viewer;
using BrariVo.Common.Services;
using BrariVo.UI.Controls;
using BrariVo.UI.Controls.Systray;

namespace BrariVo
{
    public class IoC : IDisposable, IIoCContainer
    {
        private readonly object iocLock = new object();
        /// <summary>
        /// Static, so every IoC instance hands out the same container once it has been built.
        /// </summary>
        private static UnityContainer ioc;

        /// <summary>
        /// The provider lambda runs on each ServiceLocator.Current read. Each read wraps the
        /// container in a new UnityServiceLocator, but ConfigureContainer builds the container only
        /// once.
        /// </summary>
        public void Configure()
        {
            //create the UnityContainer
            var locatorProvider = new ServiceLocatorProvider(() => new UnityServiceLocator(this.ConfigureContainer()));

            //create our own service locator
            //https://stackoverflow.com/questions/48957424/unitycontainer-not-registering-interface
            ServiceLocator.SetLocatorProvider(locatorProvider);
        }

        /// <summary>
        /// ioc is assigned before the registrations run. The logging call at the end reads
        /// ServiceLocator.Current, which re-enters this method on the same thread. Because Monitor
        /// locks are reentrant and ioc is already set, that nested call returns the existing
        /// container instead of building a second one.
        /// </summary>
        IUnityContainer ConfigureContainer()
        {
            lock (iocLock)
            {
                if (ioc == null)
                {
                    //IUnityContainer can't create children, only UnityContainer can! It's not feasible to add additional container variable, just cast.
                    ioc = new UnityContainer();

                    // Common services are registered before the UI types. Both must be in place
                    // before the log line resolves ILogger.
                    RegisterCommons(ioc);

                    RegisterUI(ioc);

                    //log it
                    ServiceLocator.Current.GetInstance<ILogger>().Info("IoC configuration completed");
                }

                return ioc;
            }
        }

        /// <summary>
        /// Returns null until ServiceLocator.Current has been read at least once after Configure,
        /// because only that read builds the container.
        /// </summary>
        public IUnityContainer GetMainContainer()
        {
            lock (iocLock)
            {
                return ioc;
            }
        }

        /// <summary>
        /// Views and view models registered without a lifetime manager are transient in Unity: each
        /// resolve creates a new instance.
        /// </summary>
        private void RegisterUI(UnityContainer ioc)
        {
            ioc.RegisterType<DropList>();
            ioc.RegisterType<DropListViewModel>();

            ioc.RegisterType<DropShareViaEmailView>();
            ioc.RegisterType<DropShareViaEmailViewModel>();

            ioc.RegisterType<AboutView>();
            ioc.RegisterType<AboutViewModel>();

            ioc.RegisterType<SettingsView>();
            ioc.RegisterType<SettingsViewModel>();

            ioc.RegisterType<DropMainView>();
            ioc.RegisterType<DropMainViewModel>();

            ioc.RegisterType<LoginView>();
            ioc.RegisterType<LoginViewModel>();

            // ServerMessagesViewModel is a container-controlled singleton, so every resolve from
            // this container gets the same view model.
            ioc.RegisterType<ServerMessagesViewModel>(new ContainerControlledLifetimeManager());

            ioc.RegisterType<UpgradeToProView>();
            ioc.RegisterType<UpgradeToProViewModel>();

            ioc.RegisterType<OnlyInProView>();
            ioc.RegisterType<OnlyInProViewModel>();

            ioc.RegisterType<ConfirmEmailView>();
            ioc.RegisterType<ConfirmEmailViewModel>();

            ioc.RegisterType<SignInWithGoogleView>();
            ioc.RegisterType<SignInWithGoogleViewModel>();

            //AuthorizeSlack
            ioc.RegisterType<AuthorizeSlackView>();
            ioc.RegisterType<AuthorizeSlackViewModel>();

            //AuthorizeTrello
            ioc.RegisterType<AuthorizeTrelloView>();
            ioc.RegisterType<AuthorizeTrelloViewModel>();

            ioc.RegisterType<NoteView>();
            ioc.RegisterType<NoteViewModel>();

            ioc.RegisterType<NetworkDiagnosticToolView>();
            ioc.RegisterType<NetworkDiagnosticToolViewModel>();

            ioc.RegisterType<ScreenRecordingView>();
            ioc.RegisterType<ScreenRecordingViewModel>();

            // Resolving IAnnotateWindow yields a new NativeViewerWindow each time.
            ioc.RegisterType<IAnnotateWindow, NativeViewerWindow>();

            ioc.RegisterType<OnboardingViewModel>();
            ioc.RegisterType<CoachmarkScreenshotViewModel>();

            ioc.RegisterType<FloatingIconViewModel>();
            ioc.RegisterType<FloatingIcon>();
        }

        /// <summary>
        /// Types given a ContainerControlledLifetimeManager live as one instance per container for
        /// its lifetime. The others are created anew on each resolve.
        /// </summary>
        private void RegisterCommons(UnityContainer ioc)
        {
            ioc.RegisterType<IAutostartHelper, AutostartHelper>(new ContainerControlledLifetimeManager());

            ioc.RegisterType<IProxyConfig, ProxyConfig>();

            ioc.RegisterType<IProxyHelper, ProxyHelper>();
            
            ioc.RegisterType<IProxyTester, ProxyTester>(new ContainerControlledLifetimeManager());

            ioc.RegisterType<IBrariVoContextLocator, SettingsContextLocator>(new ContainerControlledLifetimeManager());

            ioc.RegisterType<IGlobalKeyboardListener, GlobalKeyboardListener>(new ContainerControlledLifetimeManager());

            ioc.RegisterType<IGlobalMouseListener, GlobalMouseListener>(new ContainerControlledLifetimeManager());

            ioc.RegisterType<IHotkeyService, HotkeyService>(new ContainerControlledLifetimeManager());

            ioc.RegisterType<ISystrayIcon, SystrayIconHandler>(new ContainerControlledLifetimeManager());

            ioc.RegisterType<IIconStorage, IconStorage>(new ContainerControlledLifetimeManager());

            ioc.RegisterType<IAppStateNotifier, AppStateNotifier>(new ContainerControlledLifetimeManager());

            ioc.RegisterType<ITrackingStorage, TrackingStorage>(new ContainerControlledLifetimeManager());

            ioc.RegisterType<ITrackingService, TrackingService>();

            ioc.RegisterType<IFileDownloader, FileDownloader>();

            ioc.RegisterType<IBrariVoNavigator, BrariVoNavigator>();

            ioc.RegisterType<IDropCacheStorageManager, DropCacheStorageManager>(new ContainerControlledLifetimeManager());

            ioc.RegisterType<IDropContentCacheService, DropContentCacheService>(new ContainerControlledLifetimeManager());

            // ILogger is a singleton here, and ConfigureContainer resolves it right after
            // registration to write the first log entry.
            ioc.RegisterType<ILogger, AirBrakeLogger>(new ContainerControlledLifetimeManager());

            ioc.RegisterType<IJSONConverter, JSONConverter>();

            ioc.RegisterType<IConstants, AppConstants>(new ContainerControlledLifetimeManager());

            ioc.RegisterType<IVersionInfo, VersionInfo>(new ContainerControlledLifetimeManager());

            ioc.RegisterType<IDropCreator, DropCreator>();

            ioc.RegisterType<IScreenReader, ScreenReader>();

            // IPusherWrapper has only named registrations, "0" and "1", so it has to be resolved
            // by one of those names. Each name keeps its own singleton.
            ioc.RegisterType<IPusherWrapper, PusherWrapper>("0", new ContainerControlledLifetimeManager());
            ioc.RegisterType<IPusherWrapper, PurePusherWrapper>("1", new ContainerControlledLifetimeManager());

            ioc.RegisterType<IDataSource, DataSource>(new ContainerControlledLifetimeManager());

            ioc.RegisterType<IClipboard, ClipboardHelper>();

            ioc.RegisterType<INotificationService, NotificationService>();

            ioc.RegisterType<IClientBrowser, ClientBrowser>();

            ioc.RegisterType<ISettingsStorage, SettingsStorage>();

            ioc.RegisterType<ISettingsProvider, JSONSettingsProvider>(new ContainerControlledLifetimeManager());

            ioc.RegisterType<IWindowManager, UI.AppLogic.WindowManager>(new ContainerControlledLifetimeManager());

            ioc.RegisterType<IClientEnvironment, ClientEnvironmentHelper>();

            ioc.RegisterType<ISessionManager, SessionManager>(new ContainerControlledLifetimeManager());

            ioc.RegisterType<IUpdateService, UpdateService>(new ContainerControlledLifetimeManager());

            ioc.RegisterType<IStorageManager, StorageManager>();

            ioc.RegisterType<ISoundService, SoundService>();

            // BrariVoApplication is registered as a concrete singleton, so all resolves share one
            // instance.
            ioc.RegisterType<BrariVoApplication>(new ContainerControlledLifetimeManager());

            ioc.RegisterType<IMD5HashCalculator, MD5HashCalculator>(new ContainerControlledLifetimeManager());

            ioc.RegisterType<IAvatarService, AvatarService>();

            ioc.RegisterType<IFileNameGenerator, FileNameGenerator>();

            ioc.RegisterType<IStringTools, StringTools>(new ContainerControlledLifetimeManager());

            ioc.RegisterType<ISecurityServiceWrapper, SecurityServiceWrapper>();

            // VersionInfo also backs IVersionInfo above. Each mapping gets its own lifetime
            // manager, which holds its own instance.
            ioc.RegisterType<IUserAgentSource, VersionInfo>(new ContainerControlledLifetimeManager());

            ioc.RegisterType<ILogListener, TraceLogger>(new ContainerControlledLifetimeManager());

            ioc.RegisterType<IPinToTaskbar, PinToTaskbar>();

            //services
            ioc.RegisterType<IAccountService, AccountService>();
            // Service classes are transient, so each consumer receives a fresh service object.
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
        }

        /// <summary>
        /// Only the managed path disposes the container. The finalizer path passes false and only
        /// sets the flag. Because ioc is static, disposing one IoC disposes the container for every
        /// holder.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    ioc.Dispose();
                }

                disposedValue = true;
            }
        }

        /// <summary>
        /// Reached only if Dispose was never called, since Dispose suppresses finalization.
        /// </summary>
        ~IoC()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(false);
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The child sees the parent's registrations and shares its container-controlled
        /// singletons. ioc must already have been built, or this call throws
        /// NullReferenceException.
        /// </summary>
        public IUnityContainer CreateChildContainer()
        {
            return ((IUnityContainer)ioc).CreateChildContainer();
        }

        #region IDisposable Support
        /// <summary>
        /// Set once per instance, so repeated Dispose calls on the same IoC dispose the container
        /// only once.
        /// </summary>
        private bool disposedValue = false; // To detect redundant calls
        #endregion
    }
}

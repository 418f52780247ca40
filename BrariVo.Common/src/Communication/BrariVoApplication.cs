/*
 * Connects session events to window navigation in a WPF app, and provides helpers that run work on
 * STA threads or on the UI dispatcher. The constructor subscribes to SessionStarted and
 * SessionClosed, switches the app to explicit shutdown, and starts the error handler and update
 * service without awaiting them. Start then restores the saved session, records a launch for
 * signed-in users and, on installs that are not from the store, pins the app to the taskbar once.
 * Every window-manager call in this class is queued on Application.Current's dispatcher with
 * BeginInvoke rather than run on the calling thread.
 */
using BrariVo.Common.Configuration;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using BrariVo.Data.Exceptions;
using ZalbeVo;
using CommonServiceLocator;
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace BrariVo.Common.Communication
{
    public class BrariVoApplication
    {
        private ISessionManager _sessionManager;
        private ISettingsProvider _settings;
        private IUpdateService _updateService;
        private ITrackingService _tracking;
        private ExceptionHandler _errorHandler;
        private IVersionInfo _versionInfo;
        private SynchronizationContext _synchronizationContext;
        /// <summary>
        /// The window manager is resolved through the service locator on first use, not at
        /// construction, so it only needs to be registered by the time a navigation runs.
        /// </summary>
        private Lazy<IWindowManager> _windowManager = new Lazy<IWindowManager>(() => ServiceLocator.Current.GetInstance<IWindowManager>());

        public BrariVoApplication(ISessionManager sessionManager, ISettingsProvider settings, IUpdateService updateService, ITrackingService tracking, ExceptionHandler errorHandler, IVersionInfo versionInfo)
        {
            _sessionManager = sessionManager;
            _settings = settings;
            _updateService = updateService;
            _tracking = tracking;
            _errorHandler = errorHandler;
            _versionInfo = versionInfo;

            // A started session leads to the default view at SystemIdle priority, after other
            // pending dispatcher work. A closed session goes straight to sign-in.
            _sessionManager.SessionStarted += (s, e) => InvokeOnDispatcher(DispatcherPriority.SystemIdle, () => NavigateToDefaultView());
            _sessionManager.SessionClosed += (s, e) => InvokeOnDispatcher(DispatcherPriority.Normal, () => _windowManager.Value.SignIn());
            // With OnExplicitShutdown the process keeps running after its last window closes,
            // until Shutdown is called. This line needs Application.Current, so the class must be
            // created inside a running WPF application.
            Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            _synchronizationContext = SynchronizationContext.Current;

            // Initialize is not awaited. The constructor returns while the error handler and
            // update service are still starting, so Start can run before they finish.
            Initialize();
        }

        private async void Initialize()
        {
            try
            {
                // The error handler starts first. The update service is initialized only if that
                // start completes without throwing.
                await _errorHandler.Start();
                await _updateService.Initialize();
            }
            catch
            {

            }

        }

        public async Task Start()
        {
            try
            {
                // The restored session decides whether a launch is tracked. A
                // BrariVoConnectionException here shows the connection-lost view, and any other
                // exception falls back to the default view.
                var session = await _sessionManager.RestoreSession();

                if (session.IsSignedIn)
                {
                    await _tracking.AppLaunched(session.IsSignedIn, ServiceLocator.Current.GetInstance<IAutostartHelper>().IsEnabled(_versionInfo.InstallationSource));
                }

                //pin to taskbar only once - first run
                if (_versionInfo.InstallationSource.Equals("WinStore") == false && _settings.PinToTaskbar == false)
                {
                    // The flag is set before the pin starts, so the pin is tried only once even if
                    // it fails. The background task is not awaited, so Start does not wait for it.
                    _settings.PinToTaskbar = true;
                    Task.Run(() =>
                    {
                        PinToTaskbarHelper.PinToTaskbar(Assembly.GetEntryAssembly().Location, true);
                    });
                }
            }
            catch (BrariVoConnectionException)
            {
                InvokeOnDispatcher(DispatcherPriority.Normal, () => _windowManager.Value.ConnectionLost());
            }
            catch (Exception)
            {
                NavigateToDefaultView();
            }
        }

        public void NavigateToLoadingView()
        {
            InvokeOnDispatcher(DispatcherPriority.Normal, () => _windowManager.Value.Loading());
        }

        public async void NavigateToDefaultView()
        {
            // This method is async void, so callers cannot await it. Signed-in users get the drop
            // list after a 400 ms delay, plus onboarding when their account ID is not in
            // OnboardingDoneList; everyone else gets the sign-in view.
            if (_sessionManager.IsSignedIn)
            {
                var window = _windowManager.Value;
                await Task.Delay(400);
                InvokeOnDispatcher(DispatcherPriority.ContextIdle, () => _windowManager.Value.DropList());
                // The onboarding action is queued at Normal priority, which outranks ContextIdle.
                // It can therefore run before the DropList call queued just above.
                if (_settings.OnboardingDoneList.Contains(_sessionManager.Session.Account.ID) == false)
                {
                    InvokeOnDispatcher(DispatcherPriority.Normal, () =>
                    {
                        _windowManager.Value.HideFlyout();
                        _windowManager.Value.LaunchOnboarding(true);
                    });
                }
            }
            else
            {
                InvokeOnDispatcher(DispatcherPriority.Normal, () => _windowManager.Value.SignIn());
            }
        }

        /// <summary>
        /// Runs func on a new STA thread and returns at once. The caller gets no handle, so it
        /// cannot observe when func completes.
        /// </summary>
        public static void StartSTATask(Action func)
        {
            var thread = new Thread(() =>
            {
                try
                {
                    func();
                }
                catch (Exception)
                {
                    throw;
                }
            });

            thread.SetApartmentState(ApartmentState.STA);
            thread.Priority = ThreadPriority.Normal;
            thread.Start();
        }

        /// <summary>
        /// Runs func on a new STA thread and blocks on Join until the thread ends. The returned
        /// task is therefore already complete, holding either func's result or its exception.
        /// </summary>
        public static Task<T> StartSTATask<T>(Func<T> func)
        {
            var tcs = new TaskCompletionSource<T>();
            var thread = new Thread(() =>
            {
                try
                {
                    tcs.SetResult(func());
                }
                catch (Exception e)
                {
                    tcs.SetException(e);
                }
            });

            thread.SetApartmentState(ApartmentState.STA);
            thread.Priority = ThreadPriority.Normal;
            thread.Start();
            thread.Join();

            return tcs.Task;
        }

        /// <summary>
        /// Queues action on the application dispatcher at the given priority and returns at once.
        /// The priority decides where it runs among other pending dispatcher work.
        /// </summary>
        public static void InvokeOnDispatcher(DispatcherPriority priority, Action action)
        {
            Application.Current.Dispatcher.BeginInvoke(priority, action);
        }

        /// <summary>
        /// Queues action with BeginInvoke's default Normal priority and returns without waiting.
        /// </summary>
        public static void InvokeOnDispatcher(Action action)
        {
            Application.Current.Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// Unlike the overloads above, this blocks the caller until the dispatcher has run action,
        /// then returns its result.
        /// </summary>
        public static TResult InvokeOnDispatcher<TResult>(Func<TResult> action)
        {
            return Application.Current.Dispatcher.Invoke(action);
        }
    }
}

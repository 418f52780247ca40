/*
 * Starts and stops the WPF application. Startup forces the invariant culture and then branches on
 * AppStarter.Ranger.Hold(). When it is true, the full sequence runs: Initialize with a new IoC,
 * CefSharp initialization, then Start. When it is false, startup opens the flyout and ends the
 * process. On exit, ExitApplication runs before Cef.Shutdown.
 */
using BrariVo.Common.App;
using BrariVo.UI;
using BrariVo.UI.Views;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace BrariVo
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private AppStarter _starter;

        protected override async void OnStartup(StartupEventArgs e)
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;

            _starter = new AppStarter();

            if (AppStarter.Ranger.Hold())
            {
                base.OnStartup(e);

                // Initialize is awaited, so the container and the starter are ready before
                // CefSharp starts and before Start runs.
                await _starter.Initialize(e.Args, new IoC());

                await Task.Run(() =>
                {
                    try
                    {
                        var path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BrariVo");
                        // CefSharp is initialized on the UI thread through the dispatcher at
                        // ContextIdle. Its cache and user data go under
                        // LocalApplicationData\BrariVo. The empty catch lets Start run even if
                        // initialization throws.
                        Dispatcher.Invoke(delegate ()
                        {
                            var s = new CefSharp.Wpf.CefSettings();
                            s.CachePath = System.IO.Path.Combine(path, "CefCache");
                            s.UserDataPath = System.IO.Path.Combine(path, "CefUserData");
                            CefSharp.Cef.Initialize(s);
                        }, DispatcherPriority.ContextIdle);
                    }
                    catch { }
                });

                await _starter.Start();
            }
            else
            {
                await _starter.OpenFlyout();

                Environment.Exit(0);
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);

            // If ExitApplication or Shutdown throws, the exception is only traced, and
            // Environment.Exit is skipped.
            try
            {
                _starter.ExitApplication();

                CefSharp.Cef.Shutdown();
                
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
        }
    }
}

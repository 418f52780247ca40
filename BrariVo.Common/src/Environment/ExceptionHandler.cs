using System;
using System.Threading.Tasks;
using System.Windows;

namespace BrariVo.Common.Environment
{
    /// <summary>
    /// Sends exceptions that nothing caught (app domain, unobserved tasks, UI dispatcher) to the
    /// logger. It only reports them; whether the process goes on is left as it was.
    /// </summary>
    public class ExceptionHandler
    {
        private ILogger _logger;

        public ExceptionHandler(ILogger logger)
        {
            _logger = logger;
        }

        public Task Start()
        {
            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
                _logger.Fatal("Unhandled exception", e.ExceptionObject as Exception);

            TaskScheduler.UnobservedTaskException += (s, e) =>
                _logger.Error("Unobserved task exception", e.Exception);

            if (Application.Current != null)
            {
                Application.Current.DispatcherUnhandledException += (s, e) =>
                    _logger.Error("Unhandled dispatcher exception", e.Exception);
            }

            return Task.CompletedTask;
        }
    }
}

/*
 * Logging contract with info, debug, error and fatal levels, a settable user name, and IDisposable
 * so the owner releases it when done.
 */
using System;

namespace BrariVo.Common.Environment
{
    public interface ILogger : IDisposable
    {
        string UserName { get; set; }

        void Info(string message);
        void Error(string message);
        void Error(string message, Exception ex, bool log = true);
        void Error(Exception ex, bool log = true);
        void Debug(string message);

        void Fatal(string message, Exception ex);
        void Fatal(string message);
    }
}

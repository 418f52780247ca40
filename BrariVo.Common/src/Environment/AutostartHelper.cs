/*
 * Turns launch at sign-in on and off for direct installs by writing the entry executable's path
 * under the current user's Run registry key. Store installs are not handled: their enable and
 * disable methods do nothing, and IsEnabled reports false for them. Registry errors are traced and
 * never thrown to callers.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Reflection;

namespace BrariVo.Common.Environment
{
    public class AutostartHelper : IAutostartHelper
    {
        private const string APP_TASK_NAME = "BrariVoTask";
        private const string REGISTRY_PATH = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
        private const string APP_KEY = "BrariVo";

        /// <summary>
        /// Returns false for "WinStore", since that branch leaves result unchanged; any failure,
        /// including a null installationType or a key that will not open, is traced and also
        /// reported as false.
        /// </summary>
        public bool IsEnabled(string installationType)
        {
            var result = false;
            try
            {
                if (installationType.Equals("WinStore"))
                {
                }
                else
                {
                    using (RegistryKey runPath = GetRegistryKey())
                    {
                        result = runPath.GetValue(APP_KEY) != null;
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
                return false;
            }

            return result;
        }

        public void EnableWinStore()
        {
        }

        public void DisableWinStore()
        {
        }

        public void EnableDirect()
        {
            // The value is the full path of the entry assembly, which Windows launches at sign-in.
            ChangeRegistry(runPath => runPath.SetValue(APP_KEY, Assembly.GetEntryAssembly().Location));
        }

        public void DisableDirect()
        {
            // Passing false means a missing value is not an error, so disabling twice is harmless.
            ChangeRegistry(runPath => runPath.DeleteValue(APP_KEY, false));
        }

        private RegistryKey GetRegistryKey()
        {
            // Opened writable because the same helper serves both reads and writes.
            return Registry.CurrentUser.OpenSubKey(REGISTRY_PATH, true);
        }

        /// <summary>
        /// Disposes the key after the action; exceptions are traced and swallowed, so callers get
        /// no sign of failure.
        /// </summary>
        private void ChangeRegistry(Action<RegistryKey> invoke)
        {
            try
            {
                using (RegistryKey runPath = GetRegistryKey())
                {
                    invoke.Invoke(runPath);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }
        }
    }
}

// Plain stand-in for CefSharp's Cef: the browser engine's start and stop. No engine runs; the
// stand-in keeps only whether it was started, and starting twice fails as the engine's does.
using System;

namespace CefSharp
{
    public static class Cef
    {
        private static readonly ICookieManager GlobalCookieManager = new CookieManager();

        public static bool IsInitialized { get; private set; }

        public static bool Initialize(CefSettingsBase settings)
        {
            if (IsInitialized)
                throw new InvalidOperationException("Cef can only be initialized once per process.");
            IsInitialized = true;
            return true;
        }

        public static void Shutdown()
        {
            IsInitialized = false;
        }

        public static ICookieManager GetGlobalCookieManager()
        {
            return GlobalCookieManager;
        }
    }
}

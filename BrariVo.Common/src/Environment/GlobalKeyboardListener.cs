using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Input;
using System.Windows.Threading;
using BrariVo.Common.Environment;
using BrariVo.Common.Win32;

namespace BrariVo.Common.Environment
{
    public class GlobalKeyboardListener : IGlobalKeyboardListener, IDisposable
    {
        public GlobalKeyboardListener()
        {
            // The delegate is kept in a field so it stays reachable for as long as the native hook
            // may call it.
            hookedLowLevelKeyboardProc = LowLevelKeyboardProc;
            hookId = global::BrariVo.Common.Win32.InterceptKeys.SetHook(hookedLowLevelKeyboardProc);
            hookedKeyboardCallbackAsync = KeyboardListener_KeyboardCallbackAsync;
        }

        ~GlobalKeyboardListener()
        {
            Dispose();
        }

        private delegate void KeyboardCallbackAsync(InterceptKeys.KeyEvent keyEvent, int vkCode);

        private KeyboardCallbackAsync hookedKeyboardCallbackAsync;
        private InterceptKeys.LowLevelKeyboardProc hookedLowLevelKeyboardProc;
        private IntPtr hookId = IntPtr.Zero;
        public event EventHandler<EventArgs<Key>> KeyUp;

        public event EventHandler<EventArgs<Key>> KeyDown;
        private static object _locker = new object();

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IntPtr LowLevelKeyboardProc(int nCode, UIntPtr wParam, IntPtr lParam)
        {
            // Key events go to an asynchronous delegate so the hook returns without waiting for
            // subscribers.
            if (nCode >= 0)
                if (wParam.ToUInt32() == InterceptKeys.WM_KEYDOWN || wParam.ToUInt32() == InterceptKeys.WM_KEYUP || wParam.ToUInt32() == InterceptKeys.WM_SYSKEYDOWN || wParam.ToUInt32() == InterceptKeys.WM_SYSKEYUP)
                    hookedKeyboardCallbackAsync.BeginInvoke((InterceptKeys.KeyEvent)wParam.ToUInt32(),
                        Marshal.ReadInt32(lParam), null, null);

            // The first field of the low-level keyboard structure is the virtual-key code.
            var keyCode = Marshal.ReadInt32(lParam);
            var result = KeyInterop.KeyFromVirtualKey(keyCode);

            // Returning a nonzero value without calling the next hook swallows the key for every
            // application. This applies to key-down and key-up alike. A null or empty list blocks
            // nothing.
            if (BlockedKeys != null && BlockedKeys.Length > 0 && Array.Exists(BlockedKeys, k => k == result))
            {
                return (IntPtr)1;
            }

            return InterceptKeys.CallNextHookEx(hookId, nCode, wParam, lParam);
        }

        private void KeyboardListener_KeyboardCallbackAsync(InterceptKeys.KeyEvent keyEvent, int vkCode)
        {
            var keyCode = vkCode;
            var key = KeyInterop.KeyFromVirtualKey(keyCode);
            var eventArgs = new EventArgs<Key>(key);
            // Every case runs on the thread that executes the asynchronous callback. The current
            // dispatcher there is that same thread's, so subscribers must marshal to the UI
            // themselves.
            switch (keyEvent)
            {
                case InterceptKeys.KeyEvent.WM_KEYDOWN:
                    {
                        Dispatcher.CurrentDispatcher.Invoke(new Action(() =>
                        {
                            KeyDown?.Invoke(this, eventArgs);
                        }));
                        break;
                    }
                case InterceptKeys.KeyEvent.WM_SYSKEYDOWN:
                    {
                        KeyDown?.Invoke(this, eventArgs);
                        break;
                    }
                case InterceptKeys.KeyEvent.WM_KEYUP:
                    {
                        Dispatcher.CurrentDispatcher.Invoke(new Action(() =>
                        {
                            KeyUp?.Invoke(this, eventArgs);
                        }));
                        break;
                    }
                case InterceptKeys.KeyEvent.WM_SYSKEYUP:
                    {
                        KeyUp?.Invoke(this, eventArgs);
                        break;
                    }
            }
        }

        public void Dispose()
        {
            InterceptKeys.UnhookWindowsHookEx(hookId);
        }

        /// <summary>
        /// The hook reads this on every keystroke, so the array is swapped under the lock rather
        /// than edited in place.
        /// </summary>
        public Key[] BlockedKeys
        {
            get { lock (_locker) { return _blockedKeys; } }
            set { lock (_locker) { _blockedKeys = value; } }
        }
        private Key[] _blockedKeys;
    }
}

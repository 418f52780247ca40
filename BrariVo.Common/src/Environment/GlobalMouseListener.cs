using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using BrariVo.Common.Win32;
using DrawingPoint = System.Drawing.Point;

namespace BrariVo.Common.Environment
{
    /// <summary>
    /// The hook handle and delegate are static, so there is one hook per process. While it exists,
    /// another instance's Subscribe does nothing and events reach only the instance that installed
    /// it.
    /// </summary>
    public class GlobalMouseListener : IGlobalMouseListener, IDisposable
    {
        private static readonly object padLock = new object();
        private static NativeMethods.HookProc _MouseDelegate;
        private static int _MouseHookHandle;
        private bool _eventsEnabled = true;
        private bool disposedValue;

        public event EventHandler<DrawingPoint> MouseMove;
        public event EventHandler<DrawingPoint> MouseUp;
        public event EventHandler<DrawingPoint> MouseDown;

        public bool EventsEnabled
        {
            get
            {
                lock (padLock)
                {
                    return _eventsEnabled;
                }
            }
            set
            {
                lock (padLock)
                {
                    _eventsEnabled = value;
                }
            }
        }

        public void Subscribe()
        {
            SubscribeGlobalHook();
        }

        public void Unsubscribe()
        {
            UnSubscribeGlobalHook();
        }

        private void SubscribeGlobalHook()
        {
            if (_MouseHookHandle == 0)
            {
                // Stored in a static field so the delegate is not collected while the native hook
                // still calls it.
                _MouseDelegate = MouseHookProc;
                // A zero module handle and thread id 0 install a system-wide low-level hook.
                _MouseHookHandle =
                    NativeMethods.SetWindowsHookEx(NativeMethods.WH_MOUSE_LL, _MouseDelegate, IntPtr.Zero, 0);
            }
        }

        private int MouseHookProc(int nCode, int wParam, IntPtr lParam)
        {
            if (nCode >= 0)
            {
                var mouseHookStruct =
                    (NativeMethods.MouseLLHookStruct)
                        Marshal.PtrToStructure(lParam, typeof(NativeMethods.MouseLLHookStruct));

                // Turning events off only silences them; the hook stays installed and the chain
                // still continues.
                if (EventsEnabled)
                {
                    // Raised for every mouse message, including clicks and wheel, not only for
                    // moves.
                    OnMouseMove(new DrawingPoint(mouseHookStruct.Point.X, mouseHookStruct.Point.Y));

                    // Only the left button raises MouseUp and MouseDown.
                    if (wParam == NativeMethods.WM_LBUTTONUP)
                    {
                        OnMouseUp(new DrawingPoint(mouseHookStruct.Point.X, mouseHookStruct.Point.Y));
                    }

                    if (wParam == NativeMethods.WM_LBUTTONDOWN)
                    {
                        OnMouseDown(new DrawingPoint(mouseHookStruct.Point.X, mouseHookStruct.Point.Y));
                    }
                }
            }

            return NativeMethods.CallNextHookEx(_MouseHookHandle, nCode, wParam, lParam);
        }

        private static void UnSubscribeGlobalHook()
        {
            //stops all mouse events
            if (_MouseHookHandle != 0)
            {
                var result = NativeMethods.UnhookWindowsHookEx(_MouseHookHandle);
                Trace.WriteLine("[Global Mouse Listener] Release hook " + result);
                // Handle and delegate are cleared before the throw, so a failed unhook still
                // allows a later Subscribe.
                _MouseHookHandle = 0;
                _MouseDelegate = null;

                if (result == 0)
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
            }
        }

        private void OnMouseMove(DrawingPoint point)
        {
            MouseMove?.Invoke(this, point);
        }

        private void OnMouseUp(DrawingPoint point)
        {
            MouseUp?.Invoke(this, point);
        }

        private void OnMouseDown(DrawingPoint point)
        {
            MouseDown?.Invoke(this, point);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // Only an explicit Dispose removes the hook; the finalizer path leaves it in
                // place.
                if (disposing)
                {
                    UnSubscribeGlobalHook();
                }
                disposedValue = true;
            }
        }

        ~GlobalMouseListener()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

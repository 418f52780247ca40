using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace BrariVo.Common.Win32
{
    /// <summary>
    /// Low-level keyboard hook (WH_KEYBOARD_LL) for GlobalKeyboardListener.
    /// </summary>
    public static class InterceptKeys
    {
        public delegate IntPtr LowLevelKeyboardProc(int nCode, UIntPtr wParam, IntPtr lParam);

        private const int WH_KEYBOARD_LL = 13;

        public const uint WM_KEYDOWN = 0x0100;
        public const uint WM_KEYUP = 0x0101;
        public const uint WM_SYSKEYDOWN = 0x0104;
        public const uint WM_SYSKEYUP = 0x0105;

        public enum KeyEvent : uint
        {
            WM_KEYDOWN = InterceptKeys.WM_KEYDOWN,
            WM_KEYUP = InterceptKeys.WM_KEYUP,
            WM_SYSKEYDOWN = InterceptKeys.WM_SYSKEYDOWN,
            WM_SYSKEYUP = InterceptKeys.WM_SYSKEYUP
        }

        /// <summary>
        /// Installs the hook for the whole desktop; the module handle is the current process's.
        /// </summary>
        public static IntPtr SetHook(LowLevelKeyboardProc proc)
        {
            using (Process curProcess = Process.GetCurrentProcess())
            using (ProcessModule curModule = curProcess.MainModule)
            {
                return SetWindowsHookEx(WH_KEYBOARD_LL, proc, GetModuleHandle(curModule.ModuleName), 0);
            }
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr SetWindowsHookEx(int idHook, LowLevelKeyboardProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, UIntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr GetModuleHandle(string lpModuleName);
    }
}

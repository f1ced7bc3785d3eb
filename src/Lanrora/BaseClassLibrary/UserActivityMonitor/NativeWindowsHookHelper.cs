/*
 * Declares the user32 and kernel32 imports used to install, chain and remove Windows hooks and to
 * read the calling thread's id; the hook classes reach them through a wrapper.
 */
using System;
using System.Runtime.InteropServices;

namespace Lanrora.BaseClassLibrary.UserActivityMonitor
{
    public class NativeWindowsHookHelper
    {
        public delegate IntPtr HookDelegate(int Code, IntPtr wParam, IntPtr lParam);

        [DllImport("User32.dll")]
        public static extern IntPtr CallNextHookEx(IntPtr hHook, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("User32.dll")]
        public static extern IntPtr UnhookWindowsHookEx(IntPtr hHook);

        [DllImport("User32.dll")]
        public static extern IntPtr SetWindowsHookEx(int idHook, HookDelegate lpfn, IntPtr hmod, int dwThreadId);

        [DllImport("Kernel32.Dll")]
        public static extern uint GetCurrentThreadId();
    }
}

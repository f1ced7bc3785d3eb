/*
 * Puts the native hook imports behind INativeWindowsHook, so KeyboardInput talks to an interface
 * it is handed rather than to user32 directly. NativeWindowsHook forwards each call unchanged and
 * returns the native result as is.
 */
using System;
using static Lanrora.BaseClassLibrary.UserActivityMonitor.NativeWindowsHookHelper;

namespace Lanrora.BaseClassLibrary.UserActivityMonitor
{
    public interface INativeWindowsHook
    {
        IntPtr CallNextHookExWrapper(IntPtr hHook, int nCode, IntPtr wParam, IntPtr lParam);
        IntPtr UnhookWindowsHookExWrapper(IntPtr hHook);
        IntPtr SetWindowsHookExWrapper(int idHook, HookDelegate lpfn, IntPtr hmod, int dwThreadId);
        uint GetCurrentThreadIdWrapper();

    }

    public class NativeWindowsHook : INativeWindowsHook
    {
        public IntPtr CallNextHookExWrapper(IntPtr hHook, int nCode, IntPtr wParam, IntPtr lParam)
        {
            return CallNextHookEx(hHook, nCode, wParam, lParam);
        }

        public IntPtr UnhookWindowsHookExWrapper(IntPtr hHook)
        {
            return UnhookWindowsHookEx(hHook);
        }

        /// <summary>
        /// Returns the hook handle from SetWindowsHookEx; KeyboardInput stores it and treats
        /// IntPtr.Zero as no hook to remove.
        /// </summary>
        public IntPtr SetWindowsHookExWrapper(int idHook, HookDelegate lpfn, IntPtr hmod, int dwThreadId)
        {
            return SetWindowsHookEx(idHook, lpfn, hmod, dwThreadId);
        }

        public uint GetCurrentThreadIdWrapper()
        {
            return GetCurrentThreadId();
        }
    }
}

/*
 * Installs a Windows mouse hook on one thread through an INativeWindowsHook. It raises Activity
 * for every mouse message the hook sees, then passes each message on down the hook chain. The
 * hook handle is set once in the constructor and is removed by Dispose, or by the finalizer if
 * Dispose is never called.
 */
using System;
using static Lanrora.BaseClassLibrary.UserActivityMonitor.NativeWindowsHookHelper;

namespace Lanrora.BaseClassLibrary.UserActivityMonitor
{
    public class MouseInput : IDisposable
    {
        /// <summary>
        /// Kept in a field so the delegate handed to native code stays reachable for as long as the
        /// hook is installed.
        /// </summary>
        private readonly HookDelegate mouseDelegate;

        private readonly IntPtr mouseHandle;
        private const int WH_MOUSE = 7;
        private bool disposed = false;
        private INativeWindowsHook _nativeWindows;

        public event EventHandler<EventArgs> Activity;

        public MouseInput(int id, INativeWindowsHook nativeWindows)
        {
            mouseDelegate = MouseHookDelegate;
            _nativeWindows = nativeWindows;
            mouseHandle = _nativeWindows.SetWindowsHookExWrapper(WH_MOUSE, mouseDelegate, IntPtr.Zero, id);
        }

        /// <summary>
        /// Mouse Hook Delegate
        /// </summary>
        private IntPtr MouseHookDelegate(int Code, IntPtr wParam, IntPtr lParam)
        {
            // Negative codes must go straight to the next hook without processing.
            if (Code >= 0)
            {
                Activity?.Invoke(this, new EventArgs());
            }
            return _nativeWindows.CallNextHookExWrapper(mouseHandle, Code, wParam, lParam);
        }

        //Uninstalling HOOK when user closes it
        public void Dispose()
        {
            Dispose(true);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (mouseHandle != IntPtr.Zero)
                {
                    _nativeWindows.UnhookWindowsHookExWrapper(mouseHandle);
                }
                disposed = true;
            }
        }

        ~MouseInput()
        {
            Dispose(false);
        }
    }
}

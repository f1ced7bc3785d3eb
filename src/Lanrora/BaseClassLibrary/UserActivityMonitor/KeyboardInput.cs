/*
 * Installs a Windows keyboard hook on one thread through an INativeWindowsHook. It raises Activity
 * for every keyboard message the hook sees, then passes each message on down the hook chain. The
 * hook handle is set once in the constructor and is removed by Dispose, or by the finalizer if
 * Dispose is never called.
 */
using System;
using static Lanrora.BaseClassLibrary.UserActivityMonitor.NativeWindowsHookHelper;

namespace Lanrora.BaseClassLibrary.UserActivityMonitor
{
    public class KeyboardInput : IDisposable
    {
        /// <summary>
        /// Kept in a field so the delegate handed to native code stays reachable for as long as the
        /// hook is installed.
        /// </summary>
        private readonly HookDelegate keyBoardDelegate;
       
        private readonly IntPtr keyBoardHandle;
        private const int WH_KEYBOARD = 2;
        private bool disposed = false;
        private INativeWindowsHook _nativeWindows;

        public event EventHandler<EventArgs> Activity;

        public KeyboardInput(int id, INativeWindowsHook nativeWindows)
        {
            keyBoardDelegate = KeyboardHookDelegate;
            _nativeWindows = nativeWindows;
            keyBoardHandle = _nativeWindows.SetWindowsHookExWrapper(WH_KEYBOARD, keyBoardDelegate, IntPtr.Zero, id);
        }

        /// <summary>
        /// Keyboard Hook Delegate
        /// </summary>
        private IntPtr KeyboardHookDelegate(int Code, IntPtr wParam, IntPtr lParam)
        {
            // Negative codes must go straight to the next hook without processing, so Activity is
            // raised only for codes of zero and up.
            if (Code < 0)
            {
                return _nativeWindows.CallNextHookExWrapper(keyBoardHandle, Code, wParam, lParam);
            }

            Activity?.Invoke(this, new EventArgs());
            return _nativeWindows.CallNextHookExWrapper(keyBoardHandle, Code, wParam, lParam);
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
                if (keyBoardHandle != IntPtr.Zero)
                {
                    _nativeWindows.UnhookWindowsHookExWrapper(keyBoardHandle);
                }
                disposed = true;
            }
        }

        ~KeyboardInput()
        {
            Dispose(false);
        }
    }
}

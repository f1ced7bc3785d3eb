/*
 * Polls for user activity every five seconds and calls the supplied handler at most once per
 * interval when keyboard or mouse input was seen on the thread that called Start. Input events
 * only set a flag; the timer handler clears the flag and reports it. Nothing is hooked unless the
 * constructor's enabled flag is true.
 */
using System;
using System.Timers;
using static Lanrora.BaseClassLibrary.UserActivityMonitor.NativeWindowsHookHelper;

namespace Lanrora.BaseClassLibrary.UserActivityMonitor
{
    public class UserActivityMonitor
    {
        const int Interval = 5000;
        private KeyboardInput keyboard = null;
        private MouseInput mouse = null;
        /// <summary>
        /// Static, so all monitors share one flag, and one monitor's timer can report and clear
        /// input seen by another monitor's hooks.
        /// </summary>
        private static bool userActivityDetected = false;
        private Timer activityMonitorTimer = null;
        private int processThreadId = 0;
        private readonly EventHandler onActivity;
        private readonly bool inactivityTimeoutSupport;

        public UserActivityMonitor(EventHandler eventHandler, bool enabled)
        {
            onActivity = eventHandler;
            inactivityTimeoutSupport = enabled;
            activityMonitorTimer = new System.Timers.Timer(Interval);
            activityMonitorTimer.Elapsed += OnActivityMonitorTimerElapsedHandler;
        }

        public void Start()
        {
            if (inactivityTimeoutSupport)
            {
                // The hooks are tied to this thread id, so Start must run on the thread whose
                // input should be watched.
                processThreadId = (int)GetCurrentThreadId();
                keyboard = new KeyboardInput(processThreadId, new NativeWindowsHook());
                keyboard.Activity += (sender, e) => { userActivityDetected = true; };

                mouse = new MouseInput(processThreadId, new NativeWindowsHook());
                mouse.Activity += (sender, e) => { userActivityDetected = true; };
                activityMonitorTimer.Enabled = true;
            }
        }

        private void OnActivityMonitorTimerElapsedHandler(object sender, ElapsedEventArgs e)
        {
            // Example: ten key presses in one five-second window yield a single onActivity call,
            // and the next window starts clear.
            if (userActivityDetected)
            {
                userActivityDetected = false;
                onActivity?.Invoke(this, e);
            }
        }

        public void Stop()
        {
            if(inactivityTimeoutSupport)
            {
                if (!activityMonitorTimer.Enabled)
                {
                    return;
                }
                keyboard?.Dispose();
                mouse?.Dispose();
                activityMonitorTimer.Enabled = false;
            }
        }
    }
}

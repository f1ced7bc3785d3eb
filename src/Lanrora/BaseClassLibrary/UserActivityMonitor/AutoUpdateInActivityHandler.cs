/*
 * Records in the current user's registry whether the user has been active within a timed window.
 * Each Reset restarts a timer and writes UserActivity as True once. When the timer elapses without
 * a Reset, it writes False and clears the written flag, so the next Reset writes True again. The
 * constructor also stores the window length under ActivityTimerCheckInMs.
 */
using Lanrora.BaseClassLibrary.Registry;
using System.Timers;
using Lanrora.Logger;

namespace Lanrora.BaseClassLibrary.UserActivityMonitor
{
    public class AutoUpdateInActivityHandler
    {
        private const string LanroraRegPath = @"Software\Obrotro\Lanrora";
        private const string RegUserActivity = "UserActivity";
        private const string RegActivityTimerCheck = "ActivityTimerCheckInMs";
        /// <summary>
        /// True while the registry already holds True, so repeated Reset calls only restart the
        /// timer. It stays false if the key is missing, so every Reset retries the write.
        /// </summary>
        private bool userActivityRegistryWritten = false;
        private readonly Timer timer;
        /// <summary>
        /// Static and shared by every instance. The constructor sets it from LiveRegistry.Static
        /// unless SetTestPremise ran first; after that call the given registry stays in use for the
        /// whole process.
        /// </summary>
        private static Lanrora.BaseClassLibrary.Registry.IRegistry registry = null;
        private static bool isTestInstance = false;

        // The method is specifically for Unit test case usage
        public static void SetTestPremise(Lanrora.BaseClassLibrary.Registry.IRegistry reg)
        {
            registry = reg;
            isTestInstance = true;
        }

        public AutoUpdateInActivityHandler(int intervalInMs)
        { 
            if(isTestInstance == false)
            {
                registry = LiveRegistry.Static;
            }
            // System.Timers.Timer repeats by default, so while no Reset comes, Elapsed rewrites
            // False once every interval on a pool thread.
            timer = new System.Timers.Timer(intervalInMs);
            timer.Elapsed += OnTimerElapsedHandler;
            timer.Enabled = true;
            using (IRegistryKey lanroraRegPath = registry.CurrentUser.OpenSubKey(LanroraRegPath, true))
            {
                if (lanroraRegPath != null)
                {
                    lanroraRegPath.SetValue(RegActivityTimerCheck, intervalInMs);
                    lanroraRegPath.Close();
                }
            }
        }

        private void OnTimerElapsedHandler(object sender, ElapsedEventArgs e)
        {
            Tracer.Misc.Trace("AutoUpdate InActivityHandler: Timer elapsed called");
            using (IRegistryKey lanroraRegPath = registry.CurrentUser.OpenSubKey(LanroraRegPath, true))
            {
                if (lanroraRegPath != null)
                {
                    lanroraRegPath.SetValue(RegUserActivity, bool.FalseString);
                    lanroraRegPath.Close();
                    userActivityRegistryWritten = false;
                }
            }
        }

        /// <summary>
        /// Example with 60000 ms: Reset at 0 s writes True, and Resets at 10 s and 50 s only
        /// restart the countdown. False is written at 110 s if no Reset follows.
        /// </summary>
        public void Reset()
        {
            timer.Stop();
            timer.Start();
            if (!userActivityRegistryWritten)
            {
                Tracer.Misc.Trace("AutoUpdate InActivityHandler: Writting User Activity info in registry");
                using (IRegistryKey lanroraRegPath = registry.CurrentUser.OpenSubKey(LanroraRegPath, true))
                {
                    if (lanroraRegPath != null)
                    {
                        lanroraRegPath.SetValue(RegUserActivity, bool.TrueString);
                        lanroraRegPath.Close();
                        userActivityRegistryWritten = true;
                    }
                }
            }

        }
    }
}

/*
 * Stand-in for the feature-flag service's client, which is not on this machine.
 * The performance-instrumentation flag comes from the environment variable
 * PERFORMANCE_INSTRUMENTATION_ENABLED ("true" turns it on; absent is off).
 */
using System;

namespace FeatureFlagDotNetHelper
{
    public class FeatureFlagDotNetHelper
    {
        private static readonly FeatureFlagDotNetHelper instance = new FeatureFlagDotNetHelper();
        private string key;

        public static FeatureFlagDotNetHelper GetFeatureFlagHelper()
        {
            return instance;
        }

        public void Init(string key)
        {
            this.key = key;
        }

        public bool isPerformanceInstrumentationEnabled()
        {
            return string.Equals(Environment.GetEnvironmentVariable("PERFORMANCE_INSTRUMENTATION_ENABLED"), "true", StringComparison.OrdinalIgnoreCase);
        }
    }
}

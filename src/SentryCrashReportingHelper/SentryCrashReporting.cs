using Sentry;

namespace SentryCrashReportingHelper
{
    /// <summary>
    /// Crash-reporting helper handing breadcrumbs on to the Sentry SDK
    /// </summary>
    public static class SentryCrashReporting
    {
        public enum BreadcrumbLevel
        {
            Info = (int)Sentry.BreadcrumbLevel.Info
        }

        public static void AddBreadCrumb(string message, string category, BreadcrumbLevel level)
        {
            SentrySdk.AddBreadcrumb(message, category, level: (Sentry.BreadcrumbLevel)level);
        }
    }
}

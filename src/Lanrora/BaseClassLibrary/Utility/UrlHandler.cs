namespace Lanrora.BaseClassLibrary.Utility
{
    public static class UrlHandler
    {
        /// <summary>
        /// The URL without its query and fragment, so that no token reaches a log
        /// </summary>
        public static string GetUrlForLogs(string url)
        {
            int end = url.IndexOfAny(new[] { '?', '#' });
            return end < 0 ? url : url.Substring(0, end);
        }
    }
}

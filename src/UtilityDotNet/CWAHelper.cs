using System;

namespace UtilityDotNet
{
    public class CWAHelper
    {
        /// <summary>
        /// Operating-system part of the User-Agent, such as "(Windows NT 10.0; Win64; x64)"
        /// </summary>
        public string GetDetailedWin32OSVersionForUserAgent()
        {
            OperatingSystem os = Environment.OSVersion;
            string name = os.Platform == PlatformID.Win32NT ? "Windows NT" : os.Platform.ToString();
            string architecture = Environment.Is64BitOperatingSystem ? "; Win64; x64" : "";
            return $"({name} {os.Version.Major}.{os.Version.Minor}{architecture})";
        }
    }
}

using System;
using System.Linq;
using System.Runtime.InteropServices;
using Lanrora.Logger;

namespace Lanrora.BaseClassLibrary.Net
{
    /// <summary>
    /// Contains Win32 API calls used in native methods
    /// </summary>
    public static class Win32ApiCalls
    {
        // To retrieve best network interface by its associated interface index 
        // and its IPv4 address from an IP address
        [DllImport("IpHlpApi.dll", CharSet = CharSet.Auto)]
        public static extern int GetBestInterface(UInt32 destAddr, out UInt32 bestIfIndex);

        // To determine which local interface will be used to reach a remote address
        // chiefly comes into play when machine has multiple adapters with multiple routes
        [DllImport("Iphlpapi", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int GetBestInterfaceEx(Byte[] socketAddress, out UInt32 pdwBestIfIndex);
    }
}

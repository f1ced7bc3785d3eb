/*
 * Finds the local IP address the machine would use to reach a store's host. GetBestAdapter
 * resolves the host through DNS and asks for the index of the best interface toward its first IPv4
 * address, or toward its first IPv6 address if it has none. GetClientIpAddress then finds the
 * enabled WMI network adapter with that index and returns one of its addresses. Any failure yields
 * an empty string.
 */
using System;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Sockets;


namespace Lanrora.BaseClassLibrary.Net
{
    public class HostIPAddr
    {
        private const int MaxMetric = int.MaxValue;

        /// <summary>
        /// Gets the client IP address.
        /// </summary>
        /// <param name="storeUrl">The store URL.</param>
        /// <returns>IP address</returns>
        public static string GetClientIpAddress(Uri storeUrl)
        {
            var ipAddress = string.Empty;
            try
            {
                var net = new ManagementClass("Win32_NetworkAdapterConfiguration");
                var moc = net.GetInstances();
                // uint.MaxValue marks "no adapter found"; a failure in GetBestAdapter returns the
                // empty string before any adapter is examined.
                var adapterIndex = uint.MaxValue;

                try
                {
                    adapterIndex = HostIPAddr.GetBestAdapter(storeUrl);
                }
                catch (Exception)
                {
                    return ipAddress;
                }

                if (adapterIndex < uint.MaxValue)
                {
                    foreach (ManagementBaseObject mo in moc)
                    {
                        // IPEnabled is tested first and && stops there, so the IPAddress of a
                        // disabled adapter is never read or cast.
                        if ((bool)mo["IPEnabled"] && adapterIndex == (uint)mo["InterfaceIndex"])
                        {
                            foreach (var ipAddr in (string[])(mo["IPAddress"]))
                            {
                                IPAddress address;
                                if (IPAddress.TryParse(ipAddr, out address))
                                {
                                    if (address.AddressFamily == AddressFamily.InterNetwork && !string.IsNullOrWhiteSpace(ipAddr))
                                    {
                                        //IPV4 address is preferred over IPV6. So pick the IPV4 from the list and break.
                                        ipAddress = ipAddr;
                                        break;
                                    }
                                    if (address.AddressFamily == AddressFamily.InterNetworkV6 && !string.IsNullOrWhiteSpace(ipAddr))
                                    {
                                        ipAddress = ipAddr;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Returns whatever had been chosen before the failure.
                return ipAddress;
            }
            return ipAddress;
        }

        public static uint GetBestAdapter(Uri storeUrl)
        {
            int rv = HostIPAddr.MaxMetric;
            uint bestAdapterIndex = uint.MaxValue;

            IPHostEntry hostEntry = Dns.GetHostEntry(storeUrl.Host);

            if (hostEntry == null)
            {
                throw new Exception("Could not find the HostEntry.");
            }

            // Only the first address of the chosen family is used, even when DNS returns several.
            IPAddress ipv4 = hostEntry.AddressList.FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork);
            if (ipv4 != null)
            {
                rv = Win32ApiCalls.GetBestInterface(BitConverter.ToUInt32(ipv4.GetAddressBytes(), 0), out bestAdapterIndex);
            }
            else
            {
                IPAddress ipv6 = hostEntry.AddressList.FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetworkV6);
                if (ipv6 != null)
                {
                    // The IPv6 address with port 0 is serialized into socket-address bytes, which
                    // are copied one by one because SocketAddress exposes only an indexer and
                    // Size.
                    IPEndPoint ipEndpoint = new IPEndPoint(ipv6, 0);
                    SocketAddress socketAddress = ipEndpoint.Serialize();
                    byte[] addressByteArray = new byte[socketAddress.Size];
                    for (int i = 0; i < addressByteArray.Length; i++)
                    {
                        addressByteArray[i] = socketAddress[i];
                    }

                    rv = Win32ApiCalls.GetBestInterfaceEx(addressByteArray, out bestAdapterIndex);
                }
                else
                {
                    throw new Exception("There is not a IPv4 or IPv6 address for store url.");
                }
            }

            // A non-zero status from either call becomes an exception, which GetClientIpAddress
            // turns into an empty result.
            if (rv != 0)
            {
                throw new Exception("Could not get the best interface for store url");
            }

            return bestAdapterIndex;
        }
    }
}

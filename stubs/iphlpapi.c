/*
 * Stand-in for GetBestInterface and GetBestInterfaceEx of Windows' iphlpapi.dll: the index of the
 * interface the kernel routes through toward an address (a UDP socket is connected toward it and
 * its local address looked up among the interfaces). 0 on success, an error code otherwise.
 */
#include <ifaddrs.h>
#include <net/if.h>
#include <netinet/in.h>
#include <stdint.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

#define ERROR_INVALID_PARAMETER 87
#define ERROR_NETWORK_UNREACHABLE 1231
#define AF_INET6_DOTNET 23

static int same_address(const struct sockaddr *a, const struct sockaddr *b)
{
    if (a->sa_family != b->sa_family)
        return 0;
    if (a->sa_family == AF_INET)
        return ((const struct sockaddr_in *)a)->sin_addr.s_addr == ((const struct sockaddr_in *)b)->sin_addr.s_addr;
    return !memcmp(&((const struct sockaddr_in6 *)a)->sin6_addr, &((const struct sockaddr_in6 *)b)->sin6_addr, 16);
}

static int best_interface(const struct sockaddr *destination, socklen_t length, uint32_t *index)
{
    struct sockaddr_storage local;
    socklen_t localLength = sizeof local;
    struct ifaddrs *interfaces, *entry;
    int result = ERROR_NETWORK_UNREACHABLE;
    int s = socket(destination->sa_family, SOCK_DGRAM, 0);
    if (s < 0)
        return result;
    if (!connect(s, destination, length) && !getsockname(s, (struct sockaddr *)&local, &localLength)
        && !getifaddrs(&interfaces)) {
        for (entry = interfaces; entry; entry = entry->ifa_next) {
            if (entry->ifa_addr && same_address(entry->ifa_addr, (struct sockaddr *)&local)) {
                *index = if_nametoindex(entry->ifa_name);
                result = 0;
                break;
            }
        }
        freeifaddrs(interfaces);
    }
    close(s);
    return result;
}

/* dwDestAddr: the IPv4 address bytes in network order, as .NET packs them into a UInt32 */
int GetBestInterface(uint32_t dwDestAddr, uint32_t *pdwBestIfIndex)
{
    struct sockaddr_in destination = { .sin_family = AF_INET, .sin_port = htons(9) };
    destination.sin_addr.s_addr = dwDestAddr;
    return best_interface((struct sockaddr *)&destination, sizeof destination, pdwBestIfIndex);
}

/* pDestAddr: an IPv6 socket address as .NET's SocketAddress serializes it: the family (2 bytes,
 * little-endian), the port, the flow information, the 16 address bytes and the scope id */
int GetBestInterfaceEx(const uint8_t *pDestAddr, uint32_t *pdwBestIfIndex)
{
    struct sockaddr_in6 destination = { .sin6_family = AF_INET6, .sin6_port = htons(9) };
    if (!pDestAddr || (pDestAddr[0] | pDestAddr[1] << 8) != AF_INET6_DOTNET)
        return ERROR_INVALID_PARAMETER;
    memcpy(&destination.sin6_addr, pDestAddr + 8, 16);
    memcpy(&destination.sin6_scope_id, pDestAddr + 24, 4);
    return best_interface((struct sockaddr *)&destination, sizeof destination, pdwBestIfIndex);
}

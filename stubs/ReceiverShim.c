/*
 * Stand-in for the Receiver's ReceiverShim.dll. The Receiver is a host program that is not on this
 * machine: each call appends one line naming itself and its arguments to the file named by the
 * environment variable RECEIVER_SHIM_LOG (standard error when it is unset) and returns true.
 */
#include <stdarg.h>
#include <stdio.h>
#include "utf16.h"

static int log_call(const char *format, ...)
{
    const char *path = getenv("RECEIVER_SHIM_LOG");
    FILE *log = path ? fopen(path, "a") : stderr;
    va_list args;
    if (!log)
        return 1;
    va_start(args, format);
    vfprintf(log, format, args);
    va_end(args);
    fputc('\n', log);
    if (log != stderr)
        fclose(log);
    return 1;
}

int ConfigureCR(const uint16_t *URL, int option, int windowHandle)
{
    char *url = u16_to_utf8(URL);
    log_call("ConfigureCR %s %d %d", url ? url : "", option, windowHandle);
    free(url);
    return 1;
}

int TrustAccount(const uint16_t *accIdll, int option)
{
    char *account = u16_to_utf8(accIdll);
    log_call("TrustAccount %s %d", account ? account : "", option);
    free(account);
    return 1;
}

int SendNotificationToClients(void)
{
    return log_call("SendNotificationToClients");
}

int CancelConfigureCR(void)
{
    return log_call("CancelConfigureCR");
}

/*
 * Stand-in for Windows' kernel32.dll: the calling thread's id, and LoadLibrary/GetProcAddress over
 * dlopen/dlsym, reading '\' as '/' since the library builds Windows paths.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/syscall.h>
#include <unistd.h>

uint32_t GetCurrentThreadId(void)
{
    return (uint32_t)syscall(SYS_gettid);
}

void *LoadLibrary(const char *lpFileName)
{
    if (!lpFileName)
        return NULL;
    char *path = strdup(lpFileName);
    for (char *p = path; *p; p++) {
        if (*p == '\\')
            *p = '/';
    }
    void *module = dlopen(path, RTLD_NOW);
    free(path);
    return module;
}

void *GetProcAddress(void *hModule, const char *procName)
{
    return hModule ? dlsym(hModule, procName) : NULL;
}

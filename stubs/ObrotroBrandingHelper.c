/*
 * Stand-in for the installed product's ObrotroBrandingHelper.dll: the brand name, help URL and
 * rebranding type come from Branding.txt beside it, as an installation carries its branding
 * (lines BrandName=..., HelpURL=..., RebrandingType=...). A missing value leaves the buffer empty;
 * the rebranding type is then 2 (none).
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include "utf16.h"

#define BRANDING_TYPE_NONE 2

static int read_value(const char *name, char *value, size_t size)
{
    Dl_info module;
    char path[4096], line[2048];
    size_t length = strlen(name);
    int found = 0;
    if (!dladdr((void *)read_value, &module) || !module.dli_fname)
        return 0;
    snprintf(path, sizeof path, "%s", module.dli_fname);
    char *folderEnd = strrchr(path, '/');
    snprintf(folderEnd ? folderEnd + 1 : path, sizeof path - (folderEnd ? folderEnd + 1 - path : 0), "Branding.txt");
    FILE *file = fopen(path, "r");
    while (file && !found && fgets(line, sizeof line, file)) {
        if (!strncmp(line, name, length) && line[length] == '=') {
            line[strcspn(line, "\r\n")] = 0;
            snprintf(value, size, "%s", line + length + 1);
            found = 1;
        }
    }
    if (file)
        fclose(file);
    return found;
}

static int copy_value(const char *name, uint16_t *buffer, int size)
{
    char value[2048];
    if (size > 0)
        buffer[0] = 0;
    if (!read_value(name, value, sizeof value))
        return 0;
    utf8_to_u16(value, buffer, size);
    return 1;
}

int GetBrandName(uint16_t *pstrAvailableWorkspaceName, int iWorkspaceNameBuffSize, int iBrandingModule)
{
    return copy_value("BrandName", pstrAvailableWorkspaceName, iWorkspaceNameBuffSize);
}

int GetHelpURL(uint16_t *pstrAvailableHelpUrl, int iHelpURLBuffSize)
{
    return copy_value("HelpURL", pstrAvailableHelpUrl, iHelpURLBuffSize);
}

int GetRebrandingType(void)
{
    char value[16];
    return read_value("RebrandingType", value, sizeof value) ? atoi(value) : BRANDING_TYPE_NONE;
}

/*
 * Stand-in for the maker's CLStorageHelperShim.dll: the connection-lease store in plain files.
 * An item lives at root/userId/storeGuid/relativePath/fileName, a metadata value of it at
 * root/userId/storeGuid/relativePath/fileName.metadata/keyName. File data is UTF-16 for the caller
 * and UTF-8 on disk; metadata is kept as it is passed. Strings handed out are malloc'ed.
 */
#define _GNU_SOURCE
#include <dirent.h>
#include <ftw.h>
#include <stdbool.h>
#include <stdio.h>
#include <sys/stat.h>
#include <unistd.h>
#include "utf16.h"

static char *root = NULL;

#define TEXT(s) ((s) ? (s) : "")

/* Folds '\' to '/', drops repeated and trailing separators */
static char *tidy(char *path)
{
    char *read = path, *write = path;
    for (; *read; read++) {
        char c = *read == '\\' ? '/' : *read;
        if (c != '/' || write == path || write[-1] != '/')
            *write++ = c;
    }
    if (write > path + 1 && write[-1] == '/')
        write--;
    *write = 0;
    return path;
}

static char *item_path(const char *userId, const char *storeGuid, const char *relativePath, const char *name,
    const char *metadataKey)
{
    char *path;
    if (asprintf(&path, "%s/%s/%s/%s/%s%s%s", root ? root : ".", TEXT(userId), TEXT(storeGuid), TEXT(relativePath),
            TEXT(name), metadataKey ? ".metadata/" : "", TEXT(metadataKey)) < 0)
        return NULL;
    return tidy(path);
}

static bool write_file(char *path, const char *data)
{
    bool written = false;
    for (char *p = path + 1; *p; p++) {
        if (*p == '/') {
            *p = 0;
            mkdir(path, 0700);
            *p = '/';
        }
    }
    FILE *file = fopen(path, "wb");
    if (file)
        written = fputs(data, file) >= 0 && !fclose(file);
    free(path);
    return written;
}

static char *read_file(char *path)
{
    FILE *file = fopen(path, "rb");
    char *data = NULL;
    size_t size = 0;
    free(path);
    if (!file)
        return NULL;
    FILE *text = open_memstream(&data, &size);
    int c;
    while ((c = fgetc(file)) != EOF)
        fputc(c, text);
    fclose(text);
    fclose(file);
    return data;
}

/* Hands text out as a new UTF-16 string; returns its length in characters, 0 and NULL for none */
static int hand_out_u16(char *text, uint16_t **out)
{
    int length = 0;
    *out = text ? utf8_to_new_u16(text, &length) : NULL;
    free(text);
    return length;
}

static int remove_entry(const char *path, const struct stat *status, int flag, struct FTW *walk)
{
    return remove(path);
}

void ShimStorageLibInit(const uint16_t *rootFolder)
{
    free(root);
    root = u16_to_utf8(rootFolder);
}

bool ShimSaveFile(const char *userId, const char *storeGuid, const char *relativePath, const char *fileName,
    const uint16_t *fileData)
{
    char *data = u16_to_utf8(fileData);
    bool saved = write_file(item_path(userId, storeGuid, relativePath, fileName, NULL), TEXT(data));
    free(data);
    return saved;
}

int ShimGetFile(const char *userId, const char *storeGuid, const char *relativePath, const char *fileName,
    uint16_t **fileContent)
{
    return hand_out_u16(read_file(item_path(userId, storeGuid, relativePath, fileName, NULL)), fileContent);
}

/* The names of the files in the folder, separated by newlines; returns how many there are */
int ShimGetAllFiles(const char *userId, const char *storeGuid, const char *relativePath, uint16_t **fileList)
{
    char *folder = item_path(userId, storeGuid, relativePath, NULL, NULL), *names = NULL, *path;
    size_t size = 0;
    int count = 0;
    struct dirent *entry;
    struct stat status;
    DIR *directory = opendir(folder);
    FILE *list = open_memstream(&names, &size);
    while (directory && (entry = readdir(directory)) && asprintf(&path, "%s/%s", folder, entry->d_name) >= 0) {
        if (!stat(path, &status) && S_ISREG(status.st_mode))
            fprintf(list, count++ ? "\n%s" : "%s", entry->d_name);
        free(path);
    }
    fclose(list);
    if (directory)
        closedir(directory);
    free(folder);
    if (!count) {
        free(names);
        names = NULL;
    }
    hand_out_u16(names, fileList);
    return count;
}

bool ShimDeleteFile(const char *userId, const char *storeGuid, const char *relativePath, const char *fileName)
{
    char *path = item_path(userId, storeGuid, relativePath, fileName, NULL);
    bool deleted = !unlink(path);
    free(path);
    return deleted;
}

bool ShimDeleteFolder(const char *userId, const char *storeGuid, const char *relativePath)
{
    char *path = item_path(userId, storeGuid, relativePath, NULL, NULL);
    bool deleted = !nftw(path, remove_entry, 16, FTW_DEPTH | FTW_PHYS);
    free(path);
    return deleted;
}

int ShimGetMetadata(const char *userId, const char *storeGuid, const char *relativePath, const char *keyName,
    const char *fileName, char **metaDataStr)
{
    *metaDataStr = read_file(item_path(userId, storeGuid, relativePath, fileName, TEXT(keyName)));
    return *metaDataStr ? (int)strlen(*metaDataStr) : 0;
}

bool ShimDeleteMetadata(const char *userId, const char *storeGuid, const char *relativePath, const char *keyName,
    const char *fileName)
{
    char *path = item_path(userId, storeGuid, relativePath, fileName, TEXT(keyName));
    bool deleted = !unlink(path);
    free(path);
    return deleted;
}

bool ShimSaveMetadata(const char *userId, const char *storeGuid, const char *relativePath, const char *keyName,
    const char *metaData, const char *fileName)
{
    return write_file(item_path(userId, storeGuid, relativePath, fileName, TEXT(keyName)), TEXT(metaData));
}

int ShimGetCLFolderPath(const char *userId, const char *storeGuid, const char *relativePath, uint16_t **clFolderPath)
{
    char *path = item_path(userId, storeGuid, relativePath, NULL, NULL), *full = realpath(path, NULL);
    if (full) {
        free(path);
        path = full;
    }
    return hand_out_u16(path, clFolderPath);
}

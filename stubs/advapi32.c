/*
 * Stand-in for the credential functions of Windows' advapi32.dll (CredReadW, CredWriteW, CredFree)
 * over a small store kept in a file: the environment variable CREDENTIAL_STORE names it, by
 * default ~/.credential_store. One line a credential: its target, user name and password blob,
 * each as hex of its bytes.
 */
#define _GNU_SOURCE
#include <stdio.h>
#include "utf16.h"

typedef struct {
    uint32_t dwLowDateTime, dwHighDateTime;
} FILETIME;

typedef struct {
    uint32_t Flags, Type;
    uint16_t *TargetName, *Comment;
    FILETIME LastWritten;
    uint32_t CredentialBlobSize;
    uint8_t *CredentialBlob;
    uint32_t Persist, AttributeCount;
    void *Attributes;
    uint16_t *TargetAlias, *UserName;
} CREDENTIALW;

static char *store_path(void)
{
    const char *path = getenv("CREDENTIAL_STORE");
    char *result;
    if (path && *path)
        return strdup(path);
    if (asprintf(&result, "%s/.credential_store", getenv("HOME") ? getenv("HOME") : ".") < 0)
        return NULL;
    return result;
}

static char *to_hex(const void *data, size_t size)
{
    char *hex = malloc(size * 2 + 1);
    for (size_t i = 0; i < size; i++)
        sprintf(hex + i * 2, "%02x", ((const uint8_t *)data)[i]);
    hex[size * 2] = 0;
    return hex;
}

/* Decodes the hex digits up to the next tab or line end into out; returns the bytes written */
static size_t from_hex(const char *hex, uint8_t *out)
{
    size_t n = 0;
    unsigned int byte;
    while (sscanf(hex + n * 2, "%2x", &byte) == 1 && hex[n * 2] != '\t')
        out[n++] = (uint8_t)byte;
    return n;
}

int CredReadW(const uint16_t *TargetName, uint32_t Type, uint32_t Flags, CREDENTIALW **Credential)
{
    char *path = store_path(), *key = to_hex(TargetName, u16len(TargetName) * 2), *line = NULL;
    size_t capacity = 0, keyLength = strlen(key);
    FILE *store = path ? fopen(path, "r") : NULL;
    int found = 0;
    while (store && !found && getline(&line, &capacity, store) > 0) {
        char *user = line + keyLength + 1, *blob = strchr(user, '\t');
        if (strncmp(line, key, keyLength) || line[keyLength] != '\t' || !blob)
            continue;
        /* one block: the structure, then the target, the user name and the blob */
        size_t targetBytes = keyLength / 2 + 2, userBytes = (blob - user) / 2 + 2;
        CREDENTIALW *credential = calloc(1, sizeof(CREDENTIALW) + targetBytes + userBytes + strlen(blob) / 2);
        credential->Type = Type;
        credential->TargetName = (uint16_t *)(credential + 1);
        memcpy(credential->TargetName, TargetName, targetBytes - 2);
        credential->UserName = (uint16_t *)((uint8_t *)credential->TargetName + targetBytes);
        from_hex(user, (uint8_t *)credential->UserName);
        credential->CredentialBlob = (uint8_t *)credential->UserName + userBytes;
        credential->CredentialBlobSize = from_hex(blob + 1, credential->CredentialBlob);
        *Credential = credential;
        found = 1;
    }
    if (store)
        fclose(store);
    free(line);
    free(key);
    free(path);
    return found;
}

int CredWriteW(const CREDENTIALW *Credential, uint32_t Flags)
{
    char *path = store_path(), *temporary = NULL, *line = NULL;
    char *key = to_hex(Credential->TargetName, u16len(Credential->TargetName) * 2);
    char *user = to_hex(Credential->UserName, u16len(Credential->UserName) * 2);
    char *blob = to_hex(Credential->CredentialBlob, Credential->CredentialBlobSize);
    size_t capacity = 0, keyLength = strlen(key);
    int written = 0;
    if (path && asprintf(&temporary, "%s.new", path) >= 0) {
        FILE *store = fopen(path, "r"), *copy = fopen(temporary, "w");
        /* every other credential is kept; this target's line is replaced */
        while (copy && store && getline(&line, &capacity, store) > 0) {
            if (strncmp(line, key, keyLength) || line[keyLength] != '\t')
                fputs(line, copy);
        }
        if (store)
            fclose(store);
        if (copy) {
            fprintf(copy, "%s\t%s\t%s\n", key, user, blob);
            written = !fclose(copy) && !rename(temporary, path);
        }
    }
    free(line);
    free(temporary);
    free(blob);
    free(user);
    free(key);
    free(path);
    return written;
}

void CredFree(void *Buffer)
{
    free(Buffer);
}

/*
 * Stand-in for the maker's CryptoLibShim.dll: the client's RSA key pair (2048 bits, made with
 * OpenSSL's libcrypto the first time) kept in ~/.CryptoLibShim.pem so that it lasts across runs,
 * its public key handed out as a JSON web key whose kid is its RFC 7638 thumbprint.
 */
#define _GNU_SOURCE
#include <openssl/evp.h>
#include <openssl/pem.h>
#include <openssl/sha.h>
#include <pwd.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

static char *jwk = NULL;

static void key_path(char *path, size_t size)
{
    snprintf(path, size, "%s/.CryptoLibShim.pem", getenv("HOME") ? getenv("HOME") : ".");
}

static EVP_PKEY *load_or_create_key(void)
{
    char path[4096];
    EVP_PKEY *key = NULL;
    key_path(path, sizeof path);
    FILE *file = fopen(path, "r");
    if (file) {
        key = PEM_read_PrivateKey(file, NULL, NULL, NULL);
        fclose(file);
    }
    if (!key && (key = EVP_RSA_gen(2048)) && (file = fopen(path, "w"))) {
        chmod(path, 0600);
        PEM_write_PrivateKey(file, key, NULL, NULL, 0, NULL, NULL);
        fclose(file);
    }
    return key;
}

static char *base64url(const unsigned char *data, int size)
{
    char *text = malloc(4 * ((size + 2) / 3) + 1);
    int length = EVP_EncodeBlock((unsigned char *)text, data, size);
    while (length > 0 && text[length - 1] == '=')
        length--;
    text[length] = 0;
    for (char *p = text; *p; p++)
        *p = *p == '+' ? '-' : *p == '/' ? '_' : *p;
    return text;
}

static char *key_parameter(EVP_PKEY *key, const char *name)
{
    BIGNUM *number = NULL;
    if (!EVP_PKEY_get_bn_param(key, name, &number))
        return NULL;
    int size = BN_num_bytes(number);
    unsigned char *bytes = malloc(size);
    BN_bn2bin(number, bytes);
    char *text = base64url(bytes, size);
    free(bytes);
    BN_free(number);
    return text;
}

int GetPublicKey(char **keyInJwk, int *count)
{
    EVP_PKEY *key = load_or_create_key();
    char *n = key ? key_parameter(key, "n") : NULL, *e = key ? key_parameter(key, "e") : NULL, *members = NULL;
    int made = 0;
    if (n && e && asprintf(&members, "{\"e\":\"%s\",\"kty\":\"RSA\",\"n\":\"%s\"}", e, n) >= 0) {
        unsigned char digest[SHA256_DIGEST_LENGTH];
        SHA256((unsigned char *)members, strlen(members), digest);
        char *kid = base64url(digest, sizeof digest);
        struct passwd *user = getpwuid(getuid());
        free(jwk);
        made = asprintf(&jwk, "{\"owningEntity\":\"%s\",\"kty\":\"RSA\",\"n\":\"%s\",\"e\":\"%s\",\"alg\":\"RS256\",\"kid\":\"%s\"}",
                   user ? user->pw_name : "", n, e, kid) >= 0;
        if (made) {
            *keyInJwk = jwk;
            *count = (int)strlen(jwk);
        } else {
            jwk = NULL;
        }
        free(kid);
    }
    free(members);
    free(e);
    free(n);
    EVP_PKEY_free(key);
    return made;
}

int DeleteCKeyPair(void)
{
    char path[4096];
    key_path(path, sizeof path);
    return !unlink(path);
}

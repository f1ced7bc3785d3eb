/*
 * UTF-16 helpers shared by the native stand-ins: Mono hands LPWStr strings over as UTF-16.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

static inline size_t u16len(const uint16_t *s)
{
    size_t n = 0;
    while (s && s[n])
        n++;
    return n;
}

/* A malloc'ed UTF-8 copy of a UTF-16 string; NULL for NULL. */
static inline char *u16_to_utf8(const uint16_t *s)
{
    if (!s)
        return NULL;
    size_t n = u16len(s);
    char *out = malloc(n * 3 + 1), *p = out;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) {
            *p++ = c;
        } else if (c < 0x800) {
            *p++ = 0xC0 | c >> 6;
            *p++ = 0x80 | (c & 0x3F);
        } else if (c < 0x10000) {
            *p++ = 0xE0 | c >> 12;
            *p++ = 0x80 | (c >> 6 & 0x3F);
            *p++ = 0x80 | (c & 0x3F);
        } else {
            *p++ = 0xF0 | c >> 18;
            *p++ = 0x80 | (c >> 12 & 0x3F);
            *p++ = 0x80 | (c >> 6 & 0x3F);
            *p++ = 0x80 | (c & 0x3F);
        }
    }
    *p = 0;
    return out;
}

/* Writes UTF-8 text as UTF-16 into out, at most max units with the terminator; returns the units written. */
static inline size_t utf8_to_u16(const char *s, uint16_t *out, size_t max)
{
    const unsigned char *p = (const unsigned char *)s;
    size_t n = 0;
    while (*p && n + 1 < max) {
        uint32_t c = *p++;
        int extra = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (extra)
            c &= 0x3F >> extra;
        while (extra-- > 0 && (*p & 0xC0) == 0x80)
            c = c << 6 | (*p++ & 0x3F);
        if (c >= 0x10000) {
            if (n + 2 >= max)
                break;
            c -= 0x10000;
            out[n++] = 0xD800 | c >> 10;
            out[n++] = 0xDC00 | (c & 0x3FF);
        } else {
            out[n++] = c;
        }
    }
    if (max)
        out[n] = 0;
    return n;
}

/* A malloc'ed UTF-16 copy of UTF-8 text; its length in units goes to *length. */
static inline uint16_t *utf8_to_new_u16(const char *s, int *length)
{
    size_t max = strlen(s) + 1;
    uint16_t *out = malloc(max * sizeof(uint16_t));
    *length = (int)utf8_to_u16(s, out, max);
    return out;
}

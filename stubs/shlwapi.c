/*
 * Stand-in for PathCanonicalizeW of Windows' shlwapi.dll: removes "." and "name/.." segments,
 * with '/' and '\' both separators, into the caller's MAX_PATH buffer.
 */
#include "utf16.h"

#define MAX_PATH 260

static int is_separator(uint16_t c)
{
    return c == '/' || c == '\\';
}

int PathCanonicalizeW(uint16_t *dst, const uint16_t *src)
{
    uint16_t out[MAX_PATH];
    size_t starts[MAX_PATH], depth = 0, length = 0, i = 0;
    if (!dst || !src)
        return 0;
    while (src[i]) {
        size_t end = i;
        while (src[end] && !is_separator(src[end]))
            end++;
        size_t segment = end - i, separator = src[end] != 0;
        int dot = segment == 1 && src[i] == '.';
        int dotdot = segment == 2 && src[i] == '.' && src[i + 1] == '.';
        if (dotdot && depth > 0) {
            length = starts[--depth];
        } else if (!dot) {
            if (length + segment + separator >= MAX_PATH)
                return 0;
            if (segment && !dotdot)
                starts[depth++] = length;
            memcpy(out + length, src + i, (segment + separator) * sizeof(uint16_t));
            length += segment + separator;
        }
        i = end + separator;
    }
    out[length] = 0;
    memcpy(dst, out, (length + 1) * sizeof(uint16_t));
    return 1;
}

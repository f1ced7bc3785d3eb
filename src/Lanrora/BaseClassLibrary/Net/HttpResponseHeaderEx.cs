/*
 * Turns HttpResponseHeader values into header names as written in HTTP. Names containing a hyphen
 * come from the map below, and every other value falls back to its enum name, so Date gives "Date"
 * and Server gives "Server".
 */
using System.Net;
using System.Collections.Generic;

namespace Lanrora.BaseClassLibrary.Net
{
    /**
     * @brief Implement HttpResponseHeader to string in HTTP header style.
     */
    public static class HttpResponseHeaderEx
    {
        /* cannot be verbatim because they contain characters invalid for an identifier. */
        static readonly Dictionary<HttpResponseHeader, string> nonVerbatimHeadersMap = new Dictionary<HttpResponseHeader, string>
        {
            { HttpResponseHeader.CacheControl, @"Cache-Control" },
            { HttpResponseHeader.KeepAlive, "Keep-Alive" },
            { HttpResponseHeader.TransferEncoding, "Transfer-Encoding" },
            { HttpResponseHeader.ContentLength, "Content-Length" },
            { HttpResponseHeader.ContentType, "Content-Type" },
            { HttpResponseHeader.ContentEncoding, "Content-Encoding" },
            { HttpResponseHeader.ContentLocation, "Content-Location" },
            { HttpResponseHeader.ContentLanguage, "Content-Language" },
            { HttpResponseHeader.ContentMd5, "Content-MD5" },
            { HttpResponseHeader.ContentRange, "Content-Range" },
            { HttpResponseHeader.LastModified, "Last-Modified" },
            { HttpResponseHeader.AcceptRanges, "Accept-Ranges" },
            { HttpResponseHeader.ProxyAuthenticate, "Proxy-Authenticate" },
            { HttpResponseHeader.RetryAfter, "Retry-After" },
            { HttpResponseHeader.SetCookie, "Set-Cookie" },
            { HttpResponseHeader.WwwAuthenticate, "WWW-Authenticate" }
        };

        /**
         * @brief Converts the header to its name as written in HTTP.
         */
        public static string ToHttpString(this HttpResponseHeader header)
        {
            // Enum names drop the hyphen, so CacheControl would print as "CacheControl". A value
            // found in the map gets its written form instead, "Cache-Control", and ContentMd5 gets
            // "Content-MD5".
            if (!nonVerbatimHeadersMap.ContainsKey(header))
            {
                return header.ToString();
            }

            // The map also fixes casing, so WwwAuthenticate becomes "WWW-Authenticate".
            return nonVerbatimHeadersMap[header];
        }
    }
}

/*
 * Constants for HTTP fetch: camel-case key names for request and response fields, HTTP header
 * names with one header value, and integer error codes.
 */
using System;
using System.Security.Cryptography;
using Lanrora.Logger;

namespace Lanrora.BaseClassLibrary.Net
{
    /// <summary>
    /// Constants for HTTP Fetch
    /// </summary>
    public static class HTTPFetchConstants
    {
        public const string Url = "url";
        public const string Method = "method";
        public const string Body = "body";
        public const string Headers = "headers";
        /// <summary>
        /// Header names use standard HTTP spelling, unlike the camel-case field keys.
        /// </summary>
        public const string ContentType = "Content-Type";
        public const string UserAgent = "User-Agent";
        public const string StatusCode = "statusCode";
        public const string ErrorResponse = "Invalid input";
        public const string ConnectionValue = "Keep-Alive";
        public const string Connection = "Connection";
        public const string Id = "id";
        public const string BasicLanroraSupportedVersion = "";
        public const string ErrorDescription = "errorDescription";
        public const string ErrorCode = "errorCode";
        /// <summary>
        /// Distinct codes, 1000 and 1001, let callers tell a general exception from a send failure.
        /// </summary>
        public const int HTTPFetchExceptionCode = 1000;
        public const int HTTPFetchSendFailure = 1001;
    }
}

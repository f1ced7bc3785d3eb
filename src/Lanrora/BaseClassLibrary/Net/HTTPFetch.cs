/*
 * Runs HTTP requests described by JSON strings over one process-wide HttpClient and returns
 * results as dictionaries holding either statusCode, body and headers, or errorCode and
 * errorDescription. Fetch deserializes the request, builds an HttpRequestMessage with the caller's
 * headers plus fixed User-Agent and Connection headers, and sends clones of it so the same message
 * can be resent. When the proxy answers 407, Fetch rebuilds the shared client and handler with
 * credentials found for the proxy host, possibly after asking ProxyAuthManager to prompt, and
 * retries. CleanUpHttpClient must run before InstantiateHttpClient whenever credentials change,
 * since an existing handler is kept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Text;
using System.Web.Script.Serialization;
using System.Linq;
using UtilityDotNet;
using Lanrora.Logger;
using Lanrora.BaseClassLibrary.Utility;
using Lanrora.BaseClassLibrary.Utility.CredentialManagement;
using SentryCrashReportingHelper;

namespace Lanrora.BaseClassLibrary.Net
{
    public static class HTTPFetch
    {
        /* Cleans HTTP Client on timeout */
        public static void CleanUpHttpClient()
        {
            // In a test instance the shared client and handler stay in place, so whatever a test
            // installed survives the retries in Fetch.
            if (IsTestInstance)
            {
                return;
            }

            // The client was built with disposeHandler set to true, so this also disposes the
            // handler. Both fields are then nulled so the next InstantiateHttpClient builds fresh
            // ones with the credentials it is given.
            httpClient.Dispose();
            httpClientHandler = null;
            httpClient = null;
        }

        /* Instantiates only one client per process as requested by Microsoft */
        private static void InstantiateHttpClient(ICredentials credentials)
        {
            // Credentials take effect only when the handler is created here. If a handler already
            // exists the argument is ignored, which is why Fetch calls CleanUpHttpClient first
            // when it switches credentials.
            if (httpClientHandler == null)
            {
                // Cookies and redirects are off, so a 3xx response comes back to the caller as is
                // and no cookie state is kept across requests on the shared client.
                httpClientHandler = new HttpClientHandler()
                {
                    UseCookies = false,
                    AllowAutoRedirect = false,
                    DefaultProxyCredentials = credentials
                };
            }

            if (httpClientHandler != null && httpClient == null)
            {
                httpClient = new HttpClient(httpClientHandler, true);     //dispose handler along with HttpClient
            }
        }

        public static NetworkCredential GetCredentials(Uri hostURL)
        {
            // Asks the system proxy settings which proxy serves hostURL and uses that proxy's host
            // name as the key into the credential store. The first match is returned, or null when
            // none is stored.
            string proxyName = WebRequest.GetSystemWebProxy().GetProxy(hostURL).Host;
            return CredentialManager.Find(proxyName).FirstOrDefault();
        }

        /* Converts object in dictionary format; returns empty dictionary in case of errors */
        private static Dictionary<string, object> ConvertToDictionary(object headerObject)
        {
            // Only a Dictionary<string, object>, which JavaScriptSerializer produces for a JSON
            // object, is accepted. Any other headers value, such as a JSON array, yields an empty
            // dictionary.
            if (headerObject == null || !typeof(Dictionary<string, object>).IsAssignableFrom(headerObject.GetType()))
                return new Dictionary<string, object>();

            // The copy compares keys case-insensitively, so a caller header named "content-type"
            // is still found by the later lookup of "Content-Type" in Fetch.
            return new Dictionary<string, object>((Dictionary<string, object>)headerObject, StringComparer.OrdinalIgnoreCase);
        }

        /* Parses the response to get headers */
        public static Dictionary<string, string> ParseResponseHeaders(HttpResponseMessage responseMessage)
        {
            // Each header keeps only its first value; for example, two Set-Cookie values "a=1" and
            // "b=2" yield just "a=1".
            Dictionary<string, string> responseHeaders = new Dictionary<string, string>();
            try
            {
                foreach (var responseHeader in responseMessage.Headers)
                {
                    // Add throws if a name appears in both the response headers and the content
                    // headers; the catch then logs it, and the headers gathered so far are
                    // returned.
                    responseHeaders.Add(responseHeader.Key, responseHeader.Value.FirstOrDefault());
                }

                foreach (var contentHeader in responseMessage.Content.Headers)
                {
                    responseHeaders.Add(contentHeader.Key, contentHeader.Value.FirstOrDefault());
                }
            }
            catch (Exception ex)
            {
                Tracer.BaseClassLibrary.Trace("Exception in parsing response into dictionary{0}", ex.Message);
            }
            return responseHeaders;
        }

        /* Adds Obrotro specific headers to the request and adds headers to header collection */
        public static void AddHeaders(ref Dictionary<string, object> packedHeaders, ref HttpRequestHeaders requestHeaders)
        {
            // With no header collection to fill, nothing is added, not even the fixed headers
            // below.
            if (requestHeaders == null)
                return;

            foreach (var header in packedHeaders)
            {
                try
                {
                    // Content-Type is skipped because HttpRequestHeaders rejects content headers;
                    // Fetch puts it on the StringContent instead.
                    if (!string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                        requestHeaders.Add(header.Key, header.Value.ToString());
                }
                catch (FormatException) { } // Continues to the next item if specific exception of invalid header format occurs
            }

            /* Obrotro specific Headers */
            CWAHelper CWAHelperObj = new CWAHelper();
            // The fixed User-Agent carries Version in two places around the detailed Windows
            // version. Add appends to a User-Agent the caller already supplied rather than
            // replacing it.
            string receiverUA = "ObrotroReceiver/" + Version + " " /* Version of the receiver */
                                            + CWAHelperObj.GetDetailedWin32OSVersionForUserAgent() /* Windows OS version */
                                            + " SelfService/" + Version + " (Release) X1Class CWACapable";
            requestHeaders.Add("User-Agent", receiverUA);
            requestHeaders.Add("Connection", "Keep-Alive");
        }

        /* Main Function to handle Async HTTP Server Call */
        public static async Task<Dictionary<string, object>> Fetch(String InputJson)
        {
            String responseBody       = string.Empty;
            HttpResponseMessage Response = null;

            object pStatusCode;
            Dictionary<string, string>              ResponseHeaders;

            /*
            Deserializes the input that is serialized by CEFSharedResourceHandler
           [Note: ASPJSON deserializer library has known compatibility issues with CEF]
            */
            JavaScriptSerializer js = new JavaScriptSerializer();
            Dictionary<string, object> request;

            try
            {
                // Malformed JSON and a non-object top level both end up here. The generic
                // exception escapes to the caller because this runs before the outer try.
                request = (Dictionary<string, object>)js.DeserializeObject(InputJson);
            }
            catch (Exception)
            {
                throw new Exception("Invalid input");
            }

            /* Deserializes the Input dictionary for key/value pairs as required for client call */
            request.TryGetValue("url", out object hostURL);
            // Missing keys leave their variables null; url and method are checked just below,
            // while body, headers and id stay optional.
            request.TryGetValue("method", out object method);
            request.TryGetValue("body", out object body);
            request.TryGetValue("headers", out object headers);
            request.TryGetValue("id", out object id);

            /* Converting to a Dictionary */
            Dictionary<string, object> requestHeaders = ConvertToDictionary(headers);

            /* Raise an exception for mandatory values as required for http request*/
            if (hostURL == null || method == null)
            {
                Tracer.BaseClassLibrary.Error("HTTPFetch.Fetch - Raising exception due to missing parameter(s)");
                // This is thrown rather than returned as an error dictionary, like the other input
                // checks before the outer try.
                throw new Exception("Invalid input");
            }

            // hostUri is used only to find the proxy for credential lookups; a malformed url
            // throws here, also outside the outer try.
            var hostUri = new Uri(hostURL.ToString());

            /* Instatiating an HTTP client with Current Logon Credentials */
            InstantiateHttpClient(CredentialCache.DefaultNetworkCredentials);
            // The message starts as GET only so its headers can be filled. The input method
            // replaces it below, and an invalid method string throws into the outer catch.
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, hostURL.ToString());
            var requestMessageHeaders = requestMessage.Headers;

            /* Adding headers to HTTP Request */
            AddHeaders(ref requestHeaders, ref requestMessageHeaders);

            /* Method */
            try
            {
                requestMessage.Method = new HttpMethod((string)method);

                /* Adding Body and Content Type Header; Body is requested for Method Post and Put */
                if (requestMessage.Method == HttpMethod.Post || requestMessage.Method == HttpMethod.Put)
                {
                    // Content is built only for POST or PUT with a non-blank body and a
                    // Content-Type header; a POST without Content-Type is sent with no body.
                    if (body != null && requestHeaders.TryGetValue("Content-Type", out object contentType) && !string.IsNullOrWhiteSpace(body.ToString()))
                    {
                        MediaTypeHeaderValue.TryParse(contentType.ToString(), out MediaTypeHeaderValue mediaTypeHeader);
                        // The charset parameter picks the encoding: "application/json;
                        // charset=utf-16" gives UTF-16 and media type "application/json". Without
                        // a charset, null is passed and StringContent uses its default.
                        Encoding codePage = (mediaTypeHeader?.CharSet != null) ? System.Text.Encoding.GetEncoding(mediaTypeHeader.CharSet) : null;
                        requestMessage.Content = new StringContent(body.ToString(), codePage, mediaTypeHeader?.MediaType);
                    }
                }

                // Sending a clone keeps requestMessage and its content intact for the retries
                // below.
                try
                {
                    // Body contains response including Status Code and Headers upon success
                    Response = await httpClient.SendAsync(CloneRequestMessage(requestMessage));
                }
                catch (Exception ex)
                {
                    /* Proxy Auth Error */
                    if (IsExceptionProxyAuthRequired(ex))
                    {
                        Tracer.BaseClassLibrary.Trace("Retry Logic in case of Proxy Authentication Failure");

                        // Stored credentials are tried first only when a prompt is reported as
                        // required; otherwise control goes straight to the retry below, using
                        // whatever credentials the lookup finds.
                        if (await ProxyAuthManager.IsProxyAuthPromptRequired())
                        {
                            try
                            {
                                NetworkCredential credentials = GetCredentials(hostUri);
                                // A blank user name or password counts as no credentials.
                                // Rethrowing the original 407 sends it to the catch below, which
                                // asks for a prompt.
                                if (string.IsNullOrWhiteSpace(credentials.UserName) || string.IsNullOrWhiteSpace(credentials.Password))
                                {
                                    // No credentials found
                                    throw ex;
                                }

                                // The client is rebuilt because credentials reach only a newly
                                // created handler.
                                CleanUpHttpClient();
                                InstantiateHttpClient(credentials);
                                Response = await httpClient.SendAsync(CloneRequestMessage(requestMessage));

                                // Success with stored credentials
                                ProxyAuthManager.SetProxyAuthState(ProxyAuthState.Unlocked);
                            }
                            catch (Exception e)
                            {
                                // A second 407 asks ProxyAuthManager to prompt for the proxy, and
                                // a cancelled prompt ends the request through the outer catch. Any
                                // other failure here is swallowed, and the retry below runs.
                                if (IsExceptionProxyAuthRequired(e))
                                {
                                    string proxyName = WebRequest.GetSystemWebProxy().GetProxy(hostUri).Host;
                                    ProxyAuthManager.ProxyAuthenticationRequest(proxyName);

                                    if (Lanrora.BaseClassLibrary.Utility.ProxyAuthManager.proxyAuthState == ProxyAuthState.Cancelled)
                                    {
                                        throw e;
                                    }
                                }
                            }
                        }

                        // Retry with cached credentials, unless the stored credentials already succeeded
                        if (Response == null)
                        {
                            // This looks the credentials up again so that ones stored by a prompt
                            // are used; a failure of this send goes to the outer catch.
                            CleanUpHttpClient();
                            InstantiateHttpClient(GetCredentials(hostUri));
                            Response = await httpClient.SendAsync(CloneRequestMessage(requestMessage));
                        }
                    }
                    else if (IsHttpFetchSendFailure(ex))
                    {
                        // Not a proxy issue
                        // Swallow the original exception and do not store it later to avoid sentry incident, the backend will log this in Sentry instead.

                        return new Dictionary<string, object>
                        {
                            { "errorCode", HTTPFetchConstants.HTTPFetchSendFailure },
                            { "errorDescription", ex.Message }
                        };
                    }
                    else
                    {
                        // Not a proxy issue and not web exception, store it later and also log it in Sentry.
                        throw ex;
                    }
                }

                // Reading response body; 
                if (id == null || string.IsNullOrWhiteSpace(id.ToString()))
                {
                    // Without an id the body is read as text. With a non-blank id it is read as
                    // bytes and Base64-encoded, so bytes 0x01 0x02 become "AQI=".
                    responseBody = await Response.Content.ReadAsStringAsync();
                }
                else
                {
                    // Binary data; convert to Base64 string
                    responseBody = Convert.ToBase64String(await (Response.Content.ReadAsByteArrayAsync()));
                }

                // Response headers
                pStatusCode = (int)Response.StatusCode;
                ResponseHeaders = ParseResponseHeaders(Response);
            }
            catch (Exception e)
            {
                // Any exception raised inside the try, including rethrown send errors and a
                // cancelled proxy prompt, becomes an error dictionary here instead of reaching the
                // caller.
                Tracer.BaseClassLibrary.Error("HTTPFetch.Fetch - Exception with message {0}", e.Message);
                Tracer.BaseClassLibrary.Error("HTTPFetch.Fetch - Exception with InnerException {0}", e.InnerException);
                SentryCrashReporting.AddBreadCrumb("HTTP Fetch Exception - " + e.Message
                                                       + " Inner" + $"excpetion - {e.InnerException}", "SelfService", SentryCrashReporting.BreadcrumbLevel.Info);

                return new Dictionary<string, object>
                {
                    { "errorCode", HTTPFetchConstants.HTTPFetchExceptionCode },
                    { "errorDescription", e.Message }
                };
            }

            Tracer.BaseClassLibrary.Trace("Response Code is {0} for url {1} with Id {2}", pStatusCode.ToString(), Utility.UrlHandler.GetUrlForLogs(hostURL.ToString()), id?.ToString());
            // statusCode holds the numeric status, such as 404. Non-success statuses arrive here
            // too, because SendAsync throws only when no response is received.
            return new Dictionary<string, object>
            {
                { "statusCode", pStatusCode },
                { "body", responseBody },
                { "headers", ResponseHeaders }
            };
        }

        // As SendAsync sets the Request Property for ResponseMessage
        // Refer to https://social.msdn.microsoft.com/Forums/vstudio/en-US/f23a51a9-cf5c-47aa-9d0f-818a14b249ee/cannot-access-a-disposed-object-with-httpclient?forum=async to await
        private static HttpRequestMessage CloneRequestMessage(HttpRequestMessage requestMessage)
        {
            // Method, URI, version, content, content headers, properties and request headers are
            // copied; headers use TryAddWithoutValidation so values already on the original are
            // taken as they are.
            var clone = new HttpRequestMessage(requestMessage.Method, requestMessage.RequestUri)
            {
                Version = requestMessage.Version
            };

            // A send disposes the content it sent, so every clone carries a copy of its own
            if (requestMessage.Content != null)
            {
                // The original content is read synchronously into a fresh ByteArrayContent for
                // each clone, so every retry sends the same bytes.
                clone.Content = new ByteArrayContent(requestMessage.Content.ReadAsByteArrayAsync().Result);
                foreach (var header in requestMessage.Content.Headers)
                {
                    clone.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }

            foreach (var property in requestMessage.Properties)
            {
                clone.Properties.Add(property);
            }

            foreach (var header in requestMessage.Headers)
            {
                clone.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            return clone;
        }

        public static string SendSimpleRequest(String url)
        {
            string responseString = string.Empty;

            try
            {
                // When mWebRequest is set it is used, and url then appears only in the error log.
                HttpWebRequest httpWebRequest = mWebRequest ?? HttpWebRequest.Create(url) as HttpWebRequest;

                using (var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    // Only a 200 response yields text, so other success codes such as 204 return
                    // an empty string. Error statuses make GetResponse throw, which the catch
                    // logs.
                    if (httpResponse.StatusCode == HttpStatusCode.OK)
                    {
                        using (Stream responseStream = httpResponse.GetResponseStream())
                        using (var sr = new StreamReader(responseStream))
                            responseString = sr.ReadToEnd();
                    }
                }
            }
            catch (Exception e)
            {
                Lanrora.Logger.Tracer.BaseClassLibrary.Error("Error fetching response for {0} + {1}", url, e.Message);
            }
            return responseString;
        }

        public static Stream SendSimpleRequestWithStreamResponse(string url)
        {
            try
            {
                HttpWebRequest httpWebRequest = mWebRequest ?? HttpWebRequest.Create(url) as HttpWebRequest;

                // The response is left open because the returned stream reads from it; the caller
                // must dispose that stream.
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                if (httpResponse.StatusCode == HttpStatusCode.OK)
                {
                    return httpResponse.GetResponseStream();
                }
            }
            catch (Exception e)
            {
                Tracer.BaseClassLibrary.Error("Error fetching response for {0} + {1}", url, e.Message);
            }

            // Null means the request failed or the status was not 200.
            return null;
        }

        public static bool IsExceptionProxyAuthRequired(Exception ex)
        {
            // Only the inner exception is inspected, where a failed HttpClient send nests the
            // WebException. A 407 status there means the proxy wants credentials.
            if (ex.InnerException is WebException webException
                && webException.Response is HttpWebResponse response
                && response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
            {
                return true;
            }
            return false;
        }

        public static bool IsHttpFetchSendFailure(Exception ex)
        {
            var webException = ex.InnerException as WebException;
            // Any nested WebException other than a name-resolution failure or a timeout counts as
            // a send failure, for example ConnectFailure. Those two statuses take the rethrow path
            // in Fetch instead.
            if (webException != null && webException.Status != WebExceptionStatus.NameResolutionFailure && webException.Status != WebExceptionStatus.Timeout)
            {
                Tracer.BaseClassLibrary.Error("IsHTTPFetchSendFailure WebExceptionStatus: {0}", webException.Status);
                return true;
            }

            return false;
        }

        /// <summary>
        /// One client shared by every Fetch call in the process; it is null until first use and
        /// again after CleanUpHttpClient.
        /// </summary>
        public static HttpClient httpClient = null;

        // this member has been added only to support our unit tests. It is populated only by our unit tests.
        public static HttpWebRequest mWebRequest = null;
        /// <summary>
        /// Once httpClient exists it owns this handler and disposes it.
        /// </summary>
        public static HttpClientHandler httpClientHandler = null;

        /// <summary>
        /// Inserted twice into the User-Agent that AddHeaders builds.
        /// </summary>
        public static string Version = "";
        public static ICredentialManager CredentialManager = new CredentialManager();
        /// <summary>
        /// Built over the same credential store that GetCredentials searches.
        /// </summary>
        public static ProxyAuthManager ProxyAuthManager = new ProxyAuthManager(CredentialManager);
        /// <summary>
        /// When true, CleanUpHttpClient leaves the shared client untouched.
        /// </summary>
        public static bool IsTestInstance = false;
    }
}

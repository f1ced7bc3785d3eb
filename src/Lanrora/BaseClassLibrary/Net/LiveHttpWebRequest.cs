/*
 * Adapts an HttpWebRequest to IHttpWebRequest, with every property and method forwarding to the
 * wrapped request so callers can work against the interface. The constructor is private, so Wrap
 * is the only way to get an instance, and it turns a null request into null instead of a wrapper.
 * Responses come back wrapped as LiveHttpWebResponse.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO;

namespace Lanrora.BaseClassLibrary.Net
{
    public class LiveHttpWebRequest : IHttpWebRequest
    {
        readonly HttpWebRequest request;

        LiveHttpWebRequest(HttpWebRequest request)
        {
            this.request = request;
        }

        public static LiveHttpWebRequest Wrap(HttpWebRequest request)
        {
            return request != null ? new LiveHttpWebRequest(request) : null;
        }

        public string Method
        {
            get { return request.Method; }
            set { request.Method = value; }
        }

        public bool AllowAutoRedirect
        {
            get { return request.AllowAutoRedirect; }
            set { request.AllowAutoRedirect = value; }
        }

        public ICredentials Credentials
        {
            get { return request.Credentials; }
            set { request.Credentials = value; }
        }

        public string Accept
        {
            get { return request.Accept; }
            set { request.Accept = value; }
        }

        public bool PreAuthenticate
        {
            get { return request.PreAuthenticate; }
            set { request.PreAuthenticate = value; }
        }

        public int Timeout
        {
            get { return request.Timeout; }
            // Forwarded as is; HttpWebRequest measures this in milliseconds.
            set { request.Timeout = value; }
        }

        public DecompressionMethods AutomaticDecompression
        {
            get { return request.AutomaticDecompression; }
            set { request.AutomaticDecompression = value; }
        }

        public string ContentType
        {
            get { return request.ContentType; }
            set { request.ContentType = value; }
        }

        public IHttpWebResponse GetHttpResponse()
        {
            // GetResponse throws WebException for error statuses. A response that is not an
            // HttpWebResponse becomes null through the cast, and Wrap then returns null.
            return LiveHttpWebResponse.Wrap(request.GetResponse() as HttpWebResponse);
        }

        public Stream GetRequestStream()
        {
            // The caller writes the request body here and closes the stream before calling
            // GetHttpResponse.
            return request.GetRequestStream();
        }

        public Uri RequestUri
        {
            get { return request.RequestUri; }
        }

        public WebHeaderCollection Headers
        {
            get { return request.Headers; }
        }

        public string UserAgent
        {
            get { return request.UserAgent; }
            set { request.UserAgent = value; }
        }
    }
}

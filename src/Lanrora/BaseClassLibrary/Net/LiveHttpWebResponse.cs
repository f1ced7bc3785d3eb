/*
 * Adapts an HttpWebResponse to IHttpWebResponse by forwarding each member to the wrapped response.
 * Wrap returns null for a null response, and both Close and Dispose release the underlying
 * response.
 */
using System;
using System.Net;
using System.IO;
using IDisposable = System.IDisposable;

namespace Lanrora.BaseClassLibrary.Net
{
    public class LiveHttpWebResponse : IHttpWebResponse, IDisposable
    {
        readonly HttpWebResponse response;

        LiveHttpWebResponse(HttpWebResponse response)
        {
            this.response = response;
        }

        public static LiveHttpWebResponse Wrap(HttpWebResponse response)
        {
            return response != null ? new LiveHttpWebResponse(response) : null;
        }

        public Stream GetResponseStream()
        {
            // The returned stream reads from the wrapped response, and the caller disposes it.
            return response.GetResponseStream();
        }

        public void Close()
        {
            response.Close();
        }

        public string ContentType
        {
            get { return response.ContentType; }
        }

        public HttpStatusCode StatusCode
        {
            get { return response.StatusCode; }
        }

        public WebHeaderCollection Headers
        {
            get { return response.Headers; }
        }

        public void Dispose()
        {
            // This has the same effect as Close on the wrapped response, so calling either one is
            // enough.
            response.Dispose();
        }
    }
}

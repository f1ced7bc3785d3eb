using System;
using System.IO;
using System.Net;

namespace Lanrora.BaseClassLibrary.Net
{
    /// <summary>
    /// Interface for HttpWebRequest
    /// </summary>
    public interface IHttpWebRequest
    {
        /// <summary>
        /// Interface containing abstraction for HttpWebRequest.Method
        /// </summary>
        string Method
        {
            get;
            set;
        }

        /// <summary>
        /// Interface containing abstraction for HttpWebRequest.AllowAutoRedirect
        /// </summary>
        bool AllowAutoRedirect
        {
            get;
            set;
        }

        /// <summary>
        /// Interface containing abstraction for HttpWebRequest.Credentials
        /// </summary>
        ICredentials Credentials
        {
            get;
            set;
        }

        /// <summary>
        /// Interface containing abstraction for HttpWebRequest.Accept
        /// </summary>
        string Accept
        {
            get;
            set;
        }

        /// <summary>
        /// Interface containing abstraction for HttpWebRequest.PreAuthenticate
        /// </summary>
        bool PreAuthenticate
        {
            get;
            set;
        }

        /// <summary>
        /// Interface containing abstraction for HttpWebRequest.Timeout
        /// </summary>
        int Timeout
        {
            get;
            set;
        }

        /// <summary>
        /// Interface containing abstraction for HttpWebRequest.AutomaticDecompression
        /// </summary>
        DecompressionMethods AutomaticDecompression
        {
            get;
            set;
        }

        /// <summary>
        /// Interface containing abstraction for HttpWebRequest.ContentType
        /// </summary>
        string ContentType
        {
            get;
            set;
        }

        /// <summary>
        /// Wrapper for HttpWebRequest.GetResponse
        /// </summary>
        /// <returns>HTTP response for the resouce url</returns>
        IHttpWebResponse GetHttpResponse();

        /// <summary>
        /// Wrapper for HttpWebRequest.GetRequestStream
        /// </summary>
        /// <returns>Stream for writing the request data for the resouce url</returns>
        Stream GetRequestStream();

        /// <summary>
        /// Interface for accessing HttpWebRequest.RequestUri
        /// </summary>
        Uri RequestUri
        {
            get;
        }

        /// <summary>
        /// Interface for accessing WebHeaderCollection.Headers
        /// </summary>
        WebHeaderCollection Headers
        {
            get;
        }

        /// <summary>
        /// Interface containing abstraction for HttpWebRequest.UserAgent
        /// </summary>
        string UserAgent
        {
            get;
            set;
        }
    }
}

using System;
using System.Linq;
using System.IO;
using System.Net;

namespace Lanrora.BaseClassLibrary.Net
{
    public interface IHttpWebResponse : IDisposable
    {
        /// <summary>
        /// Interface wrapper around HttpWebResponse.GetResponseStream
        /// </summary>
        /// <returns>Stream of the response of HTTP for the requested resource</returns>
        Stream GetResponseStream();

        /// <summary>
        /// Interface wrapper around HttpWebResponse.Close method to close the response
        /// from HTTP request
        /// </summary>
        void Close();

        /// <summary>
        /// Interface for ContentType of the response of HTTP request,
        /// returns the content type of the response in string datatype
        /// </summary>
        string ContentType
        {
            get;
        }

        /// <summary>
        /// Interface for StatusCode for the HTTP response
        /// returns the Status code of the response as a HttpStatusCode datatype variable
        /// </summary>
        HttpStatusCode StatusCode
        {
            get;
        }

        /// <summary>
        /// Unlike the abstraction properties, Headers is a property that returns an object
        /// that represents a collection
        /// </summary>
        WebHeaderCollection Headers
        {
            get;
        }
    }
}

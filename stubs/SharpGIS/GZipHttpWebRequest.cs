// Stands in for SharpGIS.GZipHttpWebRequest: a web request that asks for gzip and unpacks the answer,
// here the framework's HttpWebRequest with automatic decompression.
using System;
using System.Net;

namespace SharpGIS
{
    public class GZipHttpWebRequest : WebRequest
    {
        private readonly HttpWebRequest request;

        public GZipHttpWebRequest(Uri uri)
        {
            request = (HttpWebRequest)WebRequest.Create(uri);
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
        }

        /// <summary>Kept for the callers; the framework's request streams the body either way.</summary>
        public bool AllowReadStreamBuffering { get; set; }

        public override Uri RequestUri
        {
            get { return request.RequestUri; }
        }

        public override IAsyncResult BeginGetResponse(AsyncCallback callback, object state)
        {
            return request.BeginGetResponse(callback, state);
        }

        public override WebResponse EndGetResponse(IAsyncResult asyncResult)
        {
            return request.EndGetResponse(asyncResult);
        }

        /// <summary>As on the phone, the callback of an aborted request runs later on another thread: the
        /// framework's request may run it inside Abort, while the caller still holds its locks.</summary>
        public override void Abort()
        {
            System.Threading.ThreadPool.QueueUserWorkItem(s => request.Abort());
        }
    }
}

// Stands in for Hammock's Hammock.RestResponse (with the engine's own UnKnowException). A failed request
// fills it the way the engine's error handling reads it: timeout -> TimedOut; StopRequest ->
// UnKnowException is a WebException with RequestCanceled; no connection or other transport failure ->
// UnKnowException is that (non-WebException) exception; an HTTP error status -> StatusCode and Content,
// InnerException null. RequestUri is always set.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Hammock
{
    public class RestResponse : IDisposable
    {
        private byte[] _body = new byte[0];

        public HttpStatusCode StatusCode { get; internal set; }
        public bool TimedOut { get; internal set; }
        public Exception InnerException { get; internal set; }
        public Exception UnKnowException { get; internal set; }
        public Uri RequestUri { get; internal set; }
        public string Content { get; private set; }

        // A fresh stream over the buffered body on every read, so it can be read after Content and more than once.
        public Stream ContentStream
        {
            get { return new MemoryStream(_body, false); }
        }

        internal void SetBody(byte[] body)
        {
            _body = body ?? new byte[0];
            Content = Encoding.UTF8.GetString(_body);
        }

        public void Dispose()
        {
        }
    }
}

// Stands in for Hammock's Hammock.RestClient (the engine's modified build): BeginRequest sends the request
// with the framework's HttpClient (which honours the process proxy setting, e.g. http_proxy) and calls back
// on a worker thread; StopRequest cancels the request in flight; FileProgress reports upload progress.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Hammock.Authentication.Basic;
using Hammock.Authentication.OAuth;
using Hammock.Web;

namespace Hammock
{
    public class RestClient
    {
        private CancellationTokenSource _cancel;

        public string Authority { get; set; }
        public bool HasElevatedPermissions { get; set; }
        public event EventHandler<FileProgressEventArgs> FileProgress;

        public void BeginRequest(RestRequest request, RestCallback callback)
        {
            var cancel = new CancellationTokenSource();
            _cancel = cancel;
            Task.Run(async () =>
            {
                var response = await SendAsync(request, cancel);
                if (callback != null)
                    callback(request, response, null);
            });
        }

        public void StopRequest()
        {
            var cancel = _cancel;
            if (cancel != null)
                cancel.Cancel();
        }

        private async Task<RestResponse> SendAsync(RestRequest request, CancellationTokenSource cancel)
        {
            var response = new RestResponse();
            try
            {
                bool multipart = request.Fields.Count > 0 || request.Files.Count > 0;
                // Fields or files force a multipart POST; then the parameters go in the query string.
                string method = multipart ? "POST" : request.Method.ToString().ToUpperInvariant();
                bool formBody = method == "POST" && !multipart;
                string path = request.Path ?? "";
                string query = "";
                int q = path.IndexOf('?');
                if (q >= 0)
                {
                    query = path.Substring(q + 1);
                    path = path.Substring(0, q);
                }
                string authority = Authority ?? "";
                string url = authority.TrimEnd('/') + "/" + path.TrimStart('/');
                var parameters = request.Parameters.Select(p => new KeyValuePair<string, string>(p.Name, p.Value ?? "")).ToList();
                if (!formBody)
                    query = Join(query, Encode(parameters));
                var uri = new Uri(url + (query.Length > 0 ? "?" + query : ""));
                response.RequestUri = uri;

                var message = new HttpRequestMessage(new HttpMethod(method), uri);
                if (formBody)
                {
                    message.Content = new ByteArrayContent(Encoding.UTF8.GetBytes(Encode(parameters)));
                    message.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded") { CharSet = "utf-8" };
                }
                else if (multipart)
                {
                    string boundary = "----------" + Guid.NewGuid().ToString("N");
                    message.Content = new ProgressContent(BuildMultipart(request, boundary), this);
                    message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("multipart/form-data; boundary=" + boundary);
                }
                foreach (var header in request.Headers)
                    message.Headers.TryAddWithoutValidation(header.Key, header.Value);

                var basic = request.Credentials as BasicAuthCredentials;
                var oauth = request.Credentials as OAuthCredentials;
                if (basic != null)
                    message.Headers.TryAddWithoutValidation("Authorization", basic.GetAuthorizationHeader());
                else if (oauth != null)
                {
                    var signed = Decode(uri.Query.TrimStart('?'));
                    if (formBody)
                        signed.AddRange(parameters);
                    message.Headers.TryAddWithoutValidation("Authorization",
                        oauth.GetAuthorizationHeader(method, new Uri(uri.GetLeftPart(UriPartial.Path)), signed));
                }

                var handler = new HttpClientHandler();
                if ((request.DecompressionMethods & Silverlight.Compat.DecompressionMethods.GZip) != 0)
                    handler.AutomaticDecompression |= System.Net.DecompressionMethods.GZip;
                if ((request.DecompressionMethods & Silverlight.Compat.DecompressionMethods.Deflate) != 0)
                    handler.AutomaticDecompression |= System.Net.DecompressionMethods.Deflate;
                using (var client = new HttpClient(handler))
                using (var reply = await client.SendAsync(message, cancel.Token))
                {
                    response.StatusCode = reply.StatusCode;
                    response.SetBody(await reply.Content.ReadAsByteArrayAsync(cancel.Token));
                }
            }
            catch (OperationCanceledException) when (cancel.IsCancellationRequested)
            {
                response.UnKnowException = new WebException("The request was canceled.", WebExceptionStatus.RequestCanceled);
            }
            catch (OperationCanceledException)
            {
                response.TimedOut = true;
            }
            catch (Exception e)
            {
                response.UnKnowException = e;
            }
            if (response.RequestUri == null)
                response.RequestUri = new Uri((Authority ?? "").Length > 0 ? Authority : "http://localhost/", UriKind.RelativeOrAbsolute);
            return response;
        }

        private static byte[] BuildMultipart(RestRequest request, string boundary)
        {
            var body = new MemoryStream();
            Action<string> write = s => { var b = Encoding.UTF8.GetBytes(s); body.Write(b, 0, b.Length); };
            foreach (var field in request.Fields)
                write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + field.Key + "\"\r\n\r\n" + field.Value + "\r\n");
            foreach (var file in request.Files)
            {
                write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + file.Name + "\"; filename=\"" + file.FileName
                    + "\"\r\nContent-Type: " + file.ContentType + "\r\n\r\n");
                using (var data = file.Stream != null ? null : OpenFile(file.FilePath))
                {
                    var source = file.Stream ?? data;
                    if (source.CanSeek)
                        source.Position = 0;
                    source.CopyTo(body);
                }
                write("\r\n");
            }
            write("--" + boundary + "--\r\n");
            return body.ToArray();
        }

        // The engine's file paths point into isolated storage.
        private static Stream OpenFile(string path)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (store.FileExists(path))
                    return store.OpenFile(path, FileMode.Open, FileAccess.Read);
            }
            return File.OpenRead(path);
        }

        private static string Encode(IEnumerable<KeyValuePair<string, string>> pairs)
        {
            return string.Join("&", pairs.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
        }

        private static string Join(string a, string b)
        {
            return a.Length == 0 ? b : b.Length == 0 ? a : a + "&" + b;
        }

        private static List<KeyValuePair<string, string>> Decode(string query)
        {
            return query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries).Select(p =>
            {
                int i = p.IndexOf('=');
                string k = i < 0 ? p : p.Substring(0, i), v = i < 0 ? "" : p.Substring(i + 1);
                return new KeyValuePair<string, string>(Uri.UnescapeDataString(k), Uri.UnescapeDataString(v));
            }).ToList();
        }

        // Writes the body in pieces and raises FileProgress after each.
        private class ProgressContent : HttpContent
        {
            private readonly byte[] _data;
            private readonly RestClient _owner;

            public ProgressContent(byte[] data, RestClient owner)
            {
                _data = data;
                _owner = owner;
            }

            protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
            {
                byte[] data = _data;
                long written = 0;
                for (int offset = 0; offset < data.Length; offset += 8192)
                {
                    int count = Math.Min(8192, data.Length - offset);
                    await stream.WriteAsync(data, offset, count);
                    written += count;
                    var handler = _owner.FileProgress;
                    if (handler != null)
                        handler(_owner, new FileProgressEventArgs { BytesWritten = written, TotalBytes = data.Length, TemBytes = count });
                }
            }

            protected override bool TryComputeLength(out long length)
            {
                length = _data.Length;
                return true;
            }
        }
    }
}

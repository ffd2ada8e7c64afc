// Stands in for the service's servers: one incoming request with its parameters merged
// (query, url-encoded body, multipart fields; the first non-empty value of a name wins),
// its uploaded files, and the signed-in user it belongs to.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Primitives;
using Microsoft.Net.Http.Headers;

namespace StubServer
{
    public class UploadedFile
    {
        public string Name, FileName, ContentType;
        public byte[] Data;
    }

    public class Req
    {
        public HttpContext Ctx;
        public string Host;
        public string Path;
        public string Method;
        /// <summary>This server's own address, for the media URLs it hands out.</summary>
        public string Base;
        readonly Dictionary<string, string> values = new Dictionary<string, string>();
        public Dictionary<string, UploadedFile> Files = new Dictionary<string, UploadedFile>();
        public User Me;

        public string this[string key]
        {
            get { return values.TryGetValue(key, out string v) ? v : null; }
        }

        public bool Has(string key) { return !string.IsNullOrEmpty(this[key]); }

        public long Long(string key, long def = 0)
        {
            return long.TryParse(this[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out long v) ? v : def;
        }

        public int Int(string key, int def = 0)
        {
            return int.TryParse(this[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : def;
        }

        public double? Double(string key)
        {
            return double.TryParse(this[key], NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : (double?)null;
        }

        void Add(string key, string value)
        {
            if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value)) return;
            if (!values.ContainsKey(key)) values[key] = value;
        }

        void Add(IEnumerable<KeyValuePair<string, StringValues>> pairs)
        {
            foreach (var kv in pairs)
                foreach (string v in kv.Value) Add(kv.Key, v);
        }

        public static async Task<Req> Read(HttpContext ctx)
        {
            var r = new Req { Ctx = ctx, Method = ctx.Request.Method };
            r.Host = (ctx.Request.Host.Host ?? "").ToLowerInvariant();
            r.Path = ctx.Request.Path.Value ?? "/";
            IPAddress ip = ctx.Connection.LocalIpAddress ?? IPAddress.Loopback;
            if (ip.IsIPv4MappedToIPv6) ip = ip.MapToIPv4();
            string host = ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? "[" + ip + "]" : ip.ToString();
            r.Base = "http://" + host + ":" + ctx.Connection.LocalPort;
            r.Add(ctx.Request.Query);

            string contentType = ctx.Request.ContentType ?? "";
            if (contentType.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase))
                await r.ReadMultipart(ctx, contentType);
            else if (ctx.Request.ContentLength != 0 && !HttpMethods.IsGet(r.Method))
            {
                string body;
                using (var sr = new StreamReader(ctx.Request.Body, Encoding.UTF8))
                    body = await sr.ReadToEndAsync();
                if (body.Contains('='))
                    r.Add(QueryHelpers.ParseQuery(body.StartsWith("?") ? body : "?" + body));
            }
            return r;
        }

        async Task ReadMultipart(HttpContext ctx, string contentType)
        {
            if (!MediaTypeHeaderValue.TryParse(contentType, out MediaTypeHeaderValue mt)) return;
            string boundary = HeaderUtilities.RemoveQuotes(mt.Boundary).Value;
            if (string.IsNullOrEmpty(boundary)) return;
            var reader = new MultipartReader(boundary, ctx.Request.Body);
            MultipartSection section;
            while ((section = await reader.ReadNextSectionAsync()) != null)
            {
                // Both "form-data" and "file" dispositions are taken.
                if (!ContentDispositionHeaderValue.TryParse(section.ContentDisposition, out var cd)) continue;
                string name = HeaderUtilities.RemoveQuotes(cd.Name).Value;
                string fileName = HeaderUtilities.RemoveQuotes(cd.FileName).Value;
                if (string.IsNullOrEmpty(fileName)) fileName = HeaderUtilities.RemoveQuotes(cd.FileNameStar).Value;
                var ms = new MemoryStream();
                await section.Body.CopyToAsync(ms);
                byte[] data = ms.ToArray();
                if (!string.IsNullOrEmpty(fileName) || string.Equals(cd.DispositionType.Value, "file", StringComparison.OrdinalIgnoreCase) && section.ContentType != null)
                {
                    if (!string.IsNullOrEmpty(name) && !Files.ContainsKey(name))
                        Files[name] = new UploadedFile { Name = name, FileName = fileName ?? name, ContentType = section.ContentType ?? "application/octet-stream", Data = data };
                }
                else
                {
                    string text;
                    try { text = new UTF8Encoding(false, true).GetString(data); }
                    catch (DecoderFallbackException) { text = Encoding.Latin1.GetString(data); }
                    Add(name, text);
                }
            }
        }

        /// <summary>The oauth_token named in an OAuth 1.0 Authorization header (the signature is not checked).</summary>
        public string OAuthToken()
        {
            string auth = Ctx.Request.Headers["Authorization"].ToString();
            if (!auth.StartsWith("OAuth", StringComparison.OrdinalIgnoreCase)) return null;
            foreach (string part in auth.Substring(5).Split(','))
            {
                int eq = part.IndexOf('=');
                if (eq < 0) continue;
                if (part.Substring(0, eq).Trim() == "oauth_token")
                    return Uri.UnescapeDataString(part.Substring(eq + 1).Trim().Trim('"'));
            }
            return null;
        }

        /// <summary>The session's user: by gsid, else by the last session of the same client "i"; the square gsid is nobody.</summary>
        public User ResolveSession()
        {
            string gsid = this["gsid"];
            if (gsid == Store.SquareGsid) return null;
            long uid;
            if (!string.IsNullOrEmpty(gsid))
            {
                if (!Store.Sessions.TryGetValue(gsid, out uid)) return null;
                if (Has("i")) Store.LastByI[this["i"]] = uid;
                return Store.Users.GetValueOrDefault(uid);
            }
            if (Has("i") && Store.LastByI.TryGetValue(this["i"], out uid)) return Store.Users.GetValueOrDefault(uid);
            return null;
        }
    }
}

// Stands in for Hammock's Hammock.Authentication.OAuth.OAuthCredentials: OAuth 1.0 protected-resource
// requests signed with HMAC-SHA1, carried in the Authorization header. The signature covers the query
// and url-encoded body parameters (not multipart parts).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Hammock.Authentication.OAuth
{
    public class OAuthCredentials : IWebCredentials
    {
        public OAuthType Type { get; set; }
        public OAuthSignatureMethod SignatureMethod { get; set; }
        public OAuthParameterHandling ParameterHandling { get; set; }
        public string ConsumerKey { get; set; }
        public string ConsumerSecret { get; set; }
        public string Token { get; set; }
        public string TokenSecret { get; set; }
        public string Version { get; set; }

        // uri: the request URL without its query; parameters: query and form parameters, not encoded.
        internal string GetAuthorizationHeader(string method, Uri uri, IEnumerable<KeyValuePair<string, string>> parameters)
        {
            // In this stub, Type, SignatureMethod and ParameterHandling are ignored, and it always
            // signs with HMAC-SHA1 into the Authorization header. Hammock follows those settings.
            var oauth = new List<KeyValuePair<string, string>>
            {
                Pair("oauth_consumer_key", ConsumerKey ?? ""),
                Pair("oauth_nonce", Guid.NewGuid().ToString("N")),
                Pair("oauth_signature_method", "HMAC-SHA1"),
                Pair("oauth_timestamp", DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString()),
                Pair("oauth_token", Token ?? ""),
                Pair("oauth_version", string.IsNullOrEmpty(Version) ? "1.0" : Version)
            };
            string normalized = string.Join("&", oauth.Concat(parameters)
                .Select(p => Pair(Escape(p.Key), Escape(p.Value)))
                .OrderBy(p => p.Key, StringComparer.Ordinal).ThenBy(p => p.Value, StringComparer.Ordinal)
                .Select(p => p.Key + "=" + p.Value));
            string baseUrl = uri.Scheme.ToLowerInvariant() + "://" + uri.Host.ToLowerInvariant()
                + (uri.IsDefaultPort ? "" : ":" + uri.Port) + uri.AbsolutePath;
            string baseString = method.ToUpperInvariant() + "&" + Escape(baseUrl) + "&" + Escape(normalized);
            string key = Escape(ConsumerSecret ?? "") + "&" + Escape(TokenSecret ?? "");
            using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(key)))
            {
                oauth.Add(Pair("oauth_signature", Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(baseString)))));
            }
            return "OAuth " + string.Join(",", oauth.Select(p => p.Key + "=\"" + Escape(p.Value) + "\""));
        }

        private static KeyValuePair<string, string> Pair(string key, string value)
        {
            return new KeyValuePair<string, string>(key, value);
        }

        // RFC 3986 percent-encoding, as OAuth 1.0 requires.
        internal static string Escape(string value)
        {
            return Uri.EscapeDataString(value ?? "");
        }
    }
}

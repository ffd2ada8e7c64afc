using System;
using System.Globalization;
using System.Text;

namespace Nokia.Maps
{
    /// <summary>
    /// Builds a service URL: the base URL followed by name=value pairs. Values are appended as
    /// given, so callers escape the ones that need it with UrlEncode; numbers are written in the
    /// invariant culture.
    /// </summary>
    internal class RequestURL
    {
        private readonly StringBuilder url;
        private bool hasQuery;

        public RequestURL(string baseUrl)
        {
            url = new StringBuilder(baseUrl);
            hasQuery = baseUrl.IndexOf('?') >= 0;
        }

        public static string UrlEncode(string value)
        {
            return Uri.EscapeDataString(value);
        }

        public void AppendQuery(string name, string value)
        {
            url.Append(hasQuery ? '&' : '?').Append(name).Append('=').Append(value);
            hasQuery = true;
        }

        public void AppendQuery(string name, int value)
        {
            AppendQuery(name, value.ToString(CultureInfo.InvariantCulture));
        }

        public void AppendQuery(string name, double value)
        {
            AppendQuery(name, value.ToString(CultureInfo.InvariantCulture));
        }

        public override string ToString()
        {
            return url.ToString();
        }
    }
}

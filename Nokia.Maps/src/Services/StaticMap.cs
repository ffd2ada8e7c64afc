using System;
using System.Device.Location;
using System.Globalization;
using System.IO;
using System.Net;

namespace Nokia.Maps.Services
{
    /// <summary>
    /// Fetches one static map image at a time; the pending request field doubles as the busy flag.
    /// </summary>
    public class StaticMap
    {
        public delegate void StaticMapCallback(Stream bitmap);

        HttpWebRequest httpWR;

        /// <summary>
        /// Throws before any request is sent if a request is already pending, a size is negative,
        /// the coordinate is unknown or a credential is blank. A size of zero passes the check. The
        /// callback runs on the response thread, with null when the image could not be read.
        /// </summary>
        public void GetStaticMap(int width, int height, GeoCoordinate coordinate, int zoomLevel, StaticMapCallback cb)
        {
            if (httpWR != null)
                throw new InvalidOperationException("Operation already running.");

            if (width < 0 || height < 0)
                throw new InvalidOperationException("Width and height must be set to a valid value.");

            if (coordinate.IsUnknown)
                throw new InvalidOperationException("Coordinate must be set to a valid value.");

            if (String.IsNullOrWhiteSpace(Configuration.ApplicationId) || String.IsNullOrWhiteSpace(Configuration.AuthenticationToken))
                throw new InvalidOperationException("Error authenticating with server: Configuration.ApplicationId and Configuration.AuthenticationToken must be set to valid values.");

            // Latitude and longitude use the invariant culture so the decimal separator is a dot
            // whatever the phone's locale.
            RequestURL url = new RequestURL(Configuration.UseChinaServers ? Resources.Uris.MinimapBaseUrlChina : Resources.Uris.MinimapBaseUrl);
            url.AppendQuery("la", coordinate.Latitude.ToString(CultureInfo.InvariantCulture));
            url.AppendQuery("lo", coordinate.Longitude.ToString(CultureInfo.InvariantCulture));
            url.AppendQuery("h", height);
            url.AppendQuery("w", width);
            url.AppendQuery("z", zoomLevel);
            url.AppendQuery("nord", String.Empty);
            url.AppendQuery("nocp", "false");
            url.AppendQuery("ml", Configuration.PrimaryLanguageMarcCode);
            url.AppendQuery("nodot", "true");
            url.AppendQuery("f", 0);
            url.AppendQuery("AppId", RequestURL.UrlEncode(Configuration.ApplicationId));
            url.AppendQuery("AppToken", RequestURL.UrlEncode(Configuration.AuthenticationToken));

            httpWR = WebRequest.Create(url.ToString()) as HttpWebRequest;
            httpWR.Method = "GET";
            httpWR.Accept = "image/*";
            httpWR.BeginGetResponse(handle =>
                                        {
                                            MemoryStream mem = null;
                                            try
                                            {
                                                using (WebResponse response = httpWR.EndGetResponse(handle))
                                                {
                                                    // The body is copied into a buffer sized from the
                                                    // Content-Length header, so the stream handed to the
                                                    // callback does not depend on the response, which is
                                                    // disposed afterwards.
                                                    int len = int.Parse(response.ContentLength.ToString());
                                                    byte[] data = new byte[len];
                                                    using (BinaryReader reader = new BinaryReader(response.GetResponseStream()))
                                                    {
                                                        reader.Read(data, 0, len);
                                                    }

                                                    mem = new MemoryStream(data);
                                                }
                                            }
                                            catch (Exception)
                                            {
                                            }
                                            finally
                                            {
                                                // Cleared on success and on failure alike, so
                                                // another map can be requested afterwards.
                                                httpWR = null;
                                            }
                                            // Called outside the try, so an exception thrown by the
                                            // callback is not swallowed as a failed request.
                                            cb(mem);
                                        }, null);
        }
    }
}

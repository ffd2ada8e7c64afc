/*
 * Builds the HTTP request for a reverse-geocoding lookup, which turns one coordinate into
 * addresses. The endpoint path and the query parameters depend on Configuration.UseChinaServers.
 * Both variants carry the configured application id and token. Coordinate must be set before
 * CreateRequest is called.
 */
using System;
using System.Globalization;
using System.Net;
using System.Device.Location;

namespace Nokia.Maps.Services
{
    internal class ReverseGeocodingRequestURL
    {
        public GeoCoordinate Coordinate { get; set; }

        /// <summary>
        /// Returns an unsent WebRequest. Coordinate is dereferenced in both branches, so a null
        /// Coordinate throws NullReferenceException. maxResultCount is cast to double to pass it
        /// through AppendQuery.
        /// </summary>
        public WebRequest CreateRequest(int maxResultCount) 
        {
            string strCoordinateLatitude;
            string strCoordinateLongitude;
            // The base URI and the path are chosen together, so the China endpoint gets
            // "geocoder/rgc/2.0" and the other gets "reversegeocode.json".
            RequestURL _requestURL = new RequestURL(Configuration.UseChinaServers ? Resources.Uris.GeocodingQueryUrlChina + "geocoder/rgc/2.0" : Resources.Uris.GeocodingQueryUrl + "reversegeocode.json");
            _requestURL.AppendQuery("app_id", RequestURL.UrlEncode(Configuration.ApplicationId));
            _requestURL.AppendQuery("token", RequestURL.UrlEncode(Configuration.AuthenticationToken));

            if (Configuration.UseChinaServers)
            {
                _requestURL.AppendQuery("output", "json");
                _requestURL.AppendQuery("lg", Configuration.PrimaryLanguageMarcCode);
                _requestURL.AppendQuery("total", (double)maxResultCount);
                // InvariantCulture keeps the decimal separator a dot whatever the device culture
                // is, so 52.5 never becomes "52,5" in the URL.
                strCoordinateLatitude = (Coordinate.Latitude).ToString(CultureInfo.InvariantCulture);
                strCoordinateLongitude = (Coordinate.Longitude).ToString(CultureInfo.InvariantCulture);

                _requestURL.AppendQuery("lat", strCoordinateLatitude);
                _requestURL.AppendQuery("long", strCoordinateLongitude);
            }
            else
            {
                _requestURL.AppendQuery("languages", Configuration.PrimaryLanguage);
                _requestURL.AppendQuery("maxresults", (double)maxResultCount);
                _requestURL.AppendQuery("mode", "retrieveAddresses");

                strCoordinateLatitude = (Coordinate.Latitude).ToString(CultureInfo.InvariantCulture);
                strCoordinateLongitude = (Coordinate.Longitude).ToString(CultureInfo.InvariantCulture);

                // Both values go into one "prox" parameter as "latitude,longitude", for example
                // "52.5,13.4".
                _requestURL.AppendQuery("prox", strCoordinateLatitude + "," + strCoordinateLongitude);
            }

            return WebRequest.Create(_requestURL.ToString());
        }
    }
}

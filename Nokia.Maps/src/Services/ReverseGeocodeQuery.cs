using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Net;

namespace Nokia.Maps.Services
{
    /// <summary>
    /// Turns Coordinate into nearby locations. Only one request runs at a time, and the request
    /// field marks it as pending.
    /// </summary>
    public class ReverseGeocodeQuery : Query<IEnumerable<Location>>
    {
        WebRequest request;

        /// <summary>
        /// Gets or sets the desired number of results. If more than 100 results are desired,
        /// another query should be performed to fetch the next results.
        /// </summary>
        public uint DesiredResultCount { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="GeoCoordinate"/> used to locate the address of the search.
        /// </summary>
        public GeoCoordinate Coordinate { get; set; }

        public ReverseGeocodeQuery()
        {
            this.DesiredResultCount = 20;
        }

        public override void StartAsync()
        {
            if (request != null)
                throw new InvalidOperationException("Query already running.");

            // Coordinate is a reference type here, so a null value is rejected as well as an
            // unknown one.
            if (null == this.Coordinate || this.Coordinate.IsUnknown)
                throw new InvalidOperationException("Coordinate must be set to a valid value.");

            var url = new ReverseGeocodingRequestURL { Coordinate = Coordinate };
            // CreateRequest reports a missing credential as KeyNotFoundException; it is rethrown
            // with the same message StaticMap uses.
            try
            {
                // The uint is cast to int, so values above int.MaxValue turn negative.
                request = url.CreateRequest((int)DesiredResultCount);
            }
            catch (KeyNotFoundException)
            {
                throw new InvalidOperationException("Error authenticating with server: Configuration.ApplicationId and Configuration.AuthenticationToken must be set to valid values.");
            }

            request.BeginGetResponse(OnRequestCompleted, request);
        }

        public override void CancelAsync()
        {
            // Does nothing when no request is pending, so cancelling an idle query raises no
            // event.
            if (request != null)
            {
                this.request.Abort();
                this.request = null;

                base.CancelAsync();
            }
        }

        private void OnRequestCompleted(IAsyncResult handle)
        {
            var current = (WebRequest)handle.AsyncState;
            bool aborted = false;
            List<Location> locations = null;
            Exception e = null;
            try
            {
                using (WebResponse response = current.EndGetResponse(handle))
                using (var stream = response.GetResponseStream())
                {
                    // The two server sets return different JSON, so the matching template is
                    // chosen.
                    if (Configuration.UseChinaServers)
                    {
                        GeocodingResultTemplateChina geoCodingResult = SupportClass.DeserialiseJSON<GeocodingResultTemplateChina>(stream);

                        locations = geoCodingResult.ToLocationList();
                    }
                    else
                    {
                        GeocodingResultTemplate geoCodingResult = SupportClass.DeserialiseJSON<GeocodingResultTemplate>(stream);

                        locations = geoCodingResult.ToLocationList();
                    }
                }


            }
            catch (Exception ex)
            {
                e = ex;
            }
            finally
            {
                // Cleared before any event is raised, so a handler may start the query again.
                aborted = current != this.request;
                if (!aborted)
                    this.request = null;
            }

            if (aborted)
                return;

            // Events are raised outside the try, so an exception thrown by a handler is not
            // reported back as a query failure.
            if (e == null)
                OnCompleted(locations);
            else
                OnException(e);
        }
    }
}

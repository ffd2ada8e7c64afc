using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using Nokia.Maps.Resources;
using Nokia.Maps.Services;

namespace Nokia.Maps
{
    /// <summary>
    /// Asks the map-tile service what it offers: first its information (zoom range and schemes),
    /// then the copyright notices of each scheme. The answer is kept for later queries until
    /// ClearCache. Reading the credentials throws KeyNotFoundException from StartAsync while they
    /// are not set; a failed request completes with its WebException.
    /// </summary>
    public class MapTilerServiceQuery : Query<MapTilerService>
    {
        /// <summary>
        /// One answer is shared by every query and kept until ClearCache.
        /// </summary>
        private static MapTilerService cache;

        public static void ClearCache()
        {
            cache = null;
        }

        public override void StartAsync()
        {
            // Reading the field once means a ClearCache between the test and the use cannot hand
            // null to OnCompleted.
            MapTilerService cached = cache;
            if (cached != null)
            {
                OnCompleted(cached);
                return;
            }

            string baseUrl = Configuration.UseChinaServers ? Uris.MapTileBaseUrlChina : Uris.MapTileBaseUrl;
            WebRequest information = CreateRequest(baseUrl + "info");
            // Both requests are built here, so the credentials are read, and may throw, inside
            // StartAsync before anything is sent.
            WebRequest copyright = CreateRequest(baseUrl + "copyright");

            information.BeginGetResponse(handle =>
            {
                MapTilerInformationResponse info;
                try
                {
                    using (WebResponse response = information.EndGetResponse(handle))
                    using (Stream stream = response.GetResponseStream())
                    {
                        info = SupportClass.DeserialiseJSON<MapTilerInformationResponse>(stream);
                    }
                }
                catch (Exception e)
                {
                    OnException(e);
                    return;
                }

                copyright.BeginGetResponse(handle2 => OnCopyrightReceived(copyright, handle2, info), null);
            }, null);
        }

        private static WebRequest CreateRequest(string url)
        {
            RequestURL requestUrl = new RequestURL(url);
            // Both values go into the query string, so they are encoded.
            requestUrl.AppendQuery("app_id", RequestURL.UrlEncode(Configuration.ApplicationId));
            requestUrl.AppendQuery("token", RequestURL.UrlEncode(Configuration.AuthenticationToken));
            return WebRequest.Create(requestUrl.ToString());
        }

        private void OnCopyrightReceived(WebRequest request, IAsyncResult handle, MapTilerInformationResponse info)
        {
            MapTilerService service;
            try
            {
                using (WebResponse response = request.EndGetResponse(handle))
                using (Stream stream = response.GetResponseStream())
                {
                    // One array of notices per scheme, keyed by the scheme's id.
                    var serializer = new DataContractJsonSerializer(
                        typeof(Dictionary<string, MapTilerCopyrightResponseInformation[]>),
                        new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true });
                    var copyrights = (Dictionary<string, MapTilerCopyrightResponseInformation[]>)serializer.ReadObject(stream);
                    service = new MapTilerService(info, copyrights);
                }
            }
            catch (Exception e)
            {
                OnException(e);
                return;
            }

            // Only a query with both parts succeeding is cached, so after a failure the next query
            // asks again. Two queries running together both fetch, and the later one to finish is
            // kept.
            cache = service;
            OnCompleted(service);
        }
    }
}

using System.Globalization;
using System.Resources;

namespace Nokia.Maps.Resources
{
    /// <summary>
    /// Base URLs of the map services, read from the Uris.resx resource. The geocoding, routing and
    /// map-tile URLs end with '/' because the services' paths are appended to them. The hosts stand
    /// for the outside servers; a run reaches them through the process proxy setting.
    /// </summary>
    internal static class Uris
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    resourceManager = new ResourceManager("Nokia.Maps.Resources.Uris", typeof(Uris).Assembly);
                }

                return resourceManager;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string GeocodingQueryUrl
        {
            get { return ResourceManager.GetString("GeocodingQueryUrl", Culture); }
        }

        internal static string GeocodingQueryUrlChina
        {
            get { return ResourceManager.GetString("GeocodingQueryUrlChina", Culture); }
        }

        internal static string MapTileBaseUrl
        {
            get { return ResourceManager.GetString("MapTileBaseUrl", Culture); }
        }

        internal static string MapTileBaseUrlChina
        {
            get { return ResourceManager.GetString("MapTileBaseUrlChina", Culture); }
        }

        internal static string MinimapBaseUrl
        {
            get { return ResourceManager.GetString("MinimapBaseUrl", Culture); }
        }

        internal static string MinimapBaseUrlChina
        {
            get { return ResourceManager.GetString("MinimapBaseUrlChina", Culture); }
        }

        internal static string RouteSharingUrl
        {
            get { return ResourceManager.GetString("RouteSharingUrl", Culture); }
        }

        internal static string RouteSharingUrlChina
        {
            get { return ResourceManager.GetString("RouteSharingUrlChina", Culture); }
        }

        internal static string RoutingServiceBaseUrl
        {
            get { return ResourceManager.GetString("RoutingServiceBaseUrl", Culture); }
        }

        internal static string RoutingServiceBaseUrlChina
        {
            get { return ResourceManager.GetString("RoutingServiceBaseUrlChina", Culture); }
        }

        internal static string SharingManagerBaseUrl
        {
            get { return ResourceManager.GetString("SharingManagerBaseUrl", Culture); }
        }

        internal static string SharingManagerBaseUrlChina
        {
            get { return ResourceManager.GetString("SharingManagerBaseUrlChina", Culture); }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Windows.Media;
using Nokia.Maps.Resources;
using Nokia.Maps.Services;

namespace Nokia.Maps
{
    /// <summary>
    /// The tiles of one map mode (scheme) of the tile service, as a multiscale image whose deepest
    /// level is maxZoomLevel: tileSize pixels at zoom 0, doubling with each level.
    /// </summary>
    public class TileSource : MultiScaleTileSource
    {
        private readonly int tileSize;

        public TileSource(string scheme, int tileSize, int maxZoomLevel, ITileOverlay overlay)
            : base(FullSize(tileSize, maxZoomLevel), FullSize(tileSize, maxZoomLevel), tileSize, tileSize, 0)
        {
            this.tileSize = tileSize;
            Scheme = scheme;
            TileOverlay = overlay;
        }

        public string Scheme { get; private set; }

        public ITileOverlay TileOverlay { get; set; }

        /// <summary>
        /// Level n of a multiscale image is 2^n pixels wide, so zoom 0, a single tile, is level
        /// log2(tileSize); the levels above it have no tiles.
        /// </summary>
        protected override void GetTileLayers(int tileLevel, int tilePositionX, int tilePositionY, IList<object> tileImageLayerSources)
        {
            int zoomLevel = tileLevel - (int)Math.Round(Math.Log(tileSize, 2));
            if (zoomLevel < 0)
            {
                return;
            }

            RequestURL url = new RequestURL((Configuration.UseChinaServers ? Uris.MapTileBaseUrlChina : Uris.MapTileBaseUrl)
                + "tile/" + Scheme + "/" + zoomLevel + "/" + tilePositionX + "/" + tilePositionY + "/" + tileSize);
            url.AppendQuery("app_id", RequestURL.UrlEncode(Configuration.ApplicationId));
            url.AppendQuery("token", RequestURL.UrlEncode(Configuration.AuthenticationToken));
            tileImageLayerSources.Add(new Uri(url.ToString()));
        }

        private static int FullSize(int tileSize, int maxZoomLevel)
        {
            return (int)Math.Min(int.MaxValue, tileSize * Math.Pow(2, maxZoomLevel));
        }
    }
}

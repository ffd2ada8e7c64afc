using System;
using System.Windows.Media;

namespace Nokia.Maps
{
    /// <summary>
    /// The tiles of one map mode (scheme) of the tile service, as a multiscale image whose deepest
    /// level is maxZoomLevel: tileSize pixels at zoom 0, doubling with each level.
    /// </summary>
    public class TileSource : MultiScaleTileSource
    {
        public TileSource(string scheme, int tileSize, int maxZoomLevel, ITileOverlay overlay)
            : base(FullSize(tileSize, maxZoomLevel), FullSize(tileSize, maxZoomLevel), tileSize, tileSize, 0)
        {
            Scheme = scheme;
            TileOverlay = overlay;
        }

        public string Scheme { get; private set; }

        public ITileOverlay TileOverlay { get; set; }

        private static int FullSize(int tileSize, int maxZoomLevel)
        {
            return (int)Math.Min(int.MaxValue, tileSize * Math.Pow(2, maxZoomLevel));
        }
    }
}

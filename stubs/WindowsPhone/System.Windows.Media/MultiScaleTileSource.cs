// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.MultiScaleTileSource.
using System.Collections.Generic;

namespace System.Windows.Media
{
    public abstract partial class MultiScaleTileSource : DependencyObject
    {
        protected MultiScaleTileSource(int imageWidth, int imageHeight, int tileWidth, int tileHeight, int tileOverlap)
        {
            ImageWidth = imageWidth; ImageHeight = imageHeight; TileWidth = tileWidth; TileHeight = tileHeight; TileOverlap = tileOverlap;
        }
        protected MultiScaleTileSource(long imageWidth, long imageHeight, int tileWidth, int tileHeight, int tileOverlap)
            : this((int)Math.Min(int.MaxValue, imageWidth), (int)Math.Min(int.MaxValue, imageHeight), tileWidth, tileHeight, tileOverlap) { }

        internal int ImageWidth { get; private set; }
        internal int ImageHeight { get; private set; }
        internal int TileWidth { get; private set; }
        internal int TileHeight { get; private set; }
        internal int TileOverlap { get; private set; }

        protected abstract void GetTileLayers(int tileLevel, int tilePositionX, int tilePositionY, IList<object> tileImageLayerSources);

        /// <summary>
        /// Does nothing here, where the phone runtime reloads that tile.
        /// </summary>
        protected void InvalidateTileLayer(int level, int tilePositionX, int tilePositionY, int tileLayer) { }
    }
}

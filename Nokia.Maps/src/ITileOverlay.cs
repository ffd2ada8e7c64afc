namespace Nokia.Maps
{
    /// <summary>
    /// An overlay drawn over the base map's tiles; the map hands it to each TileSource.
    /// </summary>
    public interface ITileOverlay
    {
    }
}

/*
 * Tile resolution options: Auto is -1, and each other value equals its name's number.
 */
namespace Nokia.Maps
{
    internal enum MapTileResolution
    {
        Auto = -1,
        R128 = 128,
        R256 = 256
    }
}

using System.Windows;

namespace Nokia.Maps
{
    /// <summary>
    /// Descibes where the anchor point of the icon is. The default value is
    /// <seealso cref="F:Nokia.Maps.MapIconAnchorPoint.BottomMiddle"/>. <seealso cref="F:Nokia.Maps.MapIconAnchorPoint.None"/> implies that the offset will be ignored too.
    /// </summary>
    public enum MapIconAnchorPoint
    {
        /// <summary>
        /// Specifies that no Anchor is used, i.e. do not apply any shift to the icon position.
        /// </summary>
        None = 0,
        /// <summary>
        /// The top-left corner of the icon is aligned with the geo-coordinate.
        /// </summary>
        TopLeft = 0x24,
        /// <summary>
        /// The middle of the top edge of the icon is aligned with the
        /// geo-coordinate.
        /// </summary>
        TopMiddle = 0x22,
        /// <summary>
        /// The top-right corner of the icon is aligned with the geo-coordinate.
        /// </summary>
        TopRight = 0x21,
        /// <summary>
        /// The left edge of the icon is aligned with the geo-coordinate.
        /// </summary>
        MiddleLeft = 0x14,
        /// <summary>
        /// The center of the icon is aligned with the geo-coordinate.
        /// </summary>
        Center = 0x12,
        /// <summary>
        /// The right edge of the icon is aligned with the geo-coordinate.
        /// </summary>
        MiddleRight = 0x11,
        /// <summary>
        /// The bottom-left corner of the icon is aligned with the geo-coordinate.
        /// </summary>
        BottomLeft = 0x0C,
        /// <summary>
        /// The middle of the bottom edge of the icon is aligned with the
        /// geo-coordinate.
        /// </summary>
        BottomMiddle = 0x0A,
        /// <summary>
        /// The bottom-right corner of the icon is aligned with the geo-coordinate.
        /// </summary>
        BottomRight = 0x09
    }
}

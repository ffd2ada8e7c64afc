/*
 * Shows an image on the map as an overlay and shifts its position so that a chosen anchor point of
 * the image, rather than its top-left corner, sits at the map position. The Source, Width, Height
 * and AnchorPoint setters each call UpdateAnchorPoint. UpdateAnchorPoint removes the shift it
 * applied last time from base.PositionOrigin and adds a new shift worked out from the anchor's
 * flag bits. The previousOffset field remembers that shift, so the PositionOrigin getter can hand
 * callers back their unshifted value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Nokia.Maps
{
    public class MapIcon : MapOverlay
    {
        private Uri source;
        private Image image;
        private BitmapImage bitmapImage;
        private MapIconAnchorPoint anchorPoint;
        /// <summary>
        /// The shift currently added to base.PositionOrigin. It starts at zero, meaning no shift
        /// has been applied yet.
        /// </summary>
        private Point previousOffset = new Point();


        public MapIcon() : base()
        {
            // The default size is 60 by 60 units.
            image = new Image { Width = 60, Height = 60, };
        }

        public MapIcon(double width, double height) : base()
        {
            if (width < 0)
                throw new ArgumentOutOfRangeException("width", "Width must not be negative.");
            if (height < 0)
                throw new ArgumentOutOfRangeException("height", "Height must not be negative.");

            image = new Image { Width = width, Height = height, };
        }

        public Uri Source
        {
            get
            {
                return source;
            }
            set
            {
                if (source != value)
                {
                    source = value;
                    if (bitmapImage != null)
                    {
                        bitmapImage = null;
                    }
                    bitmapImage = source != null ? new BitmapImage(source) : null;
                    image.Source = bitmapImage;
                    // The image becomes the overlay's content only once a Source has been
                    // assigned.
                    Content = image;

                    // The anchor offset depends on the image size, so it is recomputed here as
                    // well as when the size changes.
                    if (anchorPoint != MapIconAnchorPoint.TopLeft)
                        UpdateAnchorPoint();
                }
            }
        }

        public double Width
        {
            get
            {
                return image.Width;
            }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("Width", "Width must not be negative.");

                // Changing the size moves any centred or far-edge anchor, so the offset must be
                // recomputed.
                if (image.Width != value)
                {
                    image.Width = value;
                    if (anchorPoint != MapIconAnchorPoint.TopLeft)
                        UpdateAnchorPoint();
                }
            }
        }

        public double Height
        {
            get
            {
                return image.Height;
            }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("Height", "Height must not be negative.");

                if (image.Height != value)
                {
                    image.Height = value;
                    if (anchorPoint != MapIconAnchorPoint.TopLeft)
                        UpdateAnchorPoint();
                }
            }
        }
        /// <summary>
        /// Gets or sets the anchor point of the icon.
        /// </summary>
        public MapIconAnchorPoint AnchorPoint
        {
            get
            {
                return anchorPoint;
            }
            set
            {
                if (anchorPoint != value)
                {
                    anchorPoint = value;
                    UpdateAnchorPoint();
                }
            }
        }

        public override Point PositionOrigin
        {
            get
            {
                var origin = base.PositionOrigin;
                // Subtracts the applied shift, so callers read back the origin they set rather
                // than the shifted one.
                origin.X -= previousOffset.X;
                origin.Y -= previousOffset.Y;
                return origin;
            }
            set
            {
                base.PositionOrigin = value;
                // The incoming value is unshifted. Zeroing the offset first stops
                // UpdateAnchorPoint from subtracting an old shift that this value never had.
                previousOffset = new Point();
                UpdateAnchorPoint();
            }
        }

        /// <summary>
        /// Vertical bits 0x20, 0x10 and 0x8 give offsets of 0, -Height/2 and -Height, and the
        /// higher bit wins. The horizontal bits 0x4, 0x2 and 0x1 work the same way with Width. An
        /// axis with none of its bits set gets no shift. For example, with a 60x60 icon, bits 0x10
        /// and 0x2, and an origin of (100,100) with no earlier shift, the base origin becomes
        /// (70,70) and the getter still returns (100,100).
        /// </summary>
        private void UpdateAnchorPoint()
        {
            var ap = (int)anchorPoint;
            var offset = new Point();

            if ((ap & 0x20) == 0x20)
                offset.Y = 0;
            else if ((ap & 0x10) == 0x10)
                offset.Y = -Height / 2;
            else if ((ap & 0x8) == 0x8)
                offset.Y = -Height;

            if ((ap & 0x4) == 0x4)
                offset.X = 0;
            else if ((ap & 0x2) == 0x2)
                offset.X = -Width / 2;
            else if ((ap & 0x1) == 0x1)
                offset.X = -Width;

            // The old shift must be subtracted before previousOffset is overwritten; otherwise
            // shifts would pile up on every call.
            var originalPosition = base.PositionOrigin;
            originalPosition.X -= previousOffset.X;
            originalPosition.Y -= previousOffset.Y;
            previousOffset = offset;
            originalPosition.X += offset.X;
            originalPosition.Y += offset.Y;
            base.PositionOrigin = originalPosition;
        }
    }
}

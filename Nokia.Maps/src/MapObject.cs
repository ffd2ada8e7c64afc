using System.Windows;
using System.Windows.Media;
using Nokia.Maps.MapCanvas;

namespace Nokia.Maps
{
    /// <summary>
    /// Base class for map objects that are object that can be added to a <see cref="Map"/>
    /// </summary>
    public abstract class UserObject
    {
        /// <summary>
        /// Gets or sets the value that determines if the map object is visible or not.
        /// </summary>
        public abstract bool Visible { get; set; }

        /// <summary>
        /// Indicates id the object is selectable on the Map. 
        /// </summary>
        public bool IsSelectable { get; set; }
    }

    /// <summary>
    /// Base class for drawable objects that can be added to the map.
    /// </summary>
    public abstract class MapObject : UserObject
    {
        /// <summary>
        /// Set when the object is added to a map; null otherwise.
        /// </summary>
        private Map map;

        /// <summary>
        /// Visible reads and writes this element, so derived classes must never return null here.
        /// </summary>
        public abstract UIElement Content { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapObject"/> class.
        /// </summary>
        protected internal MapObject()
        {
        }

        /// <summary>
        /// Gets or sets the value that determines if the map object is visible or not.
        /// 
        /// <seealso cref="UserObject"/>
        /// 
        /// </summary>
        public override bool Visible
        {
            get
            {
                return this.Content.Visibility == Visibility.Visible;
            }
            set
            {
                // A hidden object is collapsed and takes no layout space.
                this.Content.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        internal static Color NokiaBlue
        {
            get
            {
                // Fully opaque, alpha 0xff.
                return Color.FromArgb(0xff, 0x52, 0x00, 0xd2);
            }
        }

        internal static Color NokiaBlueSemiTransparent
        {
            get
            {
                // Same colour with alpha 0x64, that is 100 of 255 or about 39% opaque. MapPolygon
                // uses it as its default fill.
                return Color.FromArgb(0x64, 0x52, 0x00, 0xd2);
            }
        }

        /// <summary>
        /// The map this map object belongs to. Set when map object is added to map otherwise
        /// null. Internal setter since the service side shouldn't be able to set this.
        /// </summary>
        internal virtual Map Map
        {
            get
            {
                return this.map;
            }

            // Shapes override this to start or stop following zoom changes when the map is
            // assigned.
            set
            {
                this.map = value;
            }
        }
    }
}

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Device.Location;


namespace Nokia.Maps
{
    /// <summary>
    /// Holds the stroke settings and geo path of a drawn shape; none of the values are checked
    /// here.
    /// </summary>
    internal class ShapeProperties
    {

        /// <summary>
        /// Returns the collection of the path's geo coordinates
        /// </summary>
        public readonly ObservableCollection<GeoCoordinate> Path = new ObservableCollection<GeoCoordinate>();

        /// <summary>
        /// By default the shape is undashed, with flat caps, mitred joins and a semi-transparent
        /// stroke.
        /// </summary>
        public ShapeProperties()
    {
      // Both dash lengths start equal, and the stroke is a tenth of one dash length (0.000003
      // against 0.00003).
      DashPrimaryLength = 0.00003;
      DashSecondaryLength = 0.00003;
      StrokeThickness = 0.000003;
      StrokeColor = MapObject.NokiaBlueSemiTransparent;
      LineCap = PenLineCap.Flat;
      LineJoin = PenLineJoin.Miter;
    }

    /// <summary>
    /// Gets or sets whether the shape is dashed or not.
    /// </summary>
    public bool Dashed { get; set; }

    /// <summary>
    /// Gets or sets the length of the primary dash. Primary dashes will be 
    /// separated by 2 times the primary dash length. The dash length is
    /// positive if the direction of the shape is the same as that of the
    /// dash, and negative if they are different.
    /// </summary>
    public double DashPrimaryLength { get; set; }

    /// <summary>
    /// Gets or sets the length of secondary dash. Secondary dashes will be
    /// in between the primary dashes, separated by 1 times the primary
    /// dash length on either side. It is an error for the secondary 
    /// dash length to be greater or equal to the primary dash length.
    /// </summary>
    public double DashSecondaryLength { get; set; } 

    /// <summary>
    /// Gets ox sets the stroke thickness of the shape.
    /// </summary>
    public double StrokeThickness { get; set; }

    /// <summary>
    /// Gets or sets the stroke colour of the shape.
    /// </summary>
    public Color StrokeColor { get; set; }

    /// <summary>
    /// Gets or sets the type of end to use on open-ended shapes.
    /// </summary>
    public PenLineCap LineCap { get; set; }

    /// <summary>
    /// Gets or sets how the turning point between two lines will be drawn.
    /// </summary>
    public PenLineJoin LineJoin { get; set; }
  }
}

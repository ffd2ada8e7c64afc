using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace Nokia.Maps
{
  /// <summary>
  /// A layer containing <see cref="MapOverlay"/> objects. The individual overlays
  /// are positioned on the layer automatically based on their respective 
  /// <see cref="Nokia.Maps.MapTransformCenter">transform centers</see>, as well
  /// as their <see cref="MapObject.PositionOrigin"/>.
  /// </summary>
  /// <remarks>Several layers can be added to a single map, as direct children
  /// of the map. In that case the layers are rendered on top of each other,
  /// starting with the first layer in the collection.
  /// If it is necessary to arrange any MapOverlays with regards to each other,
  /// they should be placed on the same layer. Arrangements of overlays on 
  /// different layers may be non-deterministic.
  /// </remarks>
  public class MapLayer
  {
    /// <summary>
    /// The children of the layer
    /// </summary>
    public IList<MapOverlay> Children { get; private set; }

    private Canvas canvas;
    /// <summary>
    /// Gets the native content of the MapLayer.
    /// </summary>
    internal Canvas Content
    {
      get { return canvas; }
    }

    private Map map;
    /// <summary>
    /// Gets or sets the Map on which this layer is shown.
    /// </summary>
    internal Map Map 
    { 
      get { return map; } 
      set 
      {
        // Only current children get the new map here; children added later take it in the
        // collection handler.
        map = value;
        foreach (var overlay in Children)
        {
          overlay.Map = map;
        }
      }
    }

    private Visibility visibility;
    /// <summary>
    /// Gets or sets the visibility of this layer and its children.
    /// </summary>
    public Visibility Visibility 
    { 
      get { return visibility; } 
      set 
      { 
        // Children get a value only when the layer's value changes, so a child changed directly
        // keeps its own value until then.
        if (visibility != value)
        {
          visibility = value;
          foreach (var overlay in Children)
          {
            overlay.Visibility = value;
          }
        }
      } 
    }

    private double opacity;
    /// <summary>
    /// Gets or sets the opacity of this layer and its children.
    /// </summary>
    /// <remarks>
    /// Overlapping MapObjects will not blend correctly.
    /// </remarks>
    public double Opacity 
    { 
      get { return opacity; } 
      set 
      { 
        if (opacity != value)
        {
          opacity = value;
          foreach (var overlay in Children)
          {
            overlay.Opacity = value;
          }
        }
      } 
    }

    public MapLayer() : base()
    {
      // A Silverlight Canvas does not clip its children by default, so overlays placed outside
      // this 1 by 1 canvas still show.
      canvas = new Canvas { Width = 1, Height = 1 };
      // Overlays added later copy this value, so a new layer leaves them fully opaque; visibility
      // starts as Visible.
      opacity = 1;

      var children = new ObservableCollection<MapOverlay>();
      // The handler is attached before Children is exposed, so every added overlay is set up.
      children.CollectionChanged += new NotifyCollectionChangedEventHandler(CollectionChangedEventHandler);
      Children = children;
    }

    private void CollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e)
    {
      switch (e.Action)
      {
        // Removed overlays are detached from both the map and the layer.
        case NotifyCollectionChangedAction.Remove:
          if (null != e.OldItems)
          {
            foreach (var overlay in e.OldItems)
            {
              var mapObject = (MapOverlay)overlay;
              mapObject.Map = null;
              mapObject.Layer = null;
            }
          }
          break;
        case NotifyCollectionChangedAction.Add:
        // Replace detaches the replaced items from the map and the layer, then sets up the incoming items.
        case NotifyCollectionChangedAction.Replace:
          if (null != e.OldItems)
          {
            foreach (var overlay in e.OldItems)
            {
              var mapObject = (MapOverlay)overlay;
              mapObject.Map = null;
              mapObject.Layer = null;
            }
          }
          if (null != e.NewItems)
          {
            foreach (var overlay in e.NewItems)
            {
              var mapObject = (MapOverlay)overlay;
              mapObject.Layer = this;
              mapObject.Map = map;
              // New overlays take the layer's visibility and opacity in place of their own.
              mapObject.Visibility = visibility;
              mapObject.Opacity = opacity;
            }
          }
          break;
        case NotifyCollectionChangedAction.Reset:
          // Reset brings no OldItems, so overlays are not detached; only the canvas is emptied.
          canvas.Children.Clear();
          break;
        default:
          break;
      }
    }
  }
}

using System.Device.Location;

namespace Nokia.Maps.Services
{
  /// <summary>
  /// Configuration for route types useful for automobiles.
  /// </summary>
  public class CarRouteConfiguration : RouteConfiguration
  {
    /// <summary>
    /// Initialises a new instance of the <see cref="CarRouteConfiguration"/> class.
    /// </summary>
    public CarRouteConfiguration()
    {
      // Parks and dirt roads are strongly avoided by default; every other road type starts with no
      // preference.
      BoatFerry = PreferenceLevel.None;
      MotorWay = PreferenceLevel.None;
      Park = PreferenceLevel.StronglyAvoid;
      TollRoad = PreferenceLevel.None;
      Tunnel = PreferenceLevel.None;
      RailFerry = PreferenceLevel.None;
      DirtRoad = PreferenceLevel.StronglyAvoid;
    }

    /// <summary>
    /// Gets or sets stronghold level for boat ferry connections.
    /// </summary>
    public PreferenceLevel BoatFerry { get; set; }
    /// <summary>
    /// Gets or sets stronghold level for usage of motor ways.
    /// </summary>
    public PreferenceLevel MotorWay { get; set; }
    /// <summary>
    /// Gets or sets stronghold level for passing areas designated as parks or forests.
    /// </summary>
    public PreferenceLevel Park { get; set; }
    /// <summary>
    /// Gets or sets stronghold level for toll roads.
    /// </summary>
    public PreferenceLevel TollRoad { get; set; }
    /// <summary>
    /// Gets or sets stronghold level for usage of tunnels.
    /// </summary>
    public PreferenceLevel Tunnel { get; set; }
    /// <summary>
    /// Gets or sets stronghold level for rail ferry connections.
    /// </summary>
    public PreferenceLevel RailFerry { get; set; }
    /// <summary>
    /// Gets or sets stronghold level for usage of dirt roads.
    /// </summary>
    public PreferenceLevel DirtRoad { get; set; }
    /// <summary>
    /// Gets configuration route transport mode.
    /// </summary>
    /// <returns>Always Route.TransportMode.Car.</returns>
    internal override RouteTransportMode TransportMode
    {
      // The mode is fixed to Car, whatever the preference values are.
      get { return RouteTransportMode.Car; }
    }
  }
}

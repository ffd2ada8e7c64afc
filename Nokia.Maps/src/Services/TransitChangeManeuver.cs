using System.Device.Location;
using System.Linq;

namespace Nokia.Maps.Services
{
  /// <summary>
  /// Indicates a manuever where a change of transit mode or line is required.
  /// For intermediate maneuver the change is always about transit line. For last 
  /// maneuver it may also be about a mode change from transit to pedestrian.
  /// </summary>
  public class TransitChangeManeuver : RouteManeuver
  {
    /// <summary>
    /// Gets the from station.
    /// </summary>
    /// <value>
    /// From station.
    /// </value>
    public TransitStationInfo FromStation { get; internal set; }   
    /// <summary>
    /// Gets the to station.
    /// </summary>
    /// <value>
    /// To station.
    /// </value>
    public TransitStationInfo ToStation { get; internal set; }
  }
}

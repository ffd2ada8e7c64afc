using System.Device.Location;

namespace Nokia.Maps.Services
{
  /// <summary>
  /// Indication that maneuver is a passing roundabout with exit at given direction.
  /// </summary>
  public class RoundaboutExitManeuver : RouteManeuver
  {
    /// <summary>
    /// The direction of the exit.
    /// </summary>
    public Direction Direction { get; internal set; }
    /// <summary>
    /// The number of the exit.
    /// </summary>
    public int Exit { get; internal set; }
  }
}

using System.Device.Location;

namespace Nokia.Maps.Services
{
  /// <summary>
  /// An instruction to exit road at point of maneuver while keeping 
  /// going at given direction.
  /// </summary>
  public class ExitManeuver : RouteManeuver
  {
    /// <summary>
    /// The direction.
    /// </summary>
    public Direction Direction { get; internal set; }
  }
}

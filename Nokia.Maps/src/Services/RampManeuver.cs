namespace Nokia.Maps.Services
{
    /// <summary>
    /// An instruction to take the ramp at the point of maneuver on the given side.
    /// </summary>
    public class RampManeuver : RouteManeuver
    {
        public Direction Direction { get; internal set; }
    }
}

namespace Nokia.Maps.Services
{
    /// <summary>
    /// An instruction to turn at the point of maneuver towards the given direction.
    /// </summary>
    public class TurnManeuver : RouteManeuver
    {
        public Direction Direction { get; internal set; }
    }
}

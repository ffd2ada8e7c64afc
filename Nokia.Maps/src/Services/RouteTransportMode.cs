/*
 * Internal travel mode choice: Car is 0 and is the default, then Pedestrian 1 and Transit 2.
 */
namespace Nokia.Maps.Services
{
	internal enum RouteTransportMode
	{
		// Fields
		Car = 0,
		Pedestrian = 1,
		Transit = 2,
	}
}

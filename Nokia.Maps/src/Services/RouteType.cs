/*
 * Route choices numbered 0 to 3, with Fastest as the default value.
 */
namespace Nokia.Maps.Services
{
	public enum RouteType
	{
		// Fields
		Fastest = 0,
		Shortest = 1,
		Economic = 2,
		Scenic = 3,
	}
}

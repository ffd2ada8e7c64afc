/*
 * Eight compass points, numbered clockwise from North at 1, with None at 0.
 */
namespace Nokia.Maps.Services
{
	public enum Heading
	{
		// Fields
		None = 0,
		North = 1,
		NorthEast = 2,
		East = 3,
		SouthEast = 4,
		South = 5,
		SouthWest = 6,
		West = 7,
		NorthWest = 8,
	}
}

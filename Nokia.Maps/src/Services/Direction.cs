/*
 * Two-valued side choice: Left is 0 and is the default, Right is 1.
 */
namespace Nokia.Maps.Services
{
	public enum Direction
	{
		// Fields
		Left = 0,
		Right = 1,
	}
}

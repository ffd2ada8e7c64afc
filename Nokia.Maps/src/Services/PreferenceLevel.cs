/*
 * Symmetric scale from Exclude at -3 to Include at 3, with None at 0.
 */
namespace Nokia.Maps.Services
{
	public enum PreferenceLevel
	{
		// Fields
		Exclude = -3,
		StronglyAvoid = -2,
		Avoid = -1,
		None = 0,
		Prefer = 1,
		StronglyPrefer = 2,
		Include = 3,
	}
}

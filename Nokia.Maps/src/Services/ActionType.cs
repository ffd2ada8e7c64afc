/*
 * Lists action kinds such as departing, arriving, forks, turns, ramps, ferries and transit moves,
 * numbered 0 to 21 with Unknown last.
 */
namespace Nokia.Maps.Services
{
	public enum ActionType
	{
		// Fields
		Depart = 0,
		Arrive = 1,
		Continue = 2,
		MiddleFork = 3,
		LeftFork = 4,
		RightFork = 5,
		SlightRightTurn = 6,
		RightTurn = 7,
		SharpRightTurn = 8,
		SlightLeftTurn = 9,
		LeftTurn = 10,
		SharpLeftTurn = 11,
		RightUTurn = 12,
		LeftUTurn = 13,
		Ramp = 14,
		Exit = 15,
		NameChange = 16,
		Ferry = 17,
		RoundaboutExit = 18,
		TransitTravel = 19,
		TransitChange = 20,
		Unknown = 21,
	}
}

/*
 * Game modes, with Null as 0 and Training through Tournament numbered 1 to 4.
 */
namespace JalnoVik.Game
{
	public enum GameType
	{
		Null = 0,
		Training = 1,
		Conquest = 2,
		Challenge = 3,
		Tournament = 4
	}
}

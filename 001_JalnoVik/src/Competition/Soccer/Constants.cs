namespace JalnoVik.Competition.Soccer
{
	public enum EnemyDirection 
	{
		Normal, Reverse
	}

	public enum EnemyStatus
	{
		Patrol, Chase, Tackle
	}

	public enum EnemyType
	{
		Stay, Patrol, HalfPatrol, VerticalPatrol, ReverseCircle, Circle
	}

	/// <summary>
	/// Adds Stop, which the global and Rowing GameState lack. These are separate types with no
	/// implicit conversion between them.
	/// </summary>
	public enum GameState
	{
		None, Start, Finish, Stop
	}

	public enum EnemyRotate
	{
		Left, Right, Front, Back
	}

	public enum Status
	{
		Idle, Rotate, Moving, Return, Kick
	}

	public enum Motion
	{
		Slow, Normal
	}

	public enum HitSide
	{
		None, Left, Right
	}
}

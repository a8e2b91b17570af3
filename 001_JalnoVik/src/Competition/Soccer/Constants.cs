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

	/// <summary>
	/// Indices of a football unit's three statuses, in the order the team menu labels them
	/// (Dribble Speed, Stamina, Move Cooldown).
	/// </summary>
	public enum AttributeType
	{
		DRIBBLE_SPEED, STAMINA, MOVE_SPEED
	}
}

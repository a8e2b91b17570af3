namespace JalnoVik.Competition.Rowing
{
	public enum GameState
	{
		None, Start, Finish
	}

	/// <summary>
	/// Unlike the global StuckSide, this one has no Center member.
	/// </summary>
	public enum StuckSide
	{
		None, Right, Left
	}

	public enum LastRotate
	{
		None, Right, Left
	}


	/// <summary>
	/// Normal is 0, so a RowingTrigger left unset removes the logs and stones it touches.
	/// </summary>
	public enum TriggerState
	{
		Normal, BoatBack
	}

	/// <summary>
	/// Indices of a rowing unit's three statuses, in the order the team menu labels them.
	/// </summary>
	public enum RowingStatus
	{
		PaddlingSpeed, Hydrodynamics, PaddlingStrength
	}

	public enum Type
	{
		Log,
		Stone,
		Whirlpool
	}
}

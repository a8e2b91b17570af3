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


	public enum TriggerState
	{
		BoatBack
	}

	public enum Type
	{
		Log,
		Stone,
		Whirlpool
	}
}

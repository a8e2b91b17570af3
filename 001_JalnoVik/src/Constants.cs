/// <summary>
/// Global enums for challenge progress, game state, stuck side and last rotation.
/// </summary>
public enum ChallengeState
{
	None,
	Challenging,
	ChallengePlaying,
	ChallengeDone
}

public enum GameState
{
	None,
	Start,
	Finish
}

public enum StuckSide
{
	None,
	Right,
	Left,
	Center
}

public enum LastRotate
{
	None,
	Right,
	Left
}

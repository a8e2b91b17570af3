/*
 * Rowing training states, where Start is 0 and so the default.
 */
namespace JalnoVik.Training.Rowing
{
	public enum GameState
	{
		Start, Finish
	}
}

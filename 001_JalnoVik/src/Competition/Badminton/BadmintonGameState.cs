/*
 * Phases of a badminton match: none, serving, rally, then over.
 */
namespace JalnoVik.Competition.Badminton
{
	public enum BadmintonGameState
	{
		None, Serving, Rally, Over
	}
}

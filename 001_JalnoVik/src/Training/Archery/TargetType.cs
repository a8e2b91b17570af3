/*
 * Archery training target positions: none, top, or bottom.
 */
namespace JalnoVik.Training.Archery
{
	public enum TargetType
	{
		None,
		Top,
		Bottom
	}
}

/*
 * Pole vault training phases: initialize, idle, calculate, jump, then over.
 */
namespace JalnoVik.Training.PoleVault
{
	public enum PoleVaultTrainingState
	{
		Initialize,
		Idle,
		Calculate,
		Jump,
		Over
	}
}

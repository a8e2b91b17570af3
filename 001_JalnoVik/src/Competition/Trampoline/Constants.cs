namespace JalnoVik.Competition.Trampoline
{
	/// <summary>
	/// Indices of a trampoline unit's three statuses, in the order the team menu labels them.
	/// </summary>
	public enum Status
	{
		Acrobatic, JumpingPower, RotateSkill
	}
}

/*
 * Null is -1, so a default-initialized Gender is Male, not Null.
 */
namespace JalnoVik.Character
{
	public enum Gender
    {
		Null = -1, Male = 0, Female = 1
    }
}

/*
 * Stages of the gacha reveal, from initializing through whistle and character reveal to finished.
 */
namespace JalnoVik.Gacha
{
	public enum GachaState 
	{
        Initializing,
        WhistleReveal, 
        WhistleBlowing, 
        CharacterEntry, 
        CharacterRevealing,
        Finished
	}
}

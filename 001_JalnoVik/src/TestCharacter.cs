/*
 * Context-menu helper that clones the GameObject CharacterFactory returns for Gender.Null.
 */
using JalnoVik.Character;
using UnityEngine;

public class TestCharacter : MonoBehaviour
{
	[ContextMenu("CreateCharacter")]
	private void CreateCharacter()
	{
		GameObject avatar = CharacterFactory.GetCharacter(Gender.Null);
		Instantiate(avatar);
	}
}

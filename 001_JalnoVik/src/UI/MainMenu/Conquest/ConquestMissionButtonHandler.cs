/*
 * Button that, on release, broadcasts its event with itself, the UpAsButton state and its
 * MissionPanel, so a listener knows which mission row was tapped.
 */
namespace JalnoVik.UI.MainMenu.Conquest
{
	using CyroNix.UI;
	using CyroNix.Utility;
	using UnityEngine;
	using UnityEngine.UI;

	public class ConquestMissionButtonHandler : ButtonHandler 
	{
		[Header("")]
		[SerializeField] private MissionPanel missionPanel;

		protected override void DoTouchUpAsButtonEvent()
		{
			Messenger.Broadcast<ButtonHandler, ButtonState, MissionPanel>(eventName, this, ButtonState.UpAsButton, missionPanel);
		}
	}
}

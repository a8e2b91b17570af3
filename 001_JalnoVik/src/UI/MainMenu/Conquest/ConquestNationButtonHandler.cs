/*
 * Scroll-view button that, on release, broadcasts its event with itself, the UpAsButton state and
 * its ConquestNationPanel, so a listener knows which nation was tapped.
 */
namespace JalnoVik.UI.MainMenu.Conquest
{
	using CyroNix.UI;
	using CyroNix.Utility;
	using UnityEngine;
	using UnityEngine.UI;

	public class ConquestNationButtonHandler : ScrollViewButton
	{
		[Header("")]
		[SerializeField] private ConquestNationPanel conquestNationPanel;

		protected override void DoTouchUpAsButtonEvent()
		{
			Messenger.Broadcast<ButtonHandler, ButtonState, ConquestNationPanel>(eventName, this, ButtonState.UpAsButton, conquestNationPanel);
		}
	}
}

/*
 * Claim button on a reward box; on release it broadcasts its event with the ConquestRewardBox so
 * the listener can read which reward to claim.
 */
namespace JalnoVik.UI.MainMenu.Conquest
{
	using CyroNix.UI;
	using CyroNix.Utility;
	using UnityEngine;
	using UnityEngine.UI;

	public class ConquestRewardButtonHandler : ScrollViewButton
	{
		[SerializeField] private ConquestRewardBox conquestRewardBox;

		protected override void DoTouchUpAsButtonEvent()
		{
			// Falls back to a ConquestRewardBox on the same GameObject when none was assigned, and
			// keeps it for later taps.
			if (conquestRewardBox == null)
			{
				conquestRewardBox = gameObject.GetComponent<ConquestRewardBox>();
			}
			Messenger.Broadcast<ButtonHandler, ButtonState, ConquestRewardBox>(eventName, this, ButtonState.UpAsButton, conquestRewardBox);
		}
	}
}

/*
 * A button that broadcasts touch-up on its set event name with its TeamBookBox attached, looking
 * the box up on its own GameObject if none was assigned.
 */
using UnityEngine;
using CyroNix.UI;
using CyroNix.Utility;

namespace JalnoVik.UI.MainMenu.Team
{
	public class TeamBookQuantityButtonHandler : ButtonHandler
	{
		[SerializeField]
		private	TeamBookBox			teamBookBox;

		public	void SetQuantityButton(string _eventName)
		{
			eventName = _eventName;
		}

		protected override void DoTouchUpAsButtonEvent()
		{
			if(teamBookBox == null)
			{
				teamBookBox = this.gameObject.GetComponent<TeamBookBox>();
			}

			Messenger.Broadcast<ButtonHandler, ButtonState, TeamBookBox>(eventName, this, ButtonState.UpAsButton, teamBookBox);
		}
	}
}

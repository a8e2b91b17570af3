/*
 * A scroll-view button that, when released as a button press, broadcasts its event together with
 * the FriendGroup row it belongs to, so that a single listener can tell the rows apart.
 */
using UnityEngine;

using CyroNix.Utility;
using CyroNix.UI;

namespace JalnoVik.UI.MainMenu.Challenge
{
	public class FriendButtonHandler : ScrollViewButton
	{
		[HeaderAttribute("")]
		[SerializeField] private FriendGroup friendGroup;

		protected override void DoTouchUpAsButtonEvent()
		{
			Messenger.Broadcast<ButtonHandler, ButtonState, FriendGroup>(eventName, this, ButtonState.UpAsButton, friendGroup);
		}
	}
}

/*
 * Turns a tap on a trophy box into a Messenger broadcast under the inherited event name. The
 * serialized type string picks the payload: "Common" sends the handler, the UpAsButton state and
 * the box, while "Change" and "Claim" send only the cast box.
 */
using UnityEngine;
using UnityEngine.UI;
using CyroNix.Utility;
using CyroNix.UI;

namespace JalnoVik.UI.MainMenu.Profile
{
	public class TrophyBoxButtonHandler : ScrollViewButton {

        [SerializeField]
        private BaseTrophyBox trophyBox;
        [SerializeField]
        private string trophyBoxType;

		//Broadcast event by string name
		protected override void DoTouchUpAsButtonEvent()
		{
			// Any other type string broadcasts nothing. A box that is not of the cast type is sent
			// as null by the as-cast.
			if(trophyBoxType == "Common")
            {
                Messenger.Broadcast<ButtonHandler, ButtonState, CommonTrophyBox>(eventName, this, ButtonState.UpAsButton, trophyBox as CommonTrophyBox);
            }
            else if(trophyBoxType == "Change")
            {
                Messenger.Broadcast(eventName, trophyBox as ChangeTrophyBox);
            }
            else if(trophyBoxType == "Claim")
            {
                Messenger.Broadcast(eventName, trophyBox as ClaimTrophyBox);
            }

        }  

		
    }

}

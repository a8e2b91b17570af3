/*
 * Avatar tiles built on ItemBox: a box takes an avatar ID or detail, keeps the detail and draws
 * it. Its button handler, on release, broadcasts the configured event with itself, the button
 * state and that box to Messenger listeners.
 */
using JalnoVik.Data;
using UnityEngine;

namespace JalnoVik.UI.MainMenu
{
	public class CommonAvatarBox : ItemBox {

        public AvatarDetail avatarDetail;

        public void SetAvatarBoxData(string avatarID)
        {
            Debug.Log(avatarID);
            avatarDetail = AvatarData.GetAvatarData(avatarID);
            SetItemBox(avatarDetail);
        }

        public void SetAvatarBoxData(AvatarDetail _avatarDetail)
        {
            avatarDetail = _avatarDetail;
            SetItemBox(avatarDetail);
        }
    }

    public class CommonAvatarBoxButtonHandler : CyroNix.UI.ButtonHandler
    {
        [SerializeField]
        private CommonAvatarBox avatarBox;

        public void SetEventName(string _eventName)
        {
            eventName = _eventName;
        }

        protected override void DoTouchUpAsButtonEvent()
        {
            // Sends nothing unless broadcastUpAsButtonEvent is set.
            if (broadcastUpAsButtonEvent)
            {
                CyroNix.Utility.Messenger.Broadcast<CyroNix.UI.ButtonHandler, CyroNix.UI.ButtonState, CommonAvatarBox>(eventName, this, CyroNix.UI.ButtonState.UpAsButton, avatarBox);
            }
        }
    }
}

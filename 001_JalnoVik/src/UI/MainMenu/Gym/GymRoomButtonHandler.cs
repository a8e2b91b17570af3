/*
 * Turns a tap on a gym room card into a Messenger broadcast. The broadcast carries this handler,
 * the UpAsButton state and the card's GymRoomBox.
 */
using UnityEngine;
using CyroNix.Utility;
using CyroNix.UI;

namespace JalnoVik.UI.MainMenu.Gym
{
    public class GymRoomButtonHandler : ButtonHandler
    {
        [SerializeField]
        private GymRoomBox gymRoomBox;

        protected override void DoTouchUpAsButtonEvent ()
        {
            // Falls back to a GymRoomBox on the same GameObject when none is assigned in the
            // inspector.
            if (gymRoomBox == null)
                gymRoomBox = gameObject.GetComponent<GymRoomBox>();

            Messenger.Broadcast<ButtonHandler, ButtonState, GymRoomBox>(eventName, this, ButtonState.UpAsButton, gymRoomBox);
        }
    }
}

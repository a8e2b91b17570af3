/*
 * Button handler for a gym equipment card: on tap it broadcasts the equipment it was given as an
 * int, and its ActivateObject only works while the card has set its active flag.
 */
using CyroNix.UI;
using CyroNix.Utility;
using UnityEngine;

namespace JalnoVik.UI.MainMenu.Gym
{
    public class GymEquipmentButtonHandler : ButtonHandler
    {
        GymEquipment gymEquipment;
        bool isEquipmentButtonActive = false;
 
        public void SetEquipment(GymEquipment gymEquipment)
        {
            this.gymEquipment = gymEquipment;
        }

        public void SetActiveState(bool isActive)
        {
            isEquipmentButtonActive = isActive;
        }

        protected override void DoTouchUpAsButtonEvent()
        {
            // Listeners on the shared eventName tell cards apart by the trailing int, which is the
            // equipment's enum value.
            Messenger.Broadcast<ButtonHandler, ButtonState, int>(eventName, this, ButtonState.UpAsButton, (int)gymEquipment);
        }

        public override void ActivateObject()
        {
            // With the flag false, the call changes nothing. If the handler is already active, its
            // click state is also left untouched rather than reset.
            if(isEquipmentButtonActive)
            {
                if (!isActive)
                {
                    isActive = true;
                    isClickable = true;
                    isClicking = false;
                    isAsButton = false;
                    clickDelayTime = 0f;
                }
            }            
        }
    }
}

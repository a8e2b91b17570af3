/*
 * A button for an avatar goods box that sends its event with the box's goods data attached. The
 * box can also stop the button from being reactivated, for example while the item is owned.
 */
using CyroNix.UI;
using CyroNix.Utility;
using JalnoVik.Data;
using UnityEngine;

namespace JalnoVik.UI.MainMenu.Store
{
    public class AvatarPartButtonHandler : ButtonHandler
    {
        [SerializeField] AvatarPartGoodsBox avatarPartGoodsBox;
        bool isAvatarButtonActive;

        protected override void DoTouchUpAsButtonEvent()
        {
            // If the box was not assigned in the inspector, it is looked up on the same GameObject
            // the first time the button is released.
            if(avatarPartGoodsBox == null)
            {
                avatarPartGoodsBox = this.gameObject.GetComponent<AvatarPartGoodsBox>();
            }
            Messenger.Broadcast<ButtonHandler, ButtonState, AvatarPartGoodsData>(eventName, this, ButtonState.UpAsButton, avatarPartGoodsBox.goodsData);
        }

        public void SetActiveState(bool isActive)
        {
            isAvatarButtonActive = isActive;
        }

        /// <summary>
        /// Activation is skipped while SetActiveState(false) is in effect, so a disabled buy button
        /// stays inactive even when ActivateObject is called on it later.
        /// </summary>
        public override void ActivateObject()
        {
            if(isAvatarButtonActive)
            {
                if(!isActive)
                {
                    isActive = true;
                    isClickable = true;
                    isClicking = false;
                    isAsButton = false;
                    clickDelayTime = 0;
                }
            }
        }
    }
}

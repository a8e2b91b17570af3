/*
 * Broadcasts a tap on a diamond store box under the inherited event name, sending the handler, the
 * UpAsButton state and that box's ResourceGoodsData.
 */
using UnityEngine;

using CyroNix.UI;
using CyroNix.Utility;

namespace JalnoVik.UI.MainMenu.ResourceStore.Diamond
{
    public class DiamondBoxButtonHandler : ButtonHandler {

        [SerializeField]
        DiamondStoreGoodsBox diamondBox;

        //Broadcast event by string name
        protected override void DoTouchUpAsButtonEvent()
        {
            Messenger.Broadcast<ButtonHandler, ButtonState, ResourceGoodsData>( eventName, this, ButtonState.UpAsButton, diamondBox.ResourceGoodsData);
        }

    }

}

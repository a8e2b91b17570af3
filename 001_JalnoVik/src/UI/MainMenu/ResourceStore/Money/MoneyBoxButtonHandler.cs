/*
 * Broadcasts a money goods box's tap with that box's pack data attached, so the buy handler knows
 * which pack was chosen.
 */
using CyroNix.UI;
using CyroNix.Utility;
using UnityEngine;

namespace JalnoVik.UI.MainMenu.ResourceStore.Money
{
    public class MoneyBoxButtonHandler : ButtonHandler
    {
        [SerializeField] private MoneyStoreGoodsBox moneyBox;

        protected override void DoTouchUpAsButtonEvent()
        {
            Messenger.Broadcast<ButtonHandler, ButtonState, ResourceGoodsData>(eventName, this, ButtonState.UpAsButton, moneyBox.ResourceGoodsData);
        }
    }
}

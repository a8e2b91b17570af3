/*
 * Fills the recruit confirmation popup with its message and the lootbox price. The price icon is
 * money for priceType 0 and diamond otherwise. The popup is then shown with its effect, unless it
 * is already active.
 */
using CyroNix;
using JalnoVik.Data;
using TMPro;
using UnityEngine;

namespace JalnoVik.UI.MainMenu.Store
{
    public class RecruitAthletePopupPanel : BasePopupPanel
    {
        [SerializeField] SpriteRenderer priceIcon;
        [SerializeField] TextMeshPro priceText;

        public void ShowPopup(PopupDetail _popupDetail, LootboxGoodsData purchasedLootbox)
        {
            if(!isPopupActive)
            {
                popupDetail = _popupDetail;
                popupTextMessage.text = popupDetail.message;

                priceIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/resources", (purchasedLootbox.priceType == 0) ? "MoneyIcon" : "DiamondIcon");
                priceText.text = purchasedLootbox.price.ToString();

                gameObject.SetActive(true);
                DoShowEffect(ActivatePopup);
            }
        }
    }
}

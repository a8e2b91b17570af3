/*
 * Shows the purchase confirmation popup for a store item. It fills the name, goods icon and price
 * from the goods data, then runs the show effect, which ends by activating the popup. A call made
 * while the popup is already active is ignored.
 */
using UnityEngine;
using TMPro;

using CyroNix;

namespace JalnoVik.UI.MainMenu.ResourceStore
{
    public class BuyResourcePopupPanel : BasePopupPanel
    {
        [SerializeField]
        SpriteRenderer goodsIcon;
        [SerializeField]
        GameObject priceObject;
        [SerializeField]
        SpriteRenderer priceIcon;
        [SerializeField]
        TextMeshPro priceText;

        public void ShowPopup(PopupDetail _popupDetail, ResourceGoodsData purchasedResource)
        {
            if (!isPopupActive)
            {
                popupDetail = _popupDetail;
                popupTextMessage.text = purchasedResource.goodsDetail.goodsName;

                // The price row is hidden for goods whose ID starts with "STO1"; IDs need at least
                // four characters for Substring(0,4).
                if (purchasedResource.goodsDetail.goodsID.Substring(0,4) == "STO1")
                {
                    priceObject.SetActive(false);
                }
                else
                {
                    priceObject.SetActive(true);
                }
                
                // Any priceType other than Money loads the diamond icon.
                priceIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/resources", ((purchasedResource.priceType == (int)ResourceType.Money) ? "Money" : "Diamond") + "Icon");
                priceText.text = purchasedResource.price.ToString();
                goodsIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/resources", purchasedResource.goodsID);

                gameObject.SetActive(true);

                DoShowEffect(ActivatePopup);
            }
        }

    }

}

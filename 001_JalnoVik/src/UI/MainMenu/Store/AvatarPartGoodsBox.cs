/*
 * Shows one avatar part for sale. SetGoodsBox stores the data, shows the one icon matching the
 * avatar type and fills in the price. SetOwnership switches between an owned label and a price
 * with a working buy button.
 */
using CyroNix;
using JalnoVik.Data;
using TMPro;
using UnityEngine;

namespace JalnoVik.UI.MainMenu.Store
{
    public class AvatarPartGoodsBox : MonoBehaviour
    {
        public AvatarPartGoodsData goodsData;
        [SerializeField] HeadIcon headSprite;
        [SerializeField] UpperBodyIcon upperBodySprite;
        [SerializeField] LowerBodyIcon lowerBodySprite;
        [SerializeField] SpriteRenderer priceIcon;
        [SerializeField] TextMeshPro priceText;
        [SerializeField] TextMeshPro ownedText;

        [SerializeField] AvatarPartButtonHandler previewButton;
        [SerializeField] AvatarPartButtonHandler buyButton;

        public void SetGoodsBox(AvatarPartGoodsData _goodsData)
        {
            goodsData = _goodsData;

            // All three icons are hidden first so a reused box never keeps the previous item's
            // icon; an avatarType other than Head, Body or Pants leaves none shown.
            headSprite.gameObject.SetActive(false);
            upperBodySprite.gameObject.SetActive(false);
            lowerBodySprite.gameObject.SetActive(false);
            // The preview button is always enabled; only the buy button depends on ownership.
            previewButton.SetActiveState(true);
            previewButton.SetActive();

            // Runs after goodsData is assigned, because SetOwnership reads it for its log line.
            SetOwnership(PlayerData.IsAvatarOwned(goodsData.avatarDetail));

            if (goodsData.avatarDetail.avatarType == "Head") {
                headSprite.SetAvatarIcon(goodsData.goodsID);
                headSprite.gameObject.SetActive(true);
            }
            else if (goodsData.avatarDetail.avatarType == "Body") {
                upperBodySprite.SetAvatarIcon(goodsData.goodsID);
                upperBodySprite.gameObject.SetActive(true);
            }
            else if (goodsData.avatarDetail.avatarType == "Pants") {
                lowerBodySprite.SetAvatarIcon(goodsData.goodsID);
                lowerBodySprite.gameObject.SetActive(true);
            }

            // priceType 0 shows the money icon; any other value shows the diamond icon.
            priceIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/resources", (goodsData.priceType == 0) ? "MoneyIcon" : "DiamondIcon");
            priceText.text = goodsData.price.ToString();
        }

        public void SetOwnership(bool isOwned)
        {
            Debug.Log(goodsData.avatarDetail.avatarName + " " + isOwned);
            if (isOwned)
            {
                ownedText.gameObject.SetActive(true);
                priceIcon.gameObject.SetActive(false);
                priceText.gameObject.SetActive(false);
                // The flag is cleared before SetInactive so later ActivateObject calls leave the
                // buy button off.
                buyButton.SetActiveState(false);
                buyButton.SetInactive();
            }
            else
            {
                ownedText.gameObject.SetActive(false);
                priceIcon.gameObject.SetActive(true);
                priceText.gameObject.SetActive(true);
                buyButton.SetActiveState(true);
                buyButton.SetActive();
            }
        }
    }
}

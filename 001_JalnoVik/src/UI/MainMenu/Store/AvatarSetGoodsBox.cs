/*
 * Shows one avatar-set store item and forwards a tap on it. AvatarSetGoodsBox fills the male and
 * female icons, the price icon and the price text from an AvatarSetGoodsData, and switches between
 * a priced state and an owned state. AvatarSetButtonHandler sits on the same GameObject and
 * broadcasts that box's goodsData when tapped. SetGoodsBox has to run before any tap, or the
 * broadcast payload has no data.
 */
using CyroNix;
using CyroNix.UI;
using CyroNix.Utility;
using UnityEngine;
using TMPro;

namespace JalnoVik.UI.MainMenu.Store
{
    public class AvatarSetButtonHandler : ButtonHandler
    { 
        [SerializeField]
        private AvatarSetGoodsBox avatarSetGoodsBox;
       
        protected override void DoTouchUpAsButtonEvent()
        {
            // When the serialized reference is empty, the handler uses the AvatarSetGoodsBox on
            // this GameObject. The result is stored in the field, so the lookup happens only once.
            if(avatarSetGoodsBox == null) {
                avatarSetGoodsBox = gameObject.GetComponent<AvatarSetGoodsBox>();
            }

            Messenger.Broadcast<ButtonHandler, ButtonState, AvatarSetGoodsData>(eventName, this, ButtonState.UpAsButton, avatarSetGoodsBox.goodsData);
        }

        public void ActivateAvatarSetButton()
        {
            // Click state is reset only when the button goes from inactive to active, so repeated
            // calls leave a click in progress untouched.
            if (!isActive) {
                isActive = true;
                isClickable = true;
                isClicking = false;
                isAsButton = false;
                clickDelayTime = 0.0f;
            }
        }

        public void DeactivateAvatarSetButton()
        {
            if (isActive) {
                isActive = false;
            }
        }

        public override void DeactivateObject(){ }
        public override void ActivateObject(){ }

    }

    public class AvatarSetGoodsBox : MonoBehaviour
    {
        public AvatarSetGoodsData goodsData;

        [SerializeField]
        private SpriteRenderer maleIcon;
        [SerializeField]
        private SpriteRenderer femaleIcon;
        [SerializeField]
        private SpriteRenderer priceIcon;
        [SerializeField]
        private TextMeshPro priceText;
        [SerializeField]
        private TextMeshPro ownedText;

        [SerializeField]
        private AvatarSetButtonHandler buyButton;

        public void SetGoodsBox(AvatarSetGoodsData _goodsData)
        {
            goodsData = _goodsData;

            int genderNum = 5000;

            maleIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/avatar", goodsData.goodsID);
            // The female icon name keeps the first three characters of goodsID and adds 5000 to
            // the rest, padded to four digits: "xyz0012" gives "xyz5012". The text after index 3
            // must parse as an int, or int.Parse throws. A sum above 9999 gives five digits:
            // "xyz5500" becomes "xyz10500".
            femaleIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/avatar", goodsData.goodsID.Substring(0, 3) + (int.Parse(goodsData.goodsID.Substring(3)) + genderNum).ToString("0000"));
            // priceType 0 selects MoneyIcon, and every other value selects DiamondIcon.
            priceIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/resources", (goodsData.priceType == 0 ? "Money" : "Diamond") + "Icon");
            priceText.text = goodsData.price.ToString();
        }

        public void SetOwnership(bool isOwned)
        {
            // An owned item hides its price and disables the buy button, both through the base
            // SetInactive and through this handler's own flag. An unowned item reverses each of
            // those steps.
            if (isOwned) {
                ownedText.gameObject.SetActive(true);
                priceIcon.gameObject.SetActive(false);
                priceText.gameObject.SetActive(false);
                buyButton.SetInactive();
                buyButton.DeactivateAvatarSetButton();
            }
            else {
                ownedText.gameObject.SetActive(false);
                priceIcon.gameObject.SetActive(true);
                priceText.gameObject.SetActive(true);
                buyButton.SetActive();
                buyButton.ActivateAvatarSetButton();
            }
        }
    }
}

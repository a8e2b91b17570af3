/*
 * Confirmation popup for buying avatar items, with one ShowPopup overload for a single part and
 * one for a set. Both do nothing while the popup is already active. Otherwise each stores the
 * PopupDetail and writes the message and effect text. Each then moves the layout, hides every
 * avatar box and shows one box per item with the price. Both finish by activating the object and
 * playing the show effect.
 */
using CyroNix;
using JalnoVik.Data;
using TMPro;
using UnityEngine;

namespace JalnoVik.UI.MainMenu.Store
{
    public class BuyAvatarPopupPanel : BasePopupPanel
    {
        [SerializeField] GameObject avatarBoxParent;
        [SerializeField] CommonAvatarBox[] avatarsBox;
        [SerializeField] SpriteRenderer priceIcon;
        [SerializeField] TextMeshPro itemEffectText;
        [SerializeField] GameObject priceObject;
        [SerializeField] TextMeshPro priceText;

        public void ShowPopup(PopupDetail _popupDetail, AvatarPartGoodsData purchasedAvatar)
        {
            if (!isPopupActive)
            {
                popupDetail = _popupDetail;
                popupTextMessage.text = popupDetail.message;

                // Single-item layout: effect text, avatar box row and price sit higher than in the
                // set layout.
                itemEffectText.transform.localPosition = new Vector2(0, -1);
                // An effect of "None" shows just that word with no value appended.
                if(purchasedAvatar.avatarDetail.avatarEffects.effectType != "None")
                {
                    itemEffectText.text = purchasedAvatar.avatarDetail.avatarEffects.effectType + " + " + purchasedAvatar.avatarDetail.avatarEffects.effectValue;
                }
                else
                {
                    itemEffectText.text = purchasedAvatar.avatarDetail.avatarEffects.effectType;
                }

                avatarBoxParent.transform.localPosition = new Vector3(-1, 1, avatarBoxParent.transform.localPosition.z);
                // Hides every box so boxes left on from a previously shown set do not remain
                // visible.
                for (int i = 0; i < avatarsBox.Length; i++)
                {
                    avatarsBox[i].gameObject.SetActive(false);
                }

                priceObject.transform.localPosition = new Vector2(0.5f, -1.7f);
                priceIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/resources", (purchasedAvatar.priceType == 0) ? "MoneyIcon" : "DiamondIcon");
                priceText.text = purchasedAvatar.price.ToString();

                avatarsBox[0].gameObject.SetActive(true);
                avatarsBox[0].SetAvatarBoxData(purchasedAvatar.avatarDetail);

                gameObject.SetActive(true);
                DoShowEffect(ActivatePopup);
            }
        }

        public void ShowPopup(PopupDetail _popupDetail, AvatarSetGoodsData purchasedAvatarSet)
        {
            if (!isPopupActive)
            {
                popupDetail = _popupDetail;
                popupTextMessage.text = popupDetail.message;

                // One line per set item is appended; two items give "A + 2\nB + 3\n", so the text
                // sits lower to fit.
                itemEffectText.transform.localPosition = new Vector2(0, -1.35f);
                itemEffectText.text = string.Empty;
                for (int i = 0; i < purchasedAvatarSet.avatarSetDetail.avatarSetContent.Length; i++)
                {
                    itemEffectText.text = itemEffectText.text + purchasedAvatarSet.avatarSetDetail.avatarSetContent[i].avatarEffects.effectType
                                                                + " + " + purchasedAvatarSet.avatarSetDetail.avatarSetContent[i].avatarEffects.effectValue + "\n";
                }

                // The row starts further left than in the single layout to leave room for several
                // boxes.
                avatarBoxParent.transform.localPosition = new Vector3(-3, 1, avatarBoxParent.transform.localPosition.z);
                for (int i = 0; i < avatarsBox.Length; i++)
                {
                    avatarsBox[i].gameObject.SetActive(false);
                }

                priceObject.transform.localPosition = new Vector2(0.5f, -2.4f);
                priceIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/resources", (purchasedAvatarSet.priceType == 0) ? "MoneyIcon" : "DiamondIcon");
                priceText.text = purchasedAvatarSet.price.ToString();

                // Boxes are filled in set order; avatarsBox needs at least as many entries as
                // avatarSetContent.
                for(int i = 0; i < purchasedAvatarSet.avatarSetDetail.avatarSetContent.Length; i++)
                {
                    avatarsBox[i].gameObject.SetActive(true);
                    avatarsBox[i].SetAvatarBoxData(purchasedAvatarSet.avatarSetDetail.avatarSetContent[i]);
                }

                gameObject.SetActive(true);
                DoShowEffect(ActivatePopup);
            }
        }
    }
}

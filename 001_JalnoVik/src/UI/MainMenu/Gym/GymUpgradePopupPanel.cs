/*
 * Upgrade confirmation popup for either one piece of gym equipment or an extra gym room. It fills
 * the icon, the name and a current-to-next progress line, shows the cost, then plays the show
 * effect and activates the popup. A call made while the popup is open is ignored.
 */
using UnityEngine;
using CyroNix;
using CyroNix.UI;
using CyroNix.Utility;
using JalnoVik.Data;
using TMPro;

namespace JalnoVik.UI.MainMenu.Gym
{
    public class GymUpgradePopupPanel : BasePopupPanel
    {
        [SerializeField]
        private SpriteRenderer equipmentIcon;
        [SerializeField]
        private TextMeshPro progressText;
        [SerializeField]
        private TextMeshPro priceText;

        public void ShowPopup (PopupDetail _popupDetail, GymStatusData gymStatusData, int currentValue = -1)
        {
            if (!isPopupActive)
            {
                popupDetail = _popupDetail;

                // For "Equipment", gain is read as a GymEquipment value. Its icon and description
                // are loaded, and the progress reads "Lv.3 >> Lv.4" when currentValue is 3.
                if (gymStatusData.gainType == "Equipment")
                {
                    equipmentIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/gym", ((GymEquipment) gymStatusData.gain).ToString() + "Icon");
                    popupTextMessage.text = ((GymEquipment) gymStatusData.gain).GetCustomDescription().Value1;
                    progressText.text = "Lv." + currentValue + " >> Lv." + (currentValue + 1);
                }
                else if (gymStatusData.gainType == "Room")
                {
                    // For "Room", a plus icon is shown and the progress is a plain count, for
                    // example "2 >> 3". Any other gainType keeps the icon and text from the
                    // previous showing.
                    equipmentIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/gym", "PlusIcon");
                    popupTextMessage.text = "Gym Room";
                    progressText.text = currentValue + " >> " + (currentValue + 1);
                }

                priceText.text = gymStatusData.cost.ToString();

                this.gameObject.SetActive(true);
                DoShowEffect(() => ActivatePopup());
            }
        }
    }
}

/*
 * Asks the player whether to train a unit on a piece of gym equipment. ShowPopup fills the unit
 * box, equipment icon and question text, then shows the panel. It does nothing while the popup is
 * already active.
 */
using CyroNix;
using CyroNix.UI;
using CyroNix.Utility;
using JalnoVik.Data;
using TMPro;
using UnityEngine;

namespace JalnoVik.UI.MainMenu.Gym {
    public class GymUsePopupPanel : BasePopupPanel {
        [SerializeField]
        private CommonUnitBox unitBox;
        [SerializeField]
        private SpriteRenderer equipmentIcon;

        public void ShowPopup(PopupDetail _popupDetail, UnitData unitData, GymEquipment gymEquipment) {
            if (!isPopupActive) {
                popupDetail = _popupDetail;

                unitBox.SetSortingLayer("PopupLayer");
                unitBox.SetUnitBoxData(unitData);
                // The icon asset name is the equipment value's enum name plus "Icon", so a value
                // named X loads "XIcon" from the "ui/gym" bundle. The message uses the first value
                // of the equipment's custom description, wrapped in a green rich-text tag.
                equipmentIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/gym", gymEquipment + "Icon");
                popupTextMessage.text = "Would you like to train " + unitData.UnitName + " with <color=green>" + EnumHelper.GetCustomDescription(gymEquipment).Value1 + "</color>?";

                gameObject.SetActive(true);
                DoShowEffect(ActivatePopup);
            }
        }
    }
}

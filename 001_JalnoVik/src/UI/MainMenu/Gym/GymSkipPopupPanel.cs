/*
 * Skip confirmation popup. It shows the unit's box on the popup layer, the message and the skip
 * cost in green, then plays the show effect and activates the popup.
 */
using UnityEngine;
using JalnoVik.Data;
using CyroNix.UI;
using TMPro;

namespace JalnoVik.UI.MainMenu.Gym
{
    public class GymSkipPopupPanel : BasePopupPanel
    {
        [SerializeField]
        private CommonUnitBox unitBox;
        [SerializeField]
        private TextMeshPro priceText;

        public void ShowPopup (PopupDetail _popupDetail, UnitData unitData, int skipCost)
        {
            // A call made while the popup is already open is ignored, so the first caller's
            // details stay on screen.
            if (!isPopupActive)
            {
                popupDetail = _popupDetail;

                unitBox.SetSortingLayer("PopupLayer");
                unitBox.SetUnitBoxData(unitData);

                popupTextMessage.text = popupDetail.message;
                // Wrapped in TextMeshPro colour tags, so a cost of 50 is drawn as a green "50".
                priceText.text = "<color=green>" + skipCost + "</color>";

                this.gameObject.SetActive(true);
                DoShowEffect(() => ActivatePopup());
            }
        }
    }
}

/*
 * Shows a confirmation popup that compares a unit before and after promotion, with the promote
 * price for its current rank.
 */
using UnityEngine;
using TMPro;

using JalnoVik.Data;

namespace JalnoVik.UI.MainMenu.Team
{
    public class UnitPromotePopupPanel : BasePopupPanel
    {
        [SerializeField]
        private CommonUnitBox prevUnitBox;
        [SerializeField]
        private CommonUnitBox nextUnitBox;
        [SerializeField]
        private TextMeshPro priceText;

        public void SetSortingLayer(string sortingLayer)
        {
            prevUnitBox.SetSortingLayer(sortingLayer);
            nextUnitBox.SetSortingLayer(sortingLayer);
        }

        /// <summary>
        /// Ignored while the popup is open; otherwise it stores the detail, fills both unit boxes
        /// and the price, then activates the object before playing the show effect.
        /// </summary>
        public void ShowPopup(PopupDetail _popupDetail, UnitData unitData)
        {
            if (!isPopupActive)
            {
                popupDetail = _popupDetail;
                popupTextMessage.text = popupDetail.message;

                prevUnitBox.SetUnitBoxData(unitData);
                nextUnitBox.SetPromotedUnitBoxData(unitData);
                priceText.text = TransactionCostData.PromoteCost[(int)unitData.Rank].ToString();

                gameObject.SetActive(true);

                DoShowEffect(ActivatePopup);
            }
        }
    }
}

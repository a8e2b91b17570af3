/*
 * Popup showing the item won from auto training. ShowPopup stores the popup detail, fills the item
 * box with one of the item, sets the description text, shows the object and runs the show effect,
 * which ends in ActivatePopup marking the popup active and activating its panel handler.
 */
using CyroNix.UI.Canvas;
using UnityEngine;
using TMPro;
using JalnoVik.Data;

namespace JalnoVik.UI.MainMenu.Training
{
    public class TrainingAutoResultPopupPanel : BasePopupPanel
    {
        #region Variable Declaration
        [SerializeField]
        CommonItemBox itemBox;
        #endregion

        #region Public Methods
        public void Initialize()
        {
            itemBox.GetComponent<CanvasComponent>().UpdateSpriteOrderIncursive();
        }

        public void ShowPopup(PopupDetail _popupDetail, ItemDetail itemDetail)
        {
            // A call while the popup is already active is ignored, so the result being shown is
            // not replaced.
            if (!isPopupActive)
            {
                popupDetail = _popupDetail;

                ShowPrize(itemDetail);

                popupTextMessage.text = itemDetail.itemDescription;
                gameObject.SetActive(true);

                DoShowEffect(ActivatePopup);
            }
        }

        public override void ActivatePopup()
        {
            isPopupActive = true;
            // The panel handler is looked up on the first activation and kept for later ones.
            if (panelHandler == null)
            {
                panelHandler = GetComponent<CyroNix.UI.PanelHandler>();
            }
            panelHandler.ActivatePanel();
        }

        private void ShowPrize(ItemDetail itemDetail)
        {
            itemBox.SetItemBoxData(itemDetail, 1);
        }
        #endregion
    }
}

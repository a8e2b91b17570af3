/*
 * Popup shown with a message and two reward boxes, holding the trophy's money and diamond
 * quantities. It keeps a pool of at least two CommonItemBox instances and hides any extras.
 * ActivatePopup replaces the base version so that it also calls DeactivateObject on the item
 * scroll view once the panel is active. Callers must use the two-argument ShowPopup so the
 * trophy's rewards can be shown.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using JalnoVik.Data;
using CyroNix.Utility;
using CyroNix.UI;

namespace JalnoVik.UI.MainMenu.Profile
{
    public class ClaimTrophyResultPopupPanel : BasePopupPanel
    {
        #region COMPONENT
        [SerializeField]
        private ScrollViewHandler itemBoxScrollView;
        [SerializeField]
        private GameObject itemBoxParent;
        [SerializeField]
        private CommonItemBox itemBoxPrefab;
        [SerializeField]
        private List<CommonItemBox> itemBoxList = new List<CommonItemBox>();
        #endregion

        #region OVERRIDE_METHOD
        /// <summary>
        /// An overload rather than an override, because it needs the trophy; the panel is activated
        /// before ShowPrize fills the boxes.
        /// </summary>
        public void ShowPopup(PopupDetail _popupDetail, TrophyDetail trophyDetail)
        {
            if (!isPopupActive)
            {
                popupDetail = _popupDetail;
                popupTextMessage.text = popupDetail.message;
                this.gameObject.SetActive(true);
                ShowPrize(trophyDetail);
                DoShowEffect(ActivatePopup);
            }
        }

        /// <summary>
        /// Sets the active flag, caches the PanelHandler on first use, activates it, then calls
        /// DeactivateObject on the item scroll view.
        /// </summary>
        public override void ActivatePopup()
        {
            isPopupActive = true;
            if (panelHandler == null)
                panelHandler = GetComponent<PanelHandler>();
            panelHandler.ActivatePanel();
            itemBoxScrollView.DeactivateObject();
        }
        #endregion

        #region EVENT_HANDLER
        private void ShowPrize(TrophyDetail trophyDetail)
        {
            // Only slots 0 (money) and 1 (diamond) are used, so the pool is grown to at least two.
            while (itemBoxList.Count < 2)
            {
                CommonItemBox item = GameObject.Instantiate(itemBoxPrefab, itemBoxParent.transform);
                item.SetSortingLayer("PopupLayer");
                itemBoxList.Add(item);
            }
            for (int i = 0; i < itemBoxList.Count; i++)
            {
                // Every pooled box, hidden ones included, is reset to unit scale before reuse.
                itemBoxList[i].transform.localScale = Vector3.one;
            }
            // Only boxes from index 2 up are ever hidden, so boxes 0 and 1 stay active without
            // being reactivated here.
            if (itemBoxList.Count > 2)
            {
                for (int i = 2; i < itemBoxList.Count; i++)
                {
                    itemBoxList[i].gameObject.SetActive(false);
                }
            } 
            itemBoxList[0].SetItemBoxData("Money", trophyDetail.moneyRewardQuantity);
            itemBoxList[1].SetItemBoxData("Diamond", trophyDetail.diamondRewardQuantity);
            // After the data is set, the CanvasComponent on each prize box re-runs its sprite
            // ordering, so the prefab must carry that component.
            var canvasComponent = itemBoxList[0].GetComponent<CyroNix.UI.Canvas.CanvasComponent>();
            canvasComponent.UpdateSpriteOrderIncursive();
            canvasComponent = itemBoxList[1].GetComponent<CyroNix.UI.Canvas.CanvasComponent>();
            canvasComponent.UpdateSpriteOrderIncursive();
        } 
        #endregion
    } 
}

/*
 * Popup that lists the player's claimed trophies as pooled ChangeTrophyBox instances and moves a
 * highlight object onto the box reported by a "ChangeTrophyButtonEvent" message. ShowPopup
 * rebuilds the list from PlayerData and hides the highlight before the panel becomes visible. The
 * pool grows to fit and surplus boxes are deactivated rather than destroyed. Selection events are
 * ignored while the popup is not active.
 */
using System.Collections.Generic;
using UnityEngine;
using JalnoVik.Data;
using CyroNix.Utility;
using CyroNix.Networking;
using CyroNix.UI;

namespace JalnoVik.UI.MainMenu.Profile
{
    public class ChangeTrophyPopupPanel : BasePopupPanel
    {
        #region COMPONENT
        [SerializeField]
        private ScrollViewHandler trophyBoxScrollView;
        [SerializeField]
        private GameObject trophyBoxParent;
        [SerializeField]
        private ChangeTrophyBox trophyBoxPrefab;
        [SerializeField]
        private GameObject trophySelection;

        /// <summary>
        /// Pool reused across openings; after ShowClaimedTrophy, entry i shows claimed trophy i and
        /// has boxIndex i.
        /// </summary>
        [SerializeField]
        private List<ChangeTrophyBox> trophyBoxList = new List<ChangeTrophyBox>();
        #endregion
        #region OVERRIDE_METHOD
        public void Start()
        {
            // Added in Start and removed in OnDestroy, so the handler lives exactly as long as
            // this component.
            Messenger.AddListener<ChangeTrophyBox>("ChangeTrophyButtonEvent", ChangeTrophyButtonEventHandler);
        }

        public void OnDestroy()
        {
            Messenger.RemoveListener<ChangeTrophyBox>("ChangeTrophyButtonEvent", ChangeTrophyButtonEventHandler);
        }

        private void ChangeTrophyButtonEventHandler(ChangeTrophyBox trophyBox)
        {
            if (isPopupActive)
            {
                // boxIndex was assigned in ShowClaimedTrophy to match the box's position in
                // trophyBoxList, which SetSelectedBox indexes into.
                SetSelectedBox(trophyBox.boxIndex);
            }
        }

        public override void ShowPopup(PopupDetail _popupDetail)
        {
            if (!isPopupActive)
            {
                popupDetail = _popupDetail;
                // Boxes are refilled before the highlight is reset and before the panel is shown,
                // so the first visible frame has current data.
                ShowClaimedTrophy();
                SetSelectedBox();
                this.gameObject.SetActive(true);
                DoShowEffect(ActivatePopup);
            }
        }
        #endregion
        #region CLAIM_TROPHY

        public void ShowClaimedTrophy()
        {
            List<string> claimedTrophy = PlayerData.Achievement.GetClaimedTrophy();
            // Example: with 5 claimed trophies and 3 pooled boxes, two boxes are created; with 2
            // claimed and 5 pooled, boxes 2 to 4 are hidden.
            while (trophyBoxList.Count < claimedTrophy.Count)
            {
                ChangeTrophyBox change = GameObject.Instantiate(trophyBoxPrefab, trophyBoxParent.transform);
                // The sorting layer is set once, when the box is created.
                change.SetSortingLayer("PopupLayer");
                trophyBoxList.Add(change);
            }
            if (trophyBoxList.Count > claimedTrophy.Count)
            {
                for (int i = claimedTrophy.Count; i < trophyBoxList.Count; i++)
                {
                    trophyBoxList[i].gameObject.SetActive(false);
                }
            }

            for (int i = 0; i < claimedTrophy.Count; i++)
            {
                trophyBoxList[i].gameObject.SetActive(true);
                trophyBoxList[i].SetChangeTrophyBox(claimedTrophy[i], i);
            }
        }

        /// <summary>
        /// The default of -1 hides the highlight. Any other index must be valid for trophyBoxList,
        /// and the highlight takes that box's local position.
        /// </summary>
        public void SetSelectedBox(int index = -1)
        {
            if (index != -1)
            {
                trophySelection.SetActive(true);
                trophySelection.transform.localPosition = trophyBoxList[index].transform.localPosition;
            }
            else
            {
                trophySelection.SetActive(false);
            }
        }
        #endregion
    } 
}

/*
 * Popup that lists the trophies the player has not yet claimed, one ClaimTrophyBox per trophy,
 * reusing a pool of boxes. ShowPopup fills the list from PlayerData before activating the panel
 * and playing the show effect, and it does nothing if the popup is already active. Each box
 * decides its own claimed, claimable or in-progress display.
 */
using System.Collections.Generic;
using UnityEngine;
using JalnoVik.Data;
using CyroNix.Utility;
using CyroNix.Networking;
using CyroNix.UI;

namespace JalnoVik.UI.MainMenu.Profile
{
    public class ClaimTrophyPopupPanel : BasePopupPanel
    {
        #region COMPONENT
        [SerializeField]
        private ScrollViewHandler trophyBoxScrollView;
        [SerializeField]
        private GameObject trophyBoxParent;
        [SerializeField]
        private ClaimTrophyBox trophyBoxPrefab;
        [SerializeField]
        private List<ClaimTrophyBox> trophyBoxList = new List<ClaimTrophyBox>();
        #endregion

        #region OVERRIDE_METHOD
        public override void ShowPopup(PopupDetail _popupDetail)
        {
            if (!isPopupActive)
            {
                popupDetail = _popupDetail;
                ShowUnclaimedTrophy();
                this.gameObject.SetActive(true);
                DoShowEffect(ActivatePopup);
            }
        }
        #endregion

        #region CLAIM_TROPHY

        public void ShowUnclaimedTrophy()
        {
            // The list is re-read from PlayerData on every opening, so trophies claimed since the
            // last opening drop out.
            List<string> unclaimedTrophy = PlayerData.Achievement.GetUnclaimedTrophy();
            // Grows the pool until there is one box per unclaimed trophy; boxes are never
            // destroyed here.
            while (trophyBoxList.Count < unclaimedTrophy.Count)
            {
                ClaimTrophyBox trophy = GameObject.Instantiate(trophyBoxPrefab, trophyBoxParent.transform);
                trophy.SetSortingLayer("PopupLayer");
                trophyBoxList.Add(trophy);
            }
            if (trophyBoxList.Count > unclaimedTrophy.Count)
            {
                // Boxes beyond the current count are hidden but kept for later openings.
                for (int i = unclaimedTrophy.Count; i < trophyBoxList.Count; i++)
                {
                    trophyBoxList[i].gameObject.SetActive(false);
                }
            }

            for (int i = 0; i < unclaimedTrophy.Count; i++)
            {
                trophyBoxList[i].gameObject.SetActive(true);
                // Reactivates the box in case an earlier, shorter list hid it, then passes i as
                // the box's index.
                trophyBoxList[i].SetClaimTrophyBox(unclaimedTrophy[i], i);
            }
        }
        #endregion
    } 
}

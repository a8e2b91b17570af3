/*
 * Holds the trophy tab's visuals: a fixed list of trophy box slots, a selection marker, and the
 * change, claim and claim-result popups. Initialize sets the popups' button labels. ShowMenu fills
 * the slots from the player's equipped trophy IDs and selects the first. SetSelectedBox moves the
 * marker and shows the change button of only the chosen slot. The popup methods open panels with
 * details built by the caller.
 */
using System.Collections.Generic;
using UnityEngine;
using CyroNix.Utility;
using JalnoVik.Data;

namespace JalnoVik.UI.MainMenu.Profile
{
    public class TrophyTabUIController : BaseTabUIController
    {
        [SerializeField]
        GameObject trophySelection;
        [SerializeField]
        ChangeTrophyPopupPanel changeTrophyPopupPanel;
        [SerializeField]
        ClaimTrophyPopupPanel claimTrophyPopupPanel;
        [SerializeField]
        ClaimTrophyResultPopupPanel claimTrophyResultPopupPanel;

        /// <summary>
        /// Slots are assigned in the editor. ShowMenu indexes this list by equipped position, so it
        /// needs at least as many entries as there are equipped trophies.
        /// </summary>
        [SerializeField]
        List<CommonTrophyBox> trophyBoxList = new List<CommonTrophyBox>();

        public void Initialize()
        {
            changeTrophyPopupPanel.SetButton("CHANGE", "CANCEL");
            claimTrophyPopupPanel.SetButton("CLAIM", "CANCEL");
            claimTrophyResultPopupPanel.SetButton(string.Empty, "OK");
        }

        public void ShowMenu()
        {
            List<string> trophyData = PlayerData.Achievement.GetEquippedTrophy();

            // Example: 2 equipped IDs and 4 slots fill slots 0 and 1, and the next loop clears
            // slots 2 and 3 with an empty ID.
            for (int trophyIndex = 0; trophyIndex < trophyData.Count; trophyIndex++)
            {
                trophyBoxList[trophyIndex].SetTrophyBox(trophyData[trophyIndex]);
                trophyBoxList[trophyIndex].SetChangeButton(false);
            }

            for(int trophyIndex = trophyData.Count; trophyIndex < trophyBoxList.Count; trophyIndex++)
            {
                trophyBoxList[trophyIndex].SetTrophyBox(string.Empty);
                trophyBoxList[trophyIndex].SetChangeButton(false);
            }

            SetSelectedBox(0);

        }

        /// <summary>
        /// With -1, the default, every change button is hidden and the marker is turned off. Any
        /// other index hides all change buttons, shows only that slot's button and moves the marker
        /// to the slot's local position; the index must lie within trophyBoxList.
        /// </summary>
        public void SetSelectedBox(int index = -1)
        {
            if (index != -1)
            {
                for (int trophyBoxIndex = 0; trophyBoxIndex < trophyBoxList.Count; trophyBoxIndex++)
                {
                    trophyBoxList[trophyBoxIndex].SetChangeButton(false);
                }

                trophyBoxList[index].SetChangeButton(true);

                trophySelection.SetActive(true);
                trophySelection.transform.localPosition = trophyBoxList[index].transform.localPosition;
            }
            else
            {
                for (int trophyBoxIndex = 0; trophyBoxIndex < trophyBoxList.Count; trophyBoxIndex++)
                {
                    trophyBoxList[trophyBoxIndex].SetChangeButton(false);
                }

                trophySelection.SetActive(false);
            }
        }

        public void ShowChangeTrophyPopup(PopupDetail popupDetail)
        {
            changeTrophyPopupPanel.ShowPopup(popupDetail);
        }

        public void ShowClaimTrophyPopup(PopupDetail popupDetail)
        {
            claimTrophyPopupPanel.ShowPopup(popupDetail);
        }

        /// <summary>
        /// Hides the claim popup while the result is shown. Closing the result grants the trophy's
        /// money and diamond rewards, refreshes the header, and reactivates the claim popup before
        /// calling ShowUnclaimedTrophy on it.
        /// </summary>
        public void ShowClaimTrophyResultPopup(TrophyDetail trophyDetail)
        {
            claimTrophyPopupPanel.DeactivatePopup();

            PopupDetail resultPopupDetail = new PopupDetail();
            resultPopupDetail.SetPopupDetail(string.Empty, null, () => {
                PlayerData.AddResources(ResourceType.Money, trophyDetail.moneyRewardQuantity);
                PlayerData.AddResources(ResourceType.Diamond, trophyDetail.diamondRewardQuantity);

                Messenger.Broadcast<string>("HeaderEvent", "Reset");

                claimTrophyPopupPanel.ActivatePopup();
                claimTrophyPopupPanel.ShowUnclaimedTrophy();
            }, PopupEffect.Elastic, PopupEffect.Elastic);
            claimTrophyResultPopupPanel.ShowPopup(resultPopupDetail, trophyDetail);
            
        }

    }

}

/*
 * A trophy box for the claim popup that, after filling the shared fields, shows one of three
 * states. A claimed trophy shows "Claimed" with the button hidden. A claimable trophy shows an
 * empty status with the button shown. Otherwise the box shows progress as "current / target" with
 * the button hidden.
 */
using UnityEngine;
using TMPro;

using JalnoVik.Data;

namespace JalnoVik.UI.MainMenu.Profile
{
    public class ClaimTrophyBox : BaseTrophyBox
    {
        public int boxIndex;

        [SerializeField]
        private TrophyBoxButtonHandler claimButton;
        [SerializeField]
        private TextMeshPro claimStatus;
        private bool isClaimable = false;

        public void SetClaimTrophyBox(string trophyID = "", int index = 0)
        {
            SetTrophyBox(trophyID);
            boxIndex = index;

            // The check reads trophyDetail.trophyID, which differs from the passed ID when
            // SetTrophyBox fell back to a lower-numbered trophy.
            if (PlayerData.Achievement.IsTrophyClaimed(trophyDetail.trophyID))
            {
                claimStatus.text = "Claimed";
                claimButton.gameObject.SetActive(false);
            }
            else if (PlayerData.Achievement.IsTrophyClaimable(trophyDetail.trophyID))
            {
                claimStatus.text = string.Empty;
                claimButton.gameObject.SetActive(true);
            }
            else
            {
                if (trophyDetail.conditionType == "OwnAthleteRank")
                {
                    // Rank conditions have no numeric progress here, so an unmet one shows as "0 /
                    // 1".
                    claimStatus.text = "0 / 1";
                }
                else
                {
                    // Example: a condition value of 10 with a player stat of 4 shows "4 / 10".
                    claimStatus.text = "" + PlayerData.Achievement.GetConditionValue(trophyDetail.conditionType) + " / " + trophyDetail.conditionValue;
                }
                claimButton.gameObject.SetActive(false);
            }
        }
    } 
}

/*
 * Fills a popup with one friend's profile from a FriendData: the username as the message, a flag
 * sprite from the nationality, a rank badge, the level text, the block or unblock button, and one
 * trophy box for each trophy in the list. Flag and badge sprites are loaded by name from the
 * ui/flag and ui/badge asset bundles. ChangeBlockButtonState is public, so the button pair can be
 * switched again while the popup is open.
 */
using UnityEngine;

using TMPro;

using JalnoVik.Data;
using CyroNix;
using CyroNix.Utility;
using CyroNix.UI;
using JalnoVik.UI.MainMenu.Profile;
using MongoDB.Bson;

namespace JalnoVik.UI.MainMenu.Challenge
{
    public class FriendProfilePopup : BasePopupPanel
    {
        [SerializeField]
        private SpriteRenderer avatarSprite = null;
        [SerializeField]
        private SpriteRenderer avatarFlag = null;
        [SerializeField]
        private SpriteRenderer badgeSprite = null;
        [SerializeField]
        private TextMeshPro levelText = null;
        [SerializeField]
        private TextMeshPro starText = null;
        [SerializeField]
        private CommonTrophyBox[] trophyBoxes = null;
        [SerializeField]
        private GameObject blockButton = null;
        [SerializeField]
        private GameObject unblockButton = null;

        /// <summary>
        /// Ignored while a popup is already active, so a second call cannot overwrite the shown
        /// friend. Trophy boxes beyond the friend's trophy list are hidden.
        /// </summary>
        public void ShowPopup(PopupDetail _popupDetail, FriendData friendData)
        {
            if (!isPopupActive)
            {
                popupDetail = _popupDetail;
                popupTextMessage.text = friendData.Username;
                // The nationality integer is cast to CountryCode, and the enum member name is used
                // as the asset name, so flag sprites must be named after those members.
                avatarFlag.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/flag", ((CountryCode)friendData.Nationality).ToString());
                // The badge comes from the friend's rank; spaces are stripped from the rank
                // description to form the asset name.
                string badgeName = EnumHelper.GetDescriptionValue((PlayerRank)friendData.Rank);
                badgeName = badgeName.Replace(" ", string.Empty);
                badgeSprite.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/badge", badgeName);
                ChangeBlockButtonState(friendData.IsBlocked);
                levelText.text = friendData.Level.ToString();
                for(int i = 0; i < trophyBoxes.Length; i++)
                {
                    // Box i is shown only when the list has more than i entries; with 5 boxes and
                    // 2 trophies, boxes 0 and 1 are filled and boxes 2 to 4 are hidden.
                    trophyBoxes[i].gameObject.SetActive(friendData.trophyList.Count > i);
                    if (friendData.trophyList.Count > i)
                    {
                        trophyBoxes[i].SetTrophyBox(friendData.trophyList[i]);
                    }
                }
                gameObject.SetActive(true);
                // ActivatePopup is handed to DoShowEffect rather than called here, after the popup
                // object has been enabled.
                DoShowEffect(ActivatePopup);
            }
        }

        /// <summary>
        /// Hides both buttons and then shows exactly one of them: unblock for a blocked friend,
        /// block otherwise.
        /// </summary>
        public void ChangeBlockButtonState(bool isBlocked)
        {
            blockButton.SetActive(false);
            unblockButton.SetActive(false);
            if (isBlocked)
            {
                unblockButton.SetActive(true);
            }
            else
            {
                blockButton.SetActive(true);
            }
        }
    }
}

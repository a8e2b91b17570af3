/*
 * Shows the end-of-tournament popup. It turns the finishing place into a rank change on
 * PlayerData, then draws the star row, badge and rank-change icon from the updated rank. Sprites
 * come from the "ui/tournament" and "ui/badge" asset bundles. The popup is made visible only after
 * every sprite and position is set, and the base class's show effect then activates it.
 */
#region Library

using UnityEngine;
using System.Collections.Generic;
using JalnoVik.Data;
using TMPro;
using CyroNix;
using CyroNix.Utility;
using CyroNix.UI;
using Assets.Script.JalnoVik;

#endregion

namespace JalnoVik.UI.MainMenu.Tournament
{
    public class TournamentResultPopupPanel : BasePopupPanel
    {
        #region Component

        [Header("Tournament Result Component")]
        [SerializeField]
        private SpriteRenderer badgeSprite;

        [SerializeField]
        private SpriteRenderer badgeTextSprite;

        [SerializeField]
        private SpriteRenderer resultIcon;

        [SerializeField]
        private GameObject starHolder;

        [SerializeField]
        private List<SpriteRenderer> starSprite;

        [SerializeField]
        private ParticleSystem showParticle;

        #endregion

        #region Property

        /// <summary>
        /// Finishing place passed to ShowPopup; it picks both the rank change and the icon shown.
        /// </summary>
        private int tournamentRank;

        #endregion

        #region Popup Method

        public void ShowPopup(PopupDetail _popupDetail, int _tournamentRank)
        {
            // Calls made while isPopupActive is true are ignored, and the rank is changed only
            // inside this guard.
            if (!isPopupActive)
            {
                popupDetail = _popupDetail;
                tournamentRank = _tournamentRank;

                // First place calls ChangePlayerRank(2). Eighth calls it with -1 unless Rank is 3
                // or lower, in which case nothing changes and no icon is shown. Every other place
                // calls it with +1.
                if(tournamentRank == 1)
                {
                    PlayerData.ChangePlayerRank(2);
                    resultIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/tournament", "RankUp");
                }
                else if(tournamentRank == 8)
                {
                    if(PlayerData.Rank <= 3)
                    {
                        resultIcon.sprite = null;
                    }
                    else
                    {
                        PlayerData.ChangePlayerRank(-1);
                        resultIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/tournament", "RankDown");
                    }
                }
                else
                {
                    PlayerData.ChangePlayerRank(1);
                    resultIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/tournament", "RankUp");
                }

                // The detail is looked up with the already updated Rank plus one; its requirement
                // is the number of star slots shown.
                PlayerRankDetail currRankDetail = TournamentRankData.GetRankDetail(PlayerData.Rank + 1);

                for(int i = 0; i < starSprite.Count; i++)
                {
                    if(i < currRankDetail.requirement)
                    {
                        starSprite[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        starSprite[i].gameObject.SetActive(false);
                    }

                    // Every slot is first dimmed to translucent black, and then the first RankStar
                    // slots are lit white, so RankStar must not exceed starSprite.Count.
                    starSprite[i].color = new Color(0, 0, 0, 0.3f);
                }

                for(int i = 0; i < PlayerData.RankStar; i++)
                {
                    starSprite[i].color = new Color(1, 1, 1, 1);
                }

                // Shifts the star row 0.4 units for each of six slots left hidden, so requirement
                // 3 gives x = 0.4 * (6 - 3) = 1.2.
                starHolder.transform.localPosition = new Vector3(0.4f * (6 - currRankDetail.requirement), 0, 0);

                PlayerRank nextPlayerRank = (PlayerRank)PlayerData.Rank;
                // The badge asset name is the rank's enum description with its spaces removed; the
                // title sprite uses the same name plus "Title".
                string badgeStr = EnumHelper.GetDescriptionValue(nextPlayerRank);
                badgeStr = badgeStr.Replace(" ", string.Empty);
                badgeSprite.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/badge", badgeStr);
                badgeTextSprite.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/badge", badgeStr + "Title");

                // Places the icon left of the badge title, using its new bounds: a title 3 units
                // wide gives x = -1.5 - 0.5 = -2.0.
                resultIcon.transform.localPosition = new Vector2(-(badgeTextSprite.bounds.size.x / 2) - 0.5f, -1.6f);

                gameObject.SetActive(true);

                showParticle.Play(true);

                DoShowEffect(ActivatePopup);
            }
        }

        #endregion
    }
}

/*
 * Shows the event tournament result popup, applies a rank change for the player and sets the
 * result icon, the change amount and a fixed badge before animating in.
 */
namespace JalnoVik.UI.MainMenu.Tournament
{
    using CyroNix;
    using CyroNix.UI;
    using UnityEngine;

    public class TournamentEventResultPopupPanel : BasePopupPanel
    {
        [Header("Tournament Result Component")]
        [SerializeField]
        private SpriteRenderer badgeSprite;

        [SerializeField]
        private SpriteRenderer resultIcon;

        [SerializeField]
        private TMPro.TextMeshPro resultText;

        [SerializeField]
        private ParticleSystem showParticle;

        private int tournamentRank;

        public void ShowPopup(PopupDetail _popupDetail, int _tournamentRank)
        {
            // A call made while the popup is already active changes nothing, so the rank is not
            // changed twice.
            if (!isPopupActive)
            {
                this.popupDetail = _popupDetail;
                this.tournamentRank = _tournamentRank;
                
                // First place calls ChangePlayerRank with 2 and shows "2". Any other value passed
                // in, including 0 or negative, calls it with 1 and shows "1". Both cases use the
                // "RankUp" icon.
                if(tournamentRank == 1)
                {
                    JalnoVik.Data.PlayerData.ChangePlayerRank(2);
                    resultIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/tournament", "RankUp");
                    resultText.text = "2";
                }
                else
                {
                    JalnoVik.Data.PlayerData.ChangePlayerRank(1);
                    resultIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/tournament", "RankUp");
                    resultText.text = "1";
                }

                string badge = "TORMENEXBadge";
                badgeSprite.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/event/tournament", badge);

                // The object is activated before the particles and show effect start.
                // ActivatePopup runs as the show effect's callback. Play(true) also starts child
                // particle systems.
                this.gameObject.SetActive(true);
                showParticle.Play(true);
                DoShowEffect(this.ActivatePopup);
            }
        }
    }
}

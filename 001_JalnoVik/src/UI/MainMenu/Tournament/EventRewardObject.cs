/*
 * Writes one tournament reward's money, diamonds and rank stars into text fields and sets the
 * event point icon to the fixed badge sprite from the event tournament bundle.
 */
namespace JalnoVik.UI.MainMenu.Tournament
{
    using CyroNix;
    using JalnoVik.Data;
    using UnityEngine;

    public class EventRewardObject : MonoBehaviour
    {
        public TMPro.TextMeshPro moneyText;
        public TMPro.TextMeshPro diamondText;
        public TMPro.TextMeshPro eventPointText;

        [SerializeField]
        private SpriteRenderer eventPointIcon;

        public void SetupRewardData(TournamentReward tournamentReward)
        {
            this.moneyText.text = string.Empty + tournamentReward.money;
            this.diamondText.text = string.Empty + tournamentReward.diamond;
            this.eventPointText.text = string.Empty + tournamentReward.rankStar;

            string badge = "TORMENEXBadge";
            // The icon never depends on the reward; every reward shows the same badge asset.
            this.eventPointIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/event/tournament", badge);
        }
    }
}

/*
 * Writes a tournament reward's money, diamond and rank star values into three text fields, one
 * each.
 */
namespace JalnoVik.UI.MainMenu.Tournament
{
    using JalnoVik.Data;
    using UnityEngine;

    public class RewardObject : MonoBehaviour
    {
        public TMPro.TextMeshPro moneyText;
        public TMPro.TextMeshPro diamondText;
        public TMPro.TextMeshPro starText;

        public void SetupRewardData(TournamentReward tournamentReward)
        {
            this.moneyText.text = string.Empty + tournamentReward.money;
            this.diamondText.text = string.Empty + tournamentReward.diamond;
            this.starText.text = string.Empty + tournamentReward.rankStar;
        }
    }
}

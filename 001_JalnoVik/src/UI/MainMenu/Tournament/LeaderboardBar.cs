/*
 * Fills one leaderboard row from a BSON entry: position, name, level, flag, rank badge and star
 * count.
 */
namespace JalnoVik.UI.MainMenu.Tournament
{
    using CyroNix;
    using CyroNix.UI;
    using CyroNix.Utility;
    using MongoDB.Bson;
    using UnityEngine;

    public class LeaderboardBar : MonoBehaviour
    {
        [SerializeField]
        private TMPro.TextMeshPro rankText;

        [SerializeField]
        private TMPro.TextMeshPro nameText;

        [SerializeField]
        private TMPro.TextMeshPro levelText;

        [SerializeField]
        private SpriteRenderer nationalityIcon;

        [SerializeField]
        private SpriteRenderer badgeIcon;

        [SerializeField]
        private TMPro.TextMeshPro badgeText;

        [SerializeField]
        private TMPro.TextMeshPro starCountText;

        public void SetLeaderboard(BsonDocument data)
        {
            this.rankText.text = string.Empty + data["ParticipantPosition"].AsInt32;
            this.nameText.text = data["Username"].AsString;
            this.levelText.text = string.Empty + data["Level"].AsInt32;
            // The nationality number is cast to CountryCode, and that enum name is the flag's
            // asset name in "ui/flag".
            this.nationalityIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/flag", ((CountryCode)data["Nationality"].AsInt32).ToString());

            // The Rank number is cast to PlayerRank, and the shown label is the enum's description
            // text from EnumHelper.
            string rank = CyroNix.Utility.EnumHelper.GetDescriptionValue<PlayerRank>((PlayerRank)data["Rank"].AsInt32);
            this.badgeText.text = rank;
            // The badge asset name is the description without spaces. For example, a description
            // of "A B" loads the sprite "AB" from "ui/badge".
            rank = rank.Replace(" ", string.Empty);
            this.badgeIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/badge", rank);

            // Every field read here must exist with the stated type, because the BSON indexer and
            // As* accessors throw otherwise.
            this.starCountText.text = string.Empty + data["StarCount"].AsInt32;
        }
    }
}

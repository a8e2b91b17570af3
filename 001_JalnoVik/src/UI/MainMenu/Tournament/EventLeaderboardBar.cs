/*
 * Fills one event leaderboard row from a BSON entry: rank, name, level, a flag sprite, a fixed
 * badge and the entry's event points.
 */
namespace JalnoVik.UI.MainMenu.Tournament
{
    using CyroNix;
    using CyroNix.Utility;
    using MongoDB.Bson;
    using UnityEngine;

    public class EventLeaderboardBar : MonoBehaviour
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
            // ParticipantPosition, Username, Level, Nationality and TORMENEXPoint must exist with
            // these types, because the BSON indexer and the As* accessors throw otherwise.
            this.rankText.text = string.Empty + data["ParticipantPosition"].AsInt32;
            this.nameText.text = data["Username"].AsString;
            this.levelText.text = string.Empty + data["Level"].AsInt32;
            // The nationality number is cast to CountryCode, and that enum name is the flag's
            // asset name in "ui/flag".
            this.nationalityIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/flag", ((CountryCode)data["Nationality"].AsInt32).ToString());

            string badge = "TORMENEX Badge";
            this.badgeText.text = badge;
            // The label keeps its space for display. The asset name is the same text with spaces
            // removed.
            badge = badge.Replace(" ", string.Empty);
            this.badgeIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/event/tournament", badge);

            this.starCountText.text = string.Empty + data["TORMENEXPoint"].AsInt32;
        }
    }
}

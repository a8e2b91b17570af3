/*
 * Shows a tournament's sports as icons and fills one result row per ranking entry.
 */
namespace JalnoVik.UI.MainMenu.Tournament
{
    using System.Collections.Generic;
    using CyroNix;
    using MongoDB.Bson;
    using UnityEngine;

    public class TournamentResult : MonoBehaviour
    {
        [SerializeField]
        private List<SpriteRenderer> sportList = new List<SpriteRenderer>();

        [SerializeField]
        private List<ResultBar> resultList = new List<ResultBar>();

        public void SetTournamentResult(BsonDocument data)
        {
            for (int i = 0; i < data["SportList"].AsBsonArray.Count; i++)
            {
                // Each sport number is cast to Sport, and the icon asset is its enum name plus
                // "Icon".
                string iconName = ((Sport)data["SportList"][i].AsInt32).ToString() + "Icon";
                this.sportList[i].sprite = AssetBundleManager.RequestAsset<Sprite>("ui/sporticonbox", iconName);
                this.sportList[i].gameObject.SetActive(true);
            }

            // Example: two sports with four icon slots shows slots 0 and 1 and hides slots 2 and
            // 3.
            for (int i = data["SportList"].AsBsonArray.Count; i < sportList.Count; i++)
            {
                this.sportList[i].gameObject.SetActive(false);
            }

            // Rows past the ranking count are not touched. The ranking must not have more entries
            // than resultList.
            for (int i = 0; i < data["Ranking"].AsBsonArray.Count; i++)
            {
                this.resultList[i].SetResult(data["Ranking"][i].AsBsonDocument);
            }
        }
    }
}

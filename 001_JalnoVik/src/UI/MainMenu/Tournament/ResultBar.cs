/*
 * Shows one participant's tournament result: name, level, final score and one score per entry of
 * the Result array.
 */
namespace JalnoVik.UI.MainMenu.Tournament
{
    using System.Collections.Generic;
    using MongoDB.Bson;
    using UnityEngine;

    public class ResultBar : MonoBehaviour
    {
        [SerializeField]
        private TMPro.TextMeshPro nameText;

        [SerializeField]
        private TMPro.TextMeshPro levelText;

        [SerializeField]
        private TMPro.TextMeshPro totalScoreText;

        [SerializeField]
        private List<TMPro.TextMeshPro> scoreList = new List<TMPro.TextMeshPro>();

        public void SetResult(BsonDocument data)
        {
            this.nameText.text = data["ParticipantName"].AsString;
            this.levelText.text = string.Empty + data["Level"].AsInt32;
            this.totalScoreText.text = string.Empty + data["FinalScore"].AsInt32;

            // Every score slot is hidden first, so slots unused by a shorter result do not keep
            // values from an earlier call.
            for (int i = 0; i < this.scoreList.Count; i++)
            {
                this.scoreList[i].gameObject.SetActive(false);
            }

            // The Result array must not be longer than scoreList, because each entry is written to
            // the slot with the same index.
            for (int i = 0; i < data["Result"].AsBsonArray.Count; i++)
            {
                this.scoreList[i].gameObject.SetActive(true);
                this.scoreList[i].text = string.Empty + data["Result"][i].AsInt32;
            }
        }
    }
}

/*
 * Fills the event leaderboard rows from a season array whose last entry holds the viewing player's
 * own standing.
 */
namespace JalnoVik.UI.MainMenu.Tournament
{
    using System.Collections.Generic;
    using MongoDB.Bson;
    using UnityEngine;

    public class TournamentEventLeaderboard : MonoBehaviour
    {
        [SerializeField]
        private List<EventLeaderboardBar> leaderboardList = new List<EventLeaderboardBar>();

        public void SetTournamentLeaderboard(BsonArray currentSeasonData)
        {
            // The array needs at least as many entries as there are rows; row i shows entry i.
            for (int i = 0; i < this.leaderboardList.Count; i++)
            {
                this.leaderboardList[i].SetLeaderboard(currentSeasonData[i].AsBsonDocument);
            }

            BsonDocument playerData = currentSeasonData[currentSeasonData.Count - 1].AsBsonDocument;

            // A player placed 1 to 7 has their own entry written over row position − 1. For
            // example, position 3 replaces row index 2.
            if (playerData["ParticipantPosition"].AsInt32 <= 7)
            {
                this.leaderboardList[playerData["ParticipantPosition"].AsInt32 - 1].SetLeaderboard(playerData);
            }
        }
    }
}

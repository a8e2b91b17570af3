/*
 * Holds the current and previous season leaderboard arrays and displays the current one on its
 * rows. The display is refreshed when a "CurrentSeasonButton" press arrives through the
 * "SeasonLeaderboardButtonEvent" message.
 */
namespace JalnoVik.UI.MainMenu.Tournament
{
    using System.Collections.Generic;
    using CyroNix.UI;
    using CyroNix.Utility;
    using MongoDB.Bson;
    using UnityEngine;

    public class TournamentLeaderboard : MonoBehaviour
    {
        /// <summary>
        /// The data for the last season shown by SetCurrentSeasonLeaderboard. It must be set by
        /// SetTournamentLeaderboard before a button event or a direct call arrives.
        /// </summary>
        private BsonArray currentSeasonLeaderboard;
        private BsonArray previousSeasonLeaderboard;

        [SerializeField]
        private List<LeaderboardBar> leaderboardList = new List<LeaderboardBar>();

        private string currentShownLeaderboard = "Current";

        public void Start()
        {
            // Subscribed in Start and removed in OnDestroy. The handler reacts to button names, so
            // buttons with other names are ignored.
            Messenger.AddListener<ButtonHandler, ButtonState>("SeasonLeaderboardButtonEvent", this.SeasonLeaderboardButtonEventHandler);
        }

        public void OnDestroy()
        {
            Messenger.RemoveListener<ButtonHandler, ButtonState>("SeasonLeaderboardButtonEvent", this.SeasonLeaderboardButtonEventHandler);
        }

        private void SeasonLeaderboardButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            if (buttonObject.name == "CurrentSeasonButton")
            {
                this.currentShownLeaderboard = "Current";
                this.SetCurrentSeasonLeaderboard();
            }
        }

        /// <summary>
        /// Stores both seasons and immediately shows the current one.
        /// </summary>
        public void SetTournamentLeaderboard(BsonArray currentSeasonData, BsonArray previousSeasonData)
        {
            this.currentSeasonLeaderboard = currentSeasonData;
            this.previousSeasonLeaderboard = previousSeasonData;

            this.SetCurrentSeasonLeaderboard();
        }

        public void SetCurrentSeasonLeaderboard()
        {
            // The current season array needs at least as many entries as there are rows; row i
            // shows entry i.
            for (int i = 0; i < this.leaderboardList.Count; i++)
            {
                this.leaderboardList[i].SetLeaderboard(this.currentSeasonLeaderboard[i].AsBsonDocument);
            }

            // The last entry is the player's own standing.
            BsonDocument playerData = this.currentSeasonLeaderboard[this.currentSeasonLeaderboard.Count - 1].AsBsonDocument;
            
            // For positions 1 to 7 it replaces the row at position − 1. For example, position 1
            // overwrites row 0.
            if (playerData["ParticipantPosition"].AsInt32 <= 7)
            {
                this.leaderboardList[playerData["ParticipantPosition"].AsInt32 - 1].SetLeaderboard(playerData);
            }
        }
    }
}

/*
 * Holds the current tournament's ID, room ID and a score per sport ID. SetTournamentProgress fills
 * it from a server document, SetTournamentScore updates one sport, and FinishTournament resets it.
 */
using UnityEngine;
using MongoDB.Bson;
using System.Collections.Generic;

namespace JalnoVik.Data
{
    public class TournamentProgressData : MonoBehaviour
    {
        public string tournamentID;
        public string tournamentRoomID;
        public Dictionary<int, int> sportScore = new Dictionary<int, int> ();

        public TournamentProgressData()
        {
            
        }
        
        public void SetTournamentProgress(BsonDocument data)
        {
            this.tournamentID = data ["TournamentID"].AsString;

            this.tournamentRoomID = data ["TournamentRoomID"].AsString;

            // A repeated SportID keeps the last score. Sports already in the dictionary but absent
            // from the array keep their old score.
            for (int i = 0; i < data ["ScoreResult"].AsBsonArray.Count; i++)
            {
                int sportID = data ["ScoreResult"] [i] ["SportID"].AsInt32;
                int score = data ["ScoreResult"] [i] ["Score"].AsInt32;

                if (!sportScore.ContainsKey (sportID))
                {
                    sportScore.Add (sportID, -1);
                }

                sportScore [sportID] = score;
            }
        }

        public void SetTournamentScore(BsonDocument data)
        {
            int sportID = data ["SportID"].AsInt32;
            int sportScore = data ["Score"].AsInt32;

            // The indexer adds a missing sport or overwrites an existing score.
            this.sportScore [sportID] = sportScore;
        }
            

        public void FinishTournament ()
        {
            // The IDs become empty strings, not null.
            this.tournamentID = string.Empty;
            this.tournamentRoomID = string.Empty;
            this.sportScore.Clear ();
        }
    }
}

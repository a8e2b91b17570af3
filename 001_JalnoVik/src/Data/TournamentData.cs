/*
 * Keeps a lazily created static table of tournament details keyed by TournamentID. The table is
 * filled from a BsonDocument whose TournamentList array holds one document per tournament.
 */
using System.Collections.Generic;
using MongoDB.Bson;

namespace JalnoVik.Data
{
    public class TournamentData
    {
        // Singleton
        private static TournamentData instance;

        // Tournament List
        private Dictionary <string, TournamentDetail> tournamentList = new Dictionary<string, TournamentDetail>();
        
        public static TournamentData Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Creates the instance on the first call. Entries whose IDs are missing from a later
        /// response stay in the table, since nothing here removes them.
        /// </summary>
        public static void SetTournamentData(BsonDocument tournamentData)
        {
            if (instance == null)
                instance = new TournamentData();

            for (int i = 0; i < tournamentData["TournamentList"].AsBsonArray.Count; i++)
            {
                string tournamentID = tournamentData["TournamentList"][i]["TournamentID"].AsString;
                // A new entry is added only when the ID is not yet stored; entries already
                // stored are updated in place, whatever their order in the response.
                if (!instance.tournamentList.ContainsKey(tournamentID))
                {
                    TournamentDetail tournamentDetail = new TournamentDetail();
                    instance.tournamentList.Add(tournamentID, tournamentDetail);
                }
                instance.tournamentList[tournamentID].SetTournamentDetailData(tournamentData["TournamentList"][i].AsBsonDocument);
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown ID, and NullReferenceException before the
        /// first SetTournamentData.
        /// </summary>
        public static TournamentDetail GetTournamentDetail(string tournamentID)
        {
            return instance.tournamentList[tournamentID];
        }

        public static Dictionary<string, TournamentDetail> GetTournamentList()
        {
            // Returns the stored dictionary itself, so changes made through it alter this table.
            return instance.tournamentList;
        }
    }
}

/*
 * Parses tournament settings, reward tiers and rank tables out of BSON documents into plain
 * objects the game reads later. TournamentDetail is filled per tournament and keeps a countdown
 * measured against Unity's Time.time from the moment its data is set. It fills one
 * TournamentReward per element of the reward array. TournamentRankData is a static holder created
 * on first load; its two lists are built from PlayerRankDetail entries and then read by 1-based
 * rank.
 */
using MongoDB.Bson;
using System.Collections.Generic;
using UnityEngine;

namespace JalnoVik.Data
{
	public class TournamentDetail
	{
        public string tournamentID;
        public int gameNumber;
        public List<int> sportList = new List<int>();

        float tournamentEndTimer;
        float startingTimer;

        public int levelRequirement;

        public List<TournamentReward> tournamentRewardList = new List<TournamentReward>();

        /// <summary>
        /// Every key read here is required: a missing key, or a value of another BSON type, makes
        /// the As* accessors throw. Existing list entries are reused by index, and new ones are
        /// added only when the incoming array is longer than the list already held.
        /// </summary>
        public void SetTournamentDetailData(BsonDocument tournamentDetailData)
        {
            this.tournamentID = tournamentDetailData["TournamentID"].AsString;
            this.gameNumber = tournamentDetailData["GameNumber"].AsInt32;

            this.tournamentEndTimer = (float)tournamentDetailData["EndTime"].AsDouble;
            // EndTime is treated as a duration in seconds counted from this moment, not as an
            // absolute clock value.
            this.startingTimer = Time.time;

            for (int i = 0; i < tournamentDetailData["Reward"].AsBsonArray.Count; i++)
            {
                if (i >= tournamentRewardList.Count)
                {
                    TournamentReward newRewardData = new TournamentReward();
                    tournamentRewardList.Add(newRewardData);
                }

                this.tournamentRewardList[i].SetReward(tournamentDetailData["Reward"][i].AsBsonDocument);
            }

            for(int i = 0; i < tournamentDetailData["SportList"].AsBsonArray.Count; i++)
            {
                if (i >= sportList.Count)
                {
                    this.sportList.Add(tournamentDetailData["SportList"][i].AsInt32);
                }
                else
                {
                    sportList[i] = tournamentDetailData["SportList"][i].AsInt32;
                }
            }
            
            this.levelRequirement = tournamentDetailData["LevelRequirement"].AsInt32;
        }

        /// <summary>
        /// Returns the seconds left, after cutting the elapsed time to whole seconds. Example:
        /// EndTime 120 and 30.7 s since loading give elapsed 30, so 90 is returned; from 120 s on
        /// it returns 0.
        /// </summary>
        public float GetTournamentTime()
        {
            int timeElapsed = (int)(Time.time - startingTimer);

            if (timeElapsed >= tournamentEndTimer)
            {
                return 0;
            }
            else
            {
                return (tournamentEndTimer - timeElapsed);
            }
        }
    }

    public class TournamentReward
    {
        public int money;
        public int diamond;
        public int rankStar;

        public void SetReward(BsonDocument rewardData)
        {
            this.money = rewardData["Money"].AsInt32;
            this.diamond = rewardData["Diamond"].AsInt32;

            // RankStar is optional. If it is absent, or zero after this step, the alternate point
            // key below supplies the value when it is present.
            if(rewardData.Contains("RankStar"))
            {
                this.rankStar = rewardData["RankStar"].AsInt32;
            }

            if (rankStar == 0)
            {
                if (rewardData.Contains("KFCPoint"))
                {
                    this.rankStar = rewardData["KFCPoint"].AsInt32;
                }
            }
        }
    }

    public class TournamentRankData
    {
        private static TournamentRankData instance;
        public static TournamentRankData Instance
        {
            get
            {
                return instance;
            }
        }

        public List<PlayerRankDetail> rankDetailList = new List<PlayerRankDetail>();
        public List<PlayerRankDetail> legendaryRankDetailList = new List<PlayerRankDetail>();

        /// <summary>
        /// Each call clears both lists before filling them, so loading again replaces every rank.
        /// </summary>
        public static void SetTournamentRankData(BsonDocument data)
        {
            if(instance == null)
            {
                instance = new TournamentRankData();
            }

            instance.rankDetailList.Clear();
            instance.legendaryRankDetailList.Clear();

            for(int i = 0; i < data["PlayerRankData"].AsBsonArray.Count; i++)
            {
                PlayerRankDetail newRankData = new PlayerRankDetail();

                newRankData.SetPlayerRankDetail(data["PlayerRankData"][i].AsBsonDocument);
                instance.rankDetailList.Add(newRankData);
            }

            for (int i = 0; i < data["LeaderboardRankData"].AsBsonArray.Count; i++)
            {
                PlayerRankDetail newRankData = new PlayerRankDetail();

                newRankData.SetLeaderboardRankDetail(data["LeaderboardRankData"][i].AsBsonDocument);
                instance.legendaryRankDetailList.Add(newRankData);
            }
        }

        /// <summary>
        /// Ranks are 1-based: rank 1 reads index 0. Entries keep the order the array arrived in and
        /// are not sorted by their Rank field, so this lookup relies on the array being stored in
        /// rank order.
        /// </summary>
        public static PlayerRankDetail GetRankDetail(int playerRank)
        {
            return instance.rankDetailList[playerRank - 1];
        }

        public static PlayerRankDetail GetLeaderboardRankDetail(int leaderboardRank)
        {
            return instance.legendaryRankDetailList[leaderboardRank - 1];
        }
    }

    public class PlayerRankDetail
    {
        public int rank;
        public int requirement;
        public int monthlyMoneyReward;
        public int monthlyDiamondReward;

        public void SetPlayerRankDetail(BsonDocument data)
        {
            this.rank = data["Rank"].AsInt32;
            this.requirement = data["TokenRequirement"].AsInt32;
            this.monthlyMoneyReward = data["MonthlyMoneyReward"].AsInt32;
            this.monthlyDiamondReward = data["MonthlyDiamondReward"].AsInt32;
        }

        /// <summary>
        /// Fills the same fields as SetPlayerRankDetail, except that requirement comes from the
        /// leaderboard key instead of the token key.
        /// </summary>
        public void SetLeaderboardRankDetail(BsonDocument data)
        {
            this.rank = data["Rank"].AsInt32;
            this.requirement = data["LeaderboardRequirement"].AsInt32;
            this.monthlyMoneyReward = data["MonthlyMoneyReward"].AsInt32;
            this.monthlyDiamondReward = data["MonthlyDiamondReward"].AsInt32;
        }
    }
}

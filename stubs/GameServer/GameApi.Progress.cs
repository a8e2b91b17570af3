// Stand-in for the game's servers (application data server, account service and game API).
// This file is the progress area of the game API: conquest (/api/conquest/...), tournaments
// (/api/tournament/...), training (/api/training/...) and the avatar and athlete store
// (/api/store/avatar-data, buy-avatar, buy-avatar-set, gacha, daily-gacha). Costs, rewards and
// missions come from the shipped static data tables; energy, money and diamonds are checked and
// spent here as the client spends them, and what a player plays is kept in Player.Progress.

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using MongoDB.Bson;

namespace GameServer
{
    public partial class GameApi
    {
        /// <summary>PlayerData.maxLevel.</summary>
        public const int MaxPlayerLevel = 50;
        /// <summary>The client refuses to join or play a tournament with this many seconds or fewer left.</summary>
        public const int TournamentClosingSeconds = 120;
        public const int TournamentRoomSize = 8;
        public const int LeaderboardRows = 7;
        public const string EventTournamentID = "TUR401";
        public const string EventTicketID = "ITE4001";
        public const string SingleLootBoxID = "LOT001";
        public const string MultiLootBoxID = "LOT002";
        /// <summary>The gacha scene lays out one athlete for the single box and eleven for the ten box.</summary>
        public const int MultiRecruitCount = 11;

        /// <summary>ResultPanel.CalculateTrainingResult: the training score that counts as full marks per sport.</summary>
        private static readonly Dictionary<int, int> TrainingMaxScore = new Dictionary<int, int>
        {
            { 10, 900 }, { 20, 825 }, { 30, 700 }, { 40, 1700 }, { 50, 180 }, { 60, 2800 }, { 70, 2200 }, { 80, 5000 }
        };

        /// <summary>Ranks a recruited athlete can have ("E" .. "S") and their chance weights.</summary>
        private static readonly string[] RecruitRanks = { "E", "D", "C", "B", "A", "S" };
        private static readonly int[] RecruitWeights = { 35, 27, 18, 11, 6, 3 };

        partial void MapProgress(IEndpointRouteBuilder routes)
        {
            routes.MapGet("/api/conquest/data", (HttpContext context) => Protected(context, (player, request) => ConquestData(player)));
            routes.MapGet("/api/conquest/best-participant/{missionID}", (HttpContext context, string missionID) => Protected(context, (player, request) => BestParticipant(missionID)));
            routes.MapPost("/api/conquest/participate", (HttpContext context) => Protected(context, (player, request) => ParticipateConquest(player, request, false, state.Now)));
            routes.MapPost("/api/conquest/participate-auto", (HttpContext context) => Protected(context, (player, request) => ParticipateConquest(player, request, true, state.Now)));
            routes.MapPost("/api/conquest/complete-conquest", (HttpContext context) => Protected(context, (player, request) => CompleteConquest(player, request, state.Now)));
            routes.MapPost("/api/conquest/claim-reward", (HttpContext context) => Protected(context, (player, request) => ClaimConquestReward(player, request, state.Now)));

            routes.MapGet("/api/tournament/data", (HttpContext context) => Protected(context, (player, request) => TournamentList(state.Now)));
            routes.MapGet("/api/tournament/room-data/{roomID}", (HttpContext context, string roomID) => Protected(context, (player, request) => TournamentRoomData(roomID, state.Now)));
            routes.MapPost("/api/tournament/join", (HttpContext context) => Protected(context, (player, request) => JoinTournament(player, request, state.Now)));
            routes.MapPost("/api/tournament/participate", (HttpContext context) => Protected(context, (player, request) => ParticipateTournament(player, request, state.Now)));
            routes.MapPost("/api/tournament/complete", (HttpContext context) => Protected(context, (player, request) => CompleteTournament(player, request)));
            routes.MapGet("/api/tournament/result", (HttpContext context) => Protected(context, (player, request) => TournamentResult(player, state.Now)));
            routes.MapGet("/api/tournament/leaderboard", (HttpContext context) => Protected(context, (player, request) => Leaderboard(player, false)));
            routes.MapGet("/api/tournament/leaderboard/tormenex", (HttpContext context) => Protected(context, (player, request) => Leaderboard(player, true)));

            routes.MapPost("/api/training/participate", (HttpContext context) => Protected(context, (player, request) => ParticipateTraining(player, request, state.Now)));
            routes.MapPost("/api/training/participate-auto", (HttpContext context) => Protected(context, (player, request) => AutoTraining(player, request, state.Now)));
            routes.MapPost("/api/training/complete", (HttpContext context) => Protected(context, (player, request) => CompleteTraining(player, request)));

            routes.MapGet("/api/store/avatar-data", (HttpContext context) => Protected(context, (player, request) => AvatarStoreData()));
            routes.MapPost("/api/store/buy-avatar", (HttpContext context) => Protected(context, (player, request) => BuyAvatar(player, request)));
            routes.MapPost("/api/store/buy-avatar-set", (HttpContext context) => Protected(context, (player, request) => BuyAvatarSet(player, request)));
            routes.MapPost("/api/store/gacha", (HttpContext context) => Protected(context, (player, request) => Recruit(player, request)));
            routes.MapPost("/api/store/daily-gacha", (HttpContext context) => Protected(context, (player, request) => DailyRecruit(player, state.Now)));
        }

        #region Static data

        private List<BsonDocument> Table(string file, string key)
        {
            return staticData.Rows(file, key);
        }

        private static BsonDocument Find(List<BsonDocument> table, string key, BsonValue value)
        {
            return table.FirstOrDefault(row => row.Contains(key) && row[key] == value);
        }

        /// <summary>The nation and mission row of a conquest mission ID, or null.</summary>
        private BsonDocument ConquestMission(int missionID, out BsonDocument nation)
        {
            foreach (BsonDocument row in Table("ConquestData.json", "ConquestData"))
            {
                if (row.Contains("ConquestMissionList") && row["ConquestMissionList"].IsBsonArray)
                {
                    foreach (BsonValue mission in row["ConquestMissionList"].AsBsonArray)
                    {
                        if (mission.IsBsonDocument && Wire.GetInt(mission.AsBsonDocument, "ConquestMissionID") == missionID)
                        {
                            nation = row;
                            return mission.AsBsonDocument;
                        }
                    }
                }
            }
            nation = null;
            return null;
        }

        private BsonDocument TrainingTable()
        {
            return staticData.Load("TrainingData.json") ?? new BsonDocument();
        }

        private static int IntAt(BsonDocument document, string key, int index)
        {
            if (document.Contains(key) && document[key].IsBsonArray && index >= 0 && index < document[key].AsBsonArray.Count && document[key][index].IsInt32)
            {
                return document[key][index].AsInt32;
            }
            return -1;
        }

        #endregion

        #region Resources

        /// <summary>Spends energy after settling regeneration; false (nothing spent) when there is not enough.</summary>
        private static bool SpendEnergy(Player player, int cost, DateTime utcNow)
        {
            player.SettleEnergy(utcNow);
            if (player.Energy < cost)
            {
                return false;
            }
            player.Energy -= cost;
            player.Achievements["SpendEnergy"] = player.Achievement("SpendEnergy") + cost;
            return true;
        }

        /// <summary>Price type 0 is money, 1 diamonds; false (nothing spent) when there is not enough.</summary>
        private static bool Pay(Player player, int priceType, int price)
        {
            if (priceType == 0 && player.Money >= price)
            {
                player.Money -= price;
                return true;
            }
            if (priceType == 1 && player.Diamond >= price)
            {
                player.Diamond -= price;
                player.Achievements["SpendDiamond"] = player.Achievement("SpendDiamond") + price;
                return true;
            }
            return false;
        }

        private static string ResourceName(int priceType)
        {
            return priceType == 0 ? "Money" : "Diamond";
        }

        private static int BoostMultiplier(Player player, string boostName, DateTime utcNow)
        {
            BoostRecord boost = player.Boosts.FirstOrDefault(b => b.BoostName == boostName);
            return boost != null && boost.RemainingSeconds(utcNow) > 0 ? boost.BoostValue : 0;
        }

        /// <summary>PlayerData.AddResources(Money): the money boost adds its multiple on top.</summary>
        private static void AddMoney(Player player, int money, DateTime utcNow)
        {
            money += money * BoostMultiplier(player, "Money", utcNow);
            player.Money += money;
            player.Achievements["CollectMoney"] = player.Achievement("CollectMoney") + money;
        }

        /// <summary>PlayerData.AddExperiencePlayer: (level + 1)² × 8 to the next level, a full energy bar per level.</summary>
        private static void AddExperience(Player player, int experience, DateTime utcNow)
        {
            if (player.Level >= MaxPlayerLevel)
            {
                return;
            }
            player.SettleEnergy(utcNow);
            player.Exp += experience + experience * BoostMultiplier(player, "Exp", utcNow);
            while (player.Exp >= (player.Level + 1) * (player.Level + 1) * 8)
            {
                if (player.Level < MaxPlayerLevel)
                {
                    player.Exp -= (player.Level + 1) * (player.Level + 1) * 8;
                    player.Level++;
                    if (player.Level == MaxPlayerLevel)
                    {
                        player.Exp = 0;
                    }
                    player.Energy += player.MaxEnergy;
                }
                else
                {
                    player.Exp = 0;
                }
            }
        }

        private static void AddItem(Player player, string itemID, int quantity)
        {
            ItemStack stack = player.Items.FirstOrDefault(i => i.ItemID == itemID);
            if (stack == null)
            {
                stack = new ItemStack { ItemID = itemID, Quantity = 0 };
                player.Items.Add(stack);
            }
            stack.Quantity += quantity;
        }

        /// <summary>The experience book of a sport and size (0 small, 1 medium, 2 large): ITE{10 + sport/10 - 1}{10|20|30}.</summary>
        private static string ExpBookID(int sportID, int size)
        {
            return "ITE" + (10 + sportID / 10 - 1) + ((size + 1) * 10);
        }

        private List<string> OwnedAvatars(Player player, string avatarType)
        {
            switch (avatarType)
            {
                case "Head": return player.OwnedHead;
                case "Body": return player.OwnedBody;
                case "Pants": return player.OwnedPants;
                case "Accessory": return player.OwnedAccessory;
            }
            return null;
        }

        /// <summary>Adds an avatar part to the owned list of its type; false when it was owned already.</summary>
        private bool GiveAvatar(Player player, string avatarID)
        {
            BsonDocument avatar = Find(Table("AvatarData.json", "AvatarData"), "AvatarID", avatarID);
            List<string> owned = avatar == null ? null : OwnedAvatars(player, Wire.GetString(avatar, "AvatarType"));
            if (owned == null || owned.Contains(avatarID))
            {
                return false;
            }
            owned.Add(avatarID);
            player.Achievements["ObtainAvatar"] = player.Achievement("ObtainAvatar") + 1;
            return true;
        }

        #endregion

        #region Conquest

        /// <summary>One ConquestProgress entry per CountryCode, each listing every static mission of that nation.</summary>
        private BsonDocument ConquestData(Player player)
        {
            List<BsonDocument> nations = Table("ConquestData.json", "ConquestData");
            BsonArray progress = new BsonArray();
            for (int country = 0; country < StaticData.CountryCodeCount; country++)
            {
                BsonArray results = new BsonArray();
                BsonDocument nation = Find(nations, "ConquestID", country);
                if (nation != null && nation.Contains("ConquestMissionList"))
                {
                    foreach (BsonValue mission in nation["ConquestMissionList"].AsBsonArray)
                    {
                        int missionID = mission["ConquestMissionID"].AsInt32;
                        bool[] medals = player.Progress.Medals(missionID);
                        results.Add(new BsonDocument
                        {
                            { "ConquestMissionID", missionID },
                            { "MissionResultList", new BsonArray(medals.Select(done => done ? 1 : 0)) }
                        });
                    }
                }
                progress.Add(new BsonDocument { { "ConquestID", country }, { "ConquestResult", results } });
            }
            return new BsonDocument
            {
                { "Result", true },
                { "ConquestProgress", progress },
                { "ClaimedConquestReward", new BsonArray(player.Progress.ClaimedConquestRewards) }
            };
        }

        /// <summary>The player with the highest completed score of the mission (the earliest on a tie).</summary>
        private BsonDocument BestParticipant(string missionText)
        {
            int missionID;
            BsonDocument nation;
            if (!int.TryParse(missionText, out missionID) || ConquestMission(missionID, out nation) == null)
            {
                return Wire.Failure("Mission not found");
            }
            string username = "-";
            int best = 0;
            foreach (Player other in state.Players.Values)
            {
                int score;
                if (other.Progress.BestScores.TryGetValue(missionID, out score) && (username == "-" || score > best))
                {
                    username = other.Username;
                    best = score;
                }
            }
            return new BsonDocument
            {
                { "Result", true },
                { "BestParticipantData", new BsonDocument { { "Username", username }, { "Score", best } } }
            };
        }

        /// <summary>
        /// {MissionID} (manual) or {SportID, MissionID} (auto): the nation must be unlocked by the
        /// player's medals and the energy cost paid. Auto play needs all three medals and gives the
        /// nation's ResourceSourceData experience and money at once.
        /// </summary>
        private BsonDocument ParticipateConquest(Player player, BsonDocument request, bool auto, DateTime utcNow)
        {
            int missionID = Wire.GetInt(request, "MissionID") ?? -1;
            BsonDocument nation;
            BsonDocument mission = ConquestMission(missionID, out nation);
            if (mission == null)
            {
                return Wire.Failure("Mission not found");
            }
            int conquestID = nation["ConquestID"].AsInt32;
            int sportID = mission["SportID"].AsInt32;
            if (player.Progress.MedalCount() < (Wire.GetInt(nation, "UnlockCondition") ?? 0))
            {
                return Wire.Failure("This Nation is Currently Locked");
            }
            if (auto && (Wire.GetInt(request, "SportID") != sportID || player.Progress.Medals(missionID).Any(done => !done)))
            {
                return Wire.Failure("Complete every mission goal before auto play");
            }
            if (!SpendEnergy(player, mission["EnergyCost"].AsInt32, utcNow))
            {
                return Wire.Failure("Your Energy is not enough to Play Conquest.");
            }
            player.Achievements["PlayConquest"] = player.Achievement("PlayConquest") + 1;
            string sportKey = Sports.Name(sportID) + "Mission";
            player.Achievements[sportKey] = player.Achievement(sportKey) + 1;
            if (auto)
            {
                GiveConquestGain(player, conquestID, utcNow);
                player.Progress.ConquestMissionInPlay = -1;
            }
            else
            {
                player.Progress.ConquestMissionInPlay = missionID;
            }
            return new BsonDocument("Result", true);
        }

        private void GiveConquestGain(Player player, int conquestID, DateTime utcNow)
        {
            BsonDocument source = Find(Table("ResourceSourceData.json", "ConquestSourceData"), "ConquestID", conquestID);
            if (source != null)
            {
                AddMoney(player, Wire.GetInt(source, "MoneyGained") ?? 0, utcNow);
                AddExperience(player, Wire.GetInt(source, "ExperienceGained") ?? 0, utcNow);
            }
        }

        /// <summary>{MissionID, Score, MissionResult:[bool×3]} for the mission being played: medals are added, never taken away.</summary>
        private BsonDocument CompleteConquest(Player player, BsonDocument request, DateTime utcNow)
        {
            int missionID = Wire.GetInt(request, "MissionID") ?? -1;
            int? score = Wire.GetInt(request, "Score");
            BsonDocument nation;
            if (missionID != player.Progress.ConquestMissionInPlay || ConquestMission(missionID, out nation) == null)
            {
                return Wire.Failure("This mission is not being played");
            }
            if (!score.HasValue || score.Value < 0 || !request.Contains("MissionResult") || !request["MissionResult"].IsBsonArray || request["MissionResult"].AsBsonArray.Count > 3)
            {
                return Wire.Failure("Invalid mission result");
            }
            bool[] medals = player.Progress.Medals(missionID);
            BsonArray result = request["MissionResult"].AsBsonArray;
            for (int i = 0; i < result.Count; i++)
            {
                medals[i] = medals[i] || (result[i].IsBoolean && result[i].AsBoolean);
            }
            player.Progress.ConquestResults[missionID] = medals;
            int best;
            if (!player.Progress.BestScores.TryGetValue(missionID, out best) || score.Value > best)
            {
                player.Progress.BestScores[missionID] = score.Value;
            }
            player.ConquestMedal = player.Progress.MedalCount();
            player.Progress.ConquestMissionInPlay = -1;
            GiveConquestGain(player, nation["ConquestID"].AsInt32, utcNow);
            return new BsonDocument("Result", true);
        }

        /// <summary>{ConquestRewardID}: once per reward, when the player's medals reach its requirement.</summary>
        private BsonDocument ClaimConquestReward(Player player, BsonDocument request, DateTime utcNow)
        {
            string rewardID = Wire.GetString(request, "ConquestRewardID");
            BsonDocument reward = rewardID == null ? null : Find(Table("ConquestRewardData.json", "ConquestRewardData"), "ConquestRewardID", rewardID);
            if (reward == null)
            {
                return Wire.Failure("Reward not found");
            }
            if (player.Progress.ClaimedConquestRewards.Contains(rewardID))
            {
                return Wire.Failure("Reward already claimed");
            }
            if (player.Progress.MedalCount() < (Wire.GetInt(reward, "RewardRequirement") ?? 0))
            {
                return Wire.Failure("Not enough medals to claim this reward");
            }
            string type = Wire.GetString(reward, "RewardType");
            string id = Wire.GetString(reward, "RewardID");
            int quantity = Wire.GetInt(reward, "Quantity") ?? 0;
            if (type == "Resources" && id == "Money")
            {
                AddMoney(player, quantity, utcNow);
            }
            else if (type == "Resources" && id == "Diamond")
            {
                player.Diamond += quantity;
            }
            else if (type == "Item")
            {
                AddItem(player, id, quantity);
            }
            else if (type == "Avatar")
            {
                GiveAvatar(player, id);
            }
            player.Progress.ClaimedConquestRewards.Add(rewardID);
            return new BsonDocument("Result", true);
        }

        #endregion

        #region Tournament

        private BsonDocument TournamentList(DateTime utcNow)
        {
            BsonArray list = new BsonArray();
            foreach (TournamentEvent tournament in state.Tournaments.Events)
            {
                tournament.Advance(utcNow);
                BsonArray rewards = new BsonArray();
                for (int place = 0; place < TournamentRoomSize; place++)
                {
                    BsonDocument reward = new BsonDocument { { "Money", tournament.Money(place) }, { "Diamond", tournament.Diamonds(place) } };
                    reward[tournament.ID == EventTournamentID ? "KFCPoint" : "RankStar"] = tournament.Stars(place);
                    rewards.Add(reward);
                }
                list.Add(new BsonDocument
                {
                    { "TournamentID", tournament.ID },
                    { "GameNumber", tournament.Round },
                    { "EndTime", Math.Max(0.0, Math.Floor((tournament.RoundEndUtc - utcNow).TotalSeconds)) },
                    { "Reward", rewards },
                    { "SportList", new BsonArray(tournament.SportIDs) },
                    { "LevelRequirement", tournament.LevelRequirement }
                });
            }
            return new BsonDocument { { "Result", true }, { "TournamentList", list } };
        }

        private BsonDocument TournamentRoomData(string roomID, DateTime utcNow)
        {
            TournamentRoom room = state.Tournaments.FindRoom(roomID);
            if (room == null)
            {
                return Wire.Failure("Tournament room not found");
            }
            return new BsonDocument { { "Result", true }, { "IsActive", room.IsActive(utcNow) } };
        }

        /// <summary>{TournamentID}: puts the player in an open room of the tournament's current round.</summary>
        private BsonDocument JoinTournament(Player player, BsonDocument request, DateTime utcNow)
        {
            TournamentEvent tournament = state.Tournaments.Find(Wire.GetString(request, "TournamentID"));
            if (tournament == null)
            {
                return Wire.Failure("Tournament not found");
            }
            tournament.Advance(utcNow);
            if (!string.IsNullOrEmpty(player.CurrentTournament.TournamentID))
            {
                return Wire.Failure("You are already in a tournament");
            }
            if (player.Level < tournament.LevelRequirement)
            {
                return Wire.Failure("Reach level " + tournament.LevelRequirement + " to join this tournament");
            }
            if ((tournament.RoundEndUtc - utcNow).TotalSeconds <= TournamentClosingSeconds)
            {
                return Wire.Failure("Current Tournament is almost finished. Please wait for the next Tournament");
            }
            if (tournament.ID == EventTournamentID)
            {
                ItemStack ticket = player.Items.FirstOrDefault(i => i.ItemID == EventTicketID);
                if (player.Avatar.HeadAvatar != "HEA4001" || !IsEventOutfit(player.Avatar.BodyAvatar, "BOD") || !IsEventOutfit(player.Avatar.PantsAvatar, "PAN"))
                {
                    return Wire.Failure("Please equip TORMENEX avatar to join this tournament");
                }
                if (ticket == null || ticket.Quantity <= 0)
                {
                    return Wire.Failure("You have no TORMENEX Tournament Ticket left");
                }
                ticket.Quantity--;
            }
            TournamentRoom room = state.Tournaments.OpenRoom(tournament, utcNow);
            room.Scores[player.UserID] = tournament.SportIDs.ToDictionary(sport => sport, sport => -1);
            player.CurrentTournament = new TournamentProgress
            {
                TournamentID = tournament.ID,
                TournamentRoomID = room.RoomID,
                ScoreResult = tournament.SportIDs.Select(sport => new KeyValuePair<int, int>(sport, -1)).ToList()
            };
            return new BsonDocument { { "Result", true }, { "CurrentTournament", player.CurrentTournament.ToDocument() } };
        }

        /// <summary>The TORMENEX body and pants: BOD4001..BOD4008, PAN4001..PAN4008.</summary>
        private static bool IsEventOutfit(string avatarID, string prefix)
        {
            int number;
            return avatarID != null && avatarID.StartsWith(prefix) && int.TryParse(avatarID.Substring(prefix.Length), out number) && number >= 4001 && number <= 4008;
        }

        /// <summary>{SportID}: a sport of the joined tournament not played yet, while the room runs.</summary>
        private BsonDocument ParticipateTournament(Player player, BsonDocument request, DateTime utcNow)
        {
            TournamentRoom room = state.Tournaments.FindRoom(player.CurrentTournament.TournamentRoomID);
            int sportID = Wire.GetInt(request, "SportID") ?? 0;
            if (room == null)
            {
                return Wire.Failure("You have not joined a tournament");
            }
            if ((room.RoundEndUtc - utcNow).TotalSeconds <= TournamentClosingSeconds || !room.IsActive(utcNow))
            {
                return Wire.Failure("Current Tournament is almost finished. Please wait for the result");
            }
            Dictionary<int, int> scores = room.Scores[player.UserID];
            if (!scores.ContainsKey(sportID))
            {
                return Wire.Failure("This sport is not part of the tournament");
            }
            if (scores[sportID] >= 0)
            {
                return Wire.Failure("Already participate in this sport");
            }
            player.Progress.TournamentSportInPlay = sportID;
            player.Achievements["ParticipateTournament"] = player.Achievement("ParticipateTournament") + 1;
            return new BsonDocument("Result", true);
        }

        /// <summary>{SportID, Score} for the sport being played → {Result, SportID, Score}.</summary>
        private BsonDocument CompleteTournament(Player player, BsonDocument request)
        {
            TournamentRoom room = state.Tournaments.FindRoom(player.CurrentTournament.TournamentRoomID);
            int sportID = Wire.GetInt(request, "SportID") ?? 0;
            int? score = Wire.GetInt(request, "Score");
            if (room == null || sportID != player.Progress.TournamentSportInPlay)
            {
                return Wire.Failure("This sport is not being played");
            }
            if (!score.HasValue || score.Value < 0)
            {
                return Wire.Failure("Invalid score");
            }
            room.Scores[player.UserID][sportID] = score.Value;
            player.Progress.TournamentSportInPlay = 0;
            player.CurrentTournament.ScoreResult = player.CurrentTournament.ScoreResult
                .Select(entry => entry.Key == sportID ? new KeyValuePair<int, int>(sportID, score.Value) : entry).ToList();
            return new BsonDocument { { "Result", true }, { "SportID", sportID }, { "Score", score.Value } };
        }

        /// <summary>
        /// The finished room's ranking by total score. The caller's place changes their rank stars
        /// as the result popup does, its money and diamonds arrive by mail, and the player leaves
        /// the tournament.
        /// </summary>
        private BsonDocument TournamentResult(Player player, DateTime utcNow)
        {
            TournamentRoom room = state.Tournaments.FindRoom(player.CurrentTournament.TournamentRoomID);
            if (room == null)
            {
                return Wire.Failure("You have not joined a tournament");
            }
            if (room.IsActive(utcNow))
            {
                return Wire.Failure("The tournament is still running");
            }
            TournamentEvent tournament = room.Tournament;
            List<string> ranking = room.Ranking();
            BsonArray rows = new BsonArray();
            foreach (string userID in ranking)
            {
                Player participant = state.FindPlayer(userID);
                rows.Add(new BsonDocument
                {
                    { "ParticipantID", userID },
                    { "ParticipantName", participant == null ? userID : participant.Username },
                    { "Level", participant == null ? 1 : participant.Level },
                    { "FinalScore", room.FinalScore(userID) },
                    { "Result", new BsonArray(tournament.SportIDs.Select(sport => Math.Max(0, room.Scores[userID][sport]))) }
                });
            }
            int place = ranking.IndexOf(player.UserID);
            if (place == 0)
            {
                player.Achievements["Rank1Tournament"] = player.Achievement("Rank1Tournament") + 1;
            }
            if (tournament.ID == EventTournamentID)
            {
                player.Progress.EventPoints += tournament.Stars(place);
                ChangeRank(player, place == 0 ? 2 : 1);
            }
            else if (place != TournamentRoomSize - 1 || player.Rank > 3)
            {
                ChangeRank(player, place == 0 ? 2 : place == TournamentRoomSize - 1 ? -1 : 1);
            }
            state.Tournaments.SendReward(player, tournament, place);
            player.CurrentTournament = new TournamentProgress();
            return new BsonDocument { { "Result", true }, { "SportList", new BsonArray(tournament.SportIDs) }, { "Ranking", rows } };
        }

        /// <summary>PlayerData.ChangePlayerRank with TournamentRankData's TokenRequirement per rank.</summary>
        private void ChangeRank(Player player, int stars)
        {
            List<BsonDocument> ranks = Table("TournamentRankData.json", "PlayerRankData");
            int requirement = player.Rank - 1 < ranks.Count ? Wire.GetInt(ranks[player.Rank - 1], "TokenRequirement") ?? 1 : 1;
            if (player.Rank == 22)
            {
                player.RankStar += stars;
            }
            else if (player.RankStar + stars >= requirement)
            {
                player.Rank++;
                player.RankStar = player.RankStar + stars - requirement;
            }
            else if (player.RankStar + stars < 0)
            {
                player.RankStar = requirement - 1;
                player.Rank--;
            }
            else
            {
                player.RankStar += stars;
            }
        }

        /// <summary>The top rows by rank and stars (or by TORMENEX points), then the caller's own row last.</summary>
        private BsonDocument Leaderboard(Player player, bool tormenex)
        {
            List<Player> order = tormenex
                ? state.Players.Values.OrderByDescending(p => p.Progress.EventPoints).ThenBy(p => p.UserID, StringComparer.Ordinal).ToList()
                : state.Players.Values.OrderByDescending(p => p.Rank).ThenByDescending(p => p.RankStar).ThenBy(p => p.UserID, StringComparer.Ordinal).ToList();
            BsonArray rows = new BsonArray();
            foreach (Player entry in order.Take(LeaderboardRows).Append(player))
            {
                BsonDocument row = new BsonDocument
                {
                    { "ParticipantPosition", order.IndexOf(entry) + 1 },
                    { "Username", entry.Username },
                    { "Level", entry.Level },
                    { "Nationality", entry.Nationality }
                };
                if (tormenex)
                {
                    row["TORMENEXPoint"] = entry.Progress.EventPoints;
                }
                else
                {
                    row["Rank"] = entry.Rank;
                    row["StarCount"] = entry.RankStar;
                }
                rows.Add(row);
            }
            // The client fills every bar from the first rows: a position no player holds comes as
            // an empty row (no name, zeros) before the caller's own row.
            for (int position = order.Count + 1; position <= LeaderboardRows; position++)
            {
                BsonDocument empty = new BsonDocument { { "ParticipantPosition", position }, { "Username", string.Empty }, { "Level", 0 }, { "Nationality", 0 } };
                empty.AddRange(tormenex ? new BsonDocument("TORMENEXPoint", 0) : new BsonDocument { { "Rank", 0 }, { "StarCount", 0 } });
                rows.Insert(rows.Count - 1, empty);
            }
            if (tormenex)
            {
                return new BsonDocument { { "Result", true }, { "CurrentTORMENEXSeasonLeaderboard", rows } };
            }
            return new BsonDocument { { "Result", true }, { "CurrentSeasonLeaderboard", rows }, { "PreviousSeasonLeaderboard", new BsonArray() } };
        }

        #endregion

        #region Training

        /// <summary>A sport of TrainingData that trains today (UTC day of week); null when it does not.</summary>
        private string TrainingDayError(int sportID, DateTime utcNow)
        {
            BsonDocument row = Find(Table("TrainingData.json", "TrainingData"), "SportID", sportID);
            if (row == null)
            {
                return "Unknown sport";
            }
            if (!row.Contains("ActiveDay") || !row["ActiveDay"].AsBsonArray.Contains((int)utcNow.DayOfWeek))
            {
                return "This sport does not train today";
            }
            return null;
        }

        /// <summary>{SportID}: manual training costs ManualTrainingCostData energy; the game is then played.</summary>
        private BsonDocument ParticipateTraining(Player player, BsonDocument request, DateTime utcNow)
        {
            int sportID = Wire.GetInt(request, "SportID") ?? 0;
            string error = TrainingDayError(sportID, utcNow);
            if (error != null)
            {
                return Wire.Failure(error);
            }
            if (!SpendEnergy(player, Wire.GetInt(TrainingTable(), "ManualTrainingCostData") ?? 0, utcNow))
            {
                return Wire.Failure("Your Energy is not enough to Train.");
            }
            player.Progress.TrainingSportInPlay = sportID;
            return new BsonDocument("Result", true);
        }

        /// <summary>{SportID, TrainingType 0..2}: from the tier's level, costs its energy and gives one experience book of that size.</summary>
        private BsonDocument AutoTraining(Player player, BsonDocument request, DateTime utcNow)
        {
            int sportID = Wire.GetInt(request, "SportID") ?? 0;
            int type = Wire.GetInt(request, "TrainingType") ?? -1;
            BsonDocument table = TrainingTable();
            int cost = IntAt(table, "AutoTrainingCostData", type);
            string error = TrainingDayError(sportID, utcNow);
            if (error != null)
            {
                return Wire.Failure(error);
            }
            if (cost < 0)
            {
                return Wire.Failure("Unknown training type");
            }
            if (player.Level < IntAt(table, "AutoTrainingRequirementData", type))
            {
                return Wire.Failure("Unlock at level " + IntAt(table, "AutoTrainingRequirementData", type));
            }
            if (!SpendEnergy(player, cost, utcNow))
            {
                return Wire.Failure("Your Energy is not enough to Train.");
            }
            AddItem(player, ExpBookID(sportID, type), 1);
            return new BsonDocument("Result", true);
        }

        /// <summary>
        /// {SportID, Score} for the sport being trained: the books ResultPanel shows for the score's
        /// share of the sport's full marks (below 20 %: 1 small … from 85 %: 1 large).
        /// </summary>
        private BsonDocument CompleteTraining(Player player, BsonDocument request)
        {
            int sportID = Wire.GetInt(request, "SportID") ?? 0;
            int? score = Wire.GetInt(request, "Score");
            if (sportID == 0 || sportID != player.Progress.TrainingSportInPlay)
            {
                return Wire.Failure("This sport is not being trained");
            }
            if (!score.HasValue || score.Value < 0)
            {
                return Wire.Failure("Invalid score");
            }
            double share = (double)score.Value / TrainingMaxScore[sportID];
            int rating = share < 0.2 ? 0 : share < 0.4 ? 1 : share < 0.6 ? 2 : share < 0.75 ? 3 : share < 0.85 ? 4 : 5;
            if (rating < 3)
            {
                AddItem(player, ExpBookID(sportID, 0), rating + 1);
            }
            else if (rating < 5)
            {
                AddItem(player, ExpBookID(sportID, 1), rating - 2);
            }
            else
            {
                AddItem(player, ExpBookID(sportID, 2), 1);
            }
            player.Progress.TrainingSportInPlay = 0;
            return new BsonDocument("Result", true);
        }

        #endregion

        #region Store

        /// <summary>Every avatar set and part of AvatarData.json with its price (a set's ID under AvatarID).</summary>
        private BsonDocument AvatarStoreData()
        {
            BsonArray sets = new BsonArray();
            foreach (BsonDocument set in Table("AvatarData.json", "AvatarSetData"))
            {
                sets.Add(new BsonDocument
                {
                    { "AvatarID", set["AvatarSetID"] },
                    { "AvatarPriceType", Wire.GetInt(set, "AvatarSetPriceType") ?? 0 },
                    { "AvatarPrice", Wire.GetInt(set, "AvatarSetPrice") ?? 0 }
                });
            }
            BsonArray parts = new BsonArray();
            foreach (BsonDocument avatar in Table("AvatarData.json", "AvatarData"))
            {
                parts.Add(new BsonDocument
                {
                    { "AvatarID", avatar["AvatarID"] },
                    { "AvatarPriceType", Wire.GetInt(avatar, "AvatarPriceType") ?? 0 },
                    { "AvatarPrice", Wire.GetInt(avatar, "AvatarPrice") ?? 0 }
                });
            }
            return new BsonDocument { { "Result", true }, { "AvatarSetData", sets }, { "AvatarData", parts } };
        }

        /// <summary>{AvatarID}: a part not owned yet, paid in its price type.</summary>
        private BsonDocument BuyAvatar(Player player, BsonDocument request)
        {
            string avatarID = Wire.GetString(request, "AvatarID");
            BsonDocument avatar = avatarID == null ? null : Find(Table("AvatarData.json", "AvatarData"), "AvatarID", avatarID);
            if (avatar == null)
            {
                return Wire.Failure("Avatar not found");
            }
            List<string> owned = OwnedAvatars(player, Wire.GetString(avatar, "AvatarType"));
            if (owned == null || owned.Contains(avatarID))
            {
                return Wire.Failure("You already own this avatar");
            }
            int priceType = Wire.GetInt(avatar, "AvatarPriceType") ?? 0;
            if (!Pay(player, priceType, Wire.GetInt(avatar, "AvatarPrice") ?? 0))
            {
                return Wire.Failure("Your " + ResourceName(priceType) + " is not enough to buy " + Wire.GetString(avatar, "AvatarName") + ".");
            }
            GiveAvatar(player, avatarID);
            return new BsonDocument("Result", true);
        }

        /// <summary>{AvatarSetID}: a set not owned yet; every part of it is added.</summary>
        private BsonDocument BuyAvatarSet(Player player, BsonDocument request)
        {
            string setID = Wire.GetString(request, "AvatarSetID");
            BsonDocument set = setID == null ? null : Find(Table("AvatarData.json", "AvatarSetData"), "AvatarSetID", setID);
            if (set == null)
            {
                return Wire.Failure("Avatar set not found");
            }
            if (player.AvatarSets.Contains(setID))
            {
                return Wire.Failure("You already own this avatar set");
            }
            int priceType = Wire.GetInt(set, "AvatarSetPriceType") ?? 0;
            if (!Pay(player, priceType, Wire.GetInt(set, "AvatarSetPrice") ?? 0))
            {
                return Wire.Failure("Your " + ResourceName(priceType) + " is not enough to buy " + Wire.GetString(set, "AvatarSetName") + ".");
            }
            player.AvatarSets.Add(setID);
            foreach (BsonValue avatarID in set["AvatarSetContent"].AsBsonArray)
            {
                GiveAvatar(player, avatarID.AsString);
            }
            return new BsonDocument("Result", true);
        }

        /// <summary>{LootBoxID}: LOT001 recruits one athlete, LOT002 eleven, for the box's price.</summary>
        private BsonDocument Recruit(Player player, BsonDocument request)
        {
            string lootBoxID = Wire.GetString(request, "LootBoxID");
            BsonDocument box = lootBoxID == null ? null : Find(Table("LootboxStoreData.json", "LootboxStoreData"), "GoodsID", lootBoxID);
            if (box == null || (lootBoxID != SingleLootBoxID && lootBoxID != MultiLootBoxID))
            {
                return Wire.Failure("Recruit box not found");
            }
            int priceType = Wire.GetInt(box, "GoodsPriceType") ?? 1;
            if (!Pay(player, priceType, Wire.GetInt(box, "GoodsPrice") ?? 0))
            {
                return Wire.Failure("Your " + ResourceName(priceType) + " is not enough to Recruit Athlete.");
            }
            return RecruitUnits(player, lootBoxID == MultiLootBoxID ? MultiRecruitCount : 1);
        }

        /// <summary>{}: one free athlete a day (UTC calendar day).</summary>
        private BsonDocument DailyRecruit(Player player, DateTime utcNow)
        {
            if (player.LastDailyGachaUtc.Date == utcNow.Date)
            {
                return Wire.Failure("Free Recruit is still in cooldown");
            }
            player.LastDailyGachaUtc = utcNow;
            return RecruitUnits(player, 1);
        }

        /// <summary>New athletes of random sports and ranks (E common, S rare), not in the team.</summary>
        private BsonDocument RecruitUnits(Player player, int count)
        {
            Random random = new Random(PlayerFactory.StableSeed(player.UserID + ":" + player.Units.Count));
            HashSet<string> used = PlayerFactory.AllUnitIDs(state);
            BsonArray result = new BsonArray();
            for (int i = 0; i < count; i++)
            {
                UnitRecord unit = playerFactory.NewUnit(random, StaticData.SportIDs[random.Next(StaticData.SportIDs.Length)], random.Next(StaticData.CountryCodeCount), used);
                int roll = random.Next(RecruitWeights.Sum());
                int rank = 0;
                while (roll >= RecruitWeights[rank])
                {
                    roll -= RecruitWeights[rank];
                    rank++;
                }
                unit.Rank = RecruitRanks[rank];
                player.Units.Add(unit);
                result.Add(unit.ToDocument());
            }
            player.Achievements["RecruitAthlete"] = player.Achievement("RecruitAthlete") + count;
            return new BsonDocument { { "Result", true }, { "GachaResult", result } };
        }

        #endregion
    }

    /// <summary>What a player has done in conquest, tournaments and training (player.Progress).</summary>
    public class ProgressRecord
    {
        /// <summary>Conquest mission ID to its three medals.</summary>
        public Dictionary<int, bool[]> ConquestResults = new Dictionary<int, bool[]>();
        /// <summary>Conquest mission ID to the best completed score.</summary>
        public Dictionary<int, int> BestScores = new Dictionary<int, int>();
        public List<string> ClaimedConquestRewards = new List<string>();
        /// <summary>TORMENEX event points (the event tournament's KFCPoint rewards).</summary>
        public int EventPoints;
        /// <summary>What the player is playing now (-1 / 0 = nothing).</summary>
        public int ConquestMissionInPlay = -1;
        public int TournamentSportInPlay;
        public int TrainingSportInPlay;

        public bool[] Medals(int missionID)
        {
            bool[] medals;
            return ConquestResults.TryGetValue(missionID, out medals) ? (bool[])medals.Clone() : new bool[3];
        }

        public int MedalCount()
        {
            return ConquestResults.Values.Sum(medals => medals.Count(done => done));
        }
    }

    /// <summary>The client's Sport enum names, for the "&lt;Sport&gt;Mission" achievement keys.</summary>
    public static class Sports
    {
        public static string Name(int sportID)
        {
            switch (sportID)
            {
                case 10: return "Archery";
                case 20: return "Badminton";
                case 30: return "Football";
                case 40: return "PencakSilat";
                case 50: return "PoleVault";
                case 60: return "Rowing";
                case 70: return "SyncSwim";
                case 80: return "Trampoline";
            }
            return "Sport" + sportID;
        }
    }

    /// <summary>
    /// One tournament: its sports, level requirement and prize scale, played in rounds of
    /// RoundSeconds; a round's rooms close when it ends.
    /// </summary>
    public class TournamentEvent
    {
        public string ID;
        public int LevelRequirement;
        public int[] SportIDs;
        public int RoundSeconds;
        /// <summary>First place's money; each place below gets one eighth less.</summary>
        public int TopMoney;
        /// <summary>First place's diamonds; second gets half, third a quarter.</summary>
        public int TopDiamonds;
        /// <summary>Rank stars (or event points) for first place; others get one, the last none.</summary>
        public int TopStars;
        public int Round = 1;
        public DateTime RoundEndUtc;

        /// <summary>Starts the next rounds while the current one has ended.</summary>
        public void Advance(DateTime utcNow)
        {
            while (RoundEndUtc <= utcNow)
            {
                RoundEndUtc = RoundEndUtc.AddSeconds(RoundSeconds);
                Round++;
            }
        }

        public int Money(int place) { return TopMoney * (GameApi.TournamentRoomSize - place) / GameApi.TournamentRoomSize; }
        public int Diamonds(int place) { return place < 3 ? TopDiamonds >> place : 0; }
        public int Stars(int place) { return place == 0 ? TopStars : place == GameApi.TournamentRoomSize - 1 ? 0 : 1; }
    }

    /// <summary>Up to eight players of one tournament round and their score per sport (-1 = not played).</summary>
    public class TournamentRoom
    {
        public string RoomID;
        public TournamentEvent Tournament;
        public DateTime RoundEndUtc;
        public Dictionary<string, Dictionary<int, int>> Scores = new Dictionary<string, Dictionary<int, int>>();
        public HashSet<string> Rewarded = new HashSet<string>();

        /// <summary>A room runs until its round ends or every player in it has played every sport.</summary>
        public bool IsActive(DateTime utcNow)
        {
            return utcNow < RoundEndUtc && Scores.Values.Any(scores => scores.Values.Any(score => score < 0));
        }

        public int FinalScore(string userID)
        {
            return Scores[userID].Values.Sum(score => Math.Max(0, score));
        }

        /// <summary>UserIDs by final score, the earlier joiner first on a tie.</summary>
        public List<string> Ranking()
        {
            List<string> joined = Scores.Keys.ToList();
            return joined.OrderByDescending(FinalScore).ThenBy(joined.IndexOf).ToList();
        }
    }

    /// <summary>The tournaments the server runs and their rooms (state.Tournaments).</summary>
    public class TournamentBoard
    {
        public const int DefaultRoundSeconds = 3 * 60 * 60;

        public readonly List<TournamentEvent> Events = new List<TournamentEvent>();
        public readonly List<TournamentRoom> Rooms = new List<TournamentRoom>();

        public TournamentBoard(DateTime utcNow)
        {
            DateTime end = utcNow.AddSeconds(DefaultRoundSeconds);
            Add("TUR101", 1, new[] { 10, 30, 60 }, DefaultRoundSeconds, 800, 20, 2, end);
            Add("TUR201", 5, new[] { 20, 40, 50, 70 }, DefaultRoundSeconds, 1600, 40, 2, end);
            Add("TUR301", 10, new[] { 10, 20, 30, 40, 50, 60, 70, 80 }, DefaultRoundSeconds, 3200, 80, 2, end);
            Add(GameApi.EventTournamentID, 1, new[] { 30, 80 }, DefaultRoundSeconds, 1000, 30, 10, end);
        }

        public TournamentEvent Add(string id, int levelRequirement, int[] sportIDs, int roundSeconds, int topMoney, int topDiamonds, int topStars, DateTime roundEndUtc)
        {
            TournamentEvent tournament = new TournamentEvent
            {
                ID = id, LevelRequirement = levelRequirement, SportIDs = sportIDs, RoundSeconds = roundSeconds,
                TopMoney = topMoney, TopDiamonds = topDiamonds, TopStars = topStars, RoundEndUtc = roundEndUtc
            };
            Events.Add(tournament);
            return tournament;
        }

        public TournamentEvent Find(string id)
        {
            return Events.FirstOrDefault(t => t.ID == id);
        }

        public TournamentRoom FindRoom(string roomID)
        {
            return string.IsNullOrEmpty(roomID) ? null : Rooms.FirstOrDefault(r => r.RoomID == roomID);
        }

        /// <summary>A room of the tournament's current round with a free place, or a new one.</summary>
        public TournamentRoom OpenRoom(TournamentEvent tournament, DateTime utcNow)
        {
            TournamentRoom room = Rooms.FirstOrDefault(r => r.Tournament == tournament && r.RoundEndUtc == tournament.RoundEndUtc
                && r.Scores.Count < GameApi.TournamentRoomSize && r.IsActive(utcNow));
            if (room == null)
            {
                room = new TournamentRoom
                {
                    RoomID = tournament.ID + "-" + tournament.Round + "-" + (Rooms.Count(r => r.Tournament == tournament) + 1),
                    Tournament = tournament,
                    RoundEndUtc = tournament.RoundEndUtc
                };
                Rooms.Add(room);
            }
            return room;
        }

        /// <summary>The place's money and diamonds as a mail, once per player and room.</summary>
        public void SendReward(Player player, TournamentEvent tournament, int place)
        {
            TournamentRoom room = FindRoom(player.CurrentTournament.TournamentRoomID);
            if (room == null || !room.Rewarded.Add(player.UserID))
            {
                return;
            }
            MailRecord mail = new MailRecord
            {
                MailID = player.Mail.Count == 0 ? 1 : player.Mail.Max(m => m.MailID) + 1,
                MailMessage = tournament.ID + " reward for place " + (place + 1)
            };
            mail.Attachments.Add(new MailAttachment { AttachmentType = "Money", AttachmentID = string.Empty, AttachmentValue = tournament.Money(place) });
            if (tournament.Diamonds(place) > 0)
            {
                mail.Attachments.Add(new MailAttachment { AttachmentType = "Diamond", AttachmentID = string.Empty, AttachmentValue = tournament.Diamonds(place) });
            }
            player.Mail.Add(mail);
        }
    }
}

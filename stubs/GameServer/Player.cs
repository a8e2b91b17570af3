// Stand-in for the game's servers (application data server, account service and game API).
// This file is the game API's model of one player (the record behind PlayerData) and turns it
// into the "PlayerData" document the client's PlayerData.SetupPlayerData reads: every field it
// reads, with the BSON type it reads it as (Int32, Double, Boolean, String, DateTime).

using System;
using System.Collections.Generic;
using MongoDB.Bson;

namespace GameServer
{
    public class Player
    {
        public const int EnergyRegenSeconds = 300;

        /// <summary>The AchievementData keys Achievement.SetAchievementTracker reads (all required).</summary>
        public static readonly string[] AchievementKeys =
        {
            "PlayConquest", "ParticipateTournament", "Challenge", "RecruitAthlete", "PromoteAthlete",
            "ObtainAvatar", "DailyLogin", "CollectMoney", "SpendDiamond", "Rank1Tournament",
            "ConsumeBook", "TrainUnit", "SpendEnergy", "ArcheryMission", "FootballMission",
            "PoleVaultMission", "RowingMission", "SyncSwimMission", "TrampolineMission",
            "PencakSilatMission", "BadmintonMission"
        };

        public string UserID;
        public string Username;
        /// <summary>"DalvevanID" or "Facebook".</summary>
        public string LoginMethod;
        /// <summary>The Dalvevan ID or the Facebook user id the player logs in with.</summary>
        public string LoginID;
        public string DalvevanID = string.Empty;
        public string FacebookID = string.Empty;
        public DateTime CreatedUtc;

        public int Nationality;
        public int Level = 1;
        /// <summary>PlayerRank 1 (Beginner 1) .. 22 (Legendary).</summary>
        public int Rank = 1;
        public int RankStar;
        public int Exp;
        public int ConquestMedal;

        public AvatarLook Avatar = new AvatarLook();
        public List<UnitRecord> Units = new List<UnitRecord>();

        public List<FriendLink> Friends = new List<FriendLink>();
        /// <summary>UserIDs of players who asked to be this player's friend.</summary>
        public List<string> FriendRequests = new List<string>();
        /// <summary>0 online, 1 busy, 2 offline (FriendData.UserStatus).</summary>
        public int UserStatus = 2;

        public List<string> AvatarSets = new List<string>();
        public List<string> OwnedHead = new List<string>();
        public List<string> OwnedBody = new List<string>();
        public List<string> OwnedPants = new List<string>();
        public List<string> OwnedAccessory = new List<string>();
        public List<ItemStack> Items = new List<ItemStack>();

        public int Energy;
        /// <summary>When the energy point now regenerating started; meaningful while Energy is below MaxEnergy.</summary>
        public DateTime EnergyRegenStartUtc;
        public int Money;
        public int Diamond;
        public DateTime LastDailyGachaUtc = DateTime.SpecifyKind(DateTime.UnixEpoch, DateTimeKind.Utc);

        public TournamentProgress CurrentTournament = new TournamentProgress();
        /// <summary>Highest claimed tier per trophy type.</summary>
        public List<string> Trophies = new List<string>();
        /// <summary>The equipped trophy slots ("" = empty slot); /api/trophy/equip replaces one by index.</summary>
        public List<string> EquippedTrophies = new List<string>();
        public Dictionary<string, int> Achievements = new Dictionary<string, int>();

        public int GymLevel = 1;
        public List<GymRoom> GymRooms = new List<GymRoom>();
        public List<MailRecord> Mail = new List<MailRecord>();
        public List<BoostRecord> Boosts = new List<BoostRecord>();
        /// <summary>Conquest medals, claimed conquest rewards, event points and what is being played (GameApi.Progress.cs).</summary>
        public ProgressRecord Progress = new ProgressRecord();
        /// <summary>The UTC days the player claimed the daily login reward (/api/daily-login/claim).</summary>
        public List<DateTime> DailyLoginDays = new List<DateTime>();

        /// <summary>PlayerData.MaxEnergy: 20 at level 1, one more per level.</summary>
        public int MaxEnergy { get { return 20 + Level - 1; } }

        /// <summary>Adds the energy regenerated since the last settlement (one point per 300 s, up to MaxEnergy).</summary>
        public void SettleEnergy(DateTime utcNow)
        {
            if (Energy >= MaxEnergy)
            {
                EnergyRegenStartUtc = utcNow;
                return;
            }
            int gained = (int)Math.Floor((utcNow - EnergyRegenStartUtc).TotalSeconds / EnergyRegenSeconds);
            if (gained <= 0)
            {
                return;
            }
            Energy = Math.Min(MaxEnergy, Energy + gained);
            EnergyRegenStartUtc = Energy >= MaxEnergy ? utcNow : EnergyRegenStartUtc.AddSeconds(gained * EnergyRegenSeconds);
        }

        /// <summary>Seconds until the next energy point (after SettleEnergy); 0 when energy is full.</summary>
        public int TimeToNextEnergyRegen(DateTime utcNow)
        {
            if (Energy >= MaxEnergy)
            {
                return 0;
            }
            int passed = (int)Math.Floor((utcNow - EnergyRegenStartUtc).TotalSeconds);
            return Math.Max(1, EnergyRegenSeconds - passed);
        }

        /// <summary>GET /api/daily-login DailyLoginData: bit (day - 1) set for each claimed day of that month.</summary>
        public int DailyLoginBits(int year, int month)
        {
            int bits = 0;
            foreach (DateTime day in DailyLoginDays)
            {
                if (day.Year == year && day.Month == month)
                {
                    bits |= 1 << (day.Day - 1);
                }
            }
            return bits;
        }

        public int Achievement(string key)
        {
            int value;
            return Achievements.TryGetValue(key, out value) ? value : 0;
        }

        /// <summary>The "PlayerData" document of the login and register replies.</summary>
        public BsonDocument ToDocument(ServerState state, DateTime utcNow)
        {
            SettleEnergy(utcNow);

            BsonArray units = new BsonArray();
            foreach (UnitRecord unit in Units)
            {
                units.Add(unit.ToDocument());
            }

            BsonArray friends = new BsonArray();
            foreach (FriendLink link in Friends)
            {
                Player friend = state.FindPlayer(link.UserID);
                if (friend != null)
                {
                    friends.Add(friend.ToFriendDocument(link.IsBlocked));
                }
            }
            BsonArray requests = new BsonArray();
            foreach (string userID in FriendRequests)
            {
                Player asker = state.FindPlayer(userID);
                if (asker != null)
                {
                    requests.Add(asker.ToFriendDocument(false));
                }
            }

            BsonArray items = new BsonArray();
            foreach (ItemStack item in Items)
            {
                items.Add(new BsonDocument { { "ItemID", item.ItemID }, { "ItemQuantity", item.Quantity } });
            }

            BsonDocument resource = new BsonDocument
            {
                { "Energy", Energy },
                { "TimeToNextEnergyRegen", TimeToNextEnergyRegen(utcNow) },
                { "Money", Money },
                { "Diamond", Diamond }
            };

            BsonDocument achievements = new BsonDocument();
            foreach (string key in AchievementKeys)
            {
                achievements[key] = Achievement(key);
            }

            BsonArray rooms = new BsonArray();
            foreach (GymRoom room in GymRooms)
            {
                rooms.Add(room.ToDocument(utcNow));
            }

            BsonArray mail = new BsonArray();
            foreach (MailRecord letter in Mail)
            {
                mail.Add(letter.ToDocument());
            }

            BsonArray boosts = new BsonArray();
            foreach (BoostRecord boost in Boosts)
            {
                int remaining = boost.RemainingSeconds(utcNow);
                if (remaining > 0)
                {
                    boosts.Add(new BsonDocument { { "BoostName", boost.BoostName }, { "BoostValue", boost.BoostValue }, { "BoostDuration", remaining } });
                }
            }

            return new BsonDocument
            {
                { "UserID", UserID },
                { "Username", Username },
                { "DalvevanID", DalvevanID ?? string.Empty },
                { "FacebookID", FacebookID ?? string.Empty },
                { "Nationality", Nationality },
                { "Level", Level },
                { "Rank", Rank },
                { "RankStar", RankStar },
                { "Exp", Exp },
                { "ConquestMedal", ConquestMedal },
                { "AvatarDetails", Avatar.ToDocument() },
                { "Unit", units },
                { "FriendList", friends },
                { "FriendRequest", requests },
                { "AvatarSetList", new BsonArray(AvatarSets) },
                { "AvatarList", new BsonDocument
                    {
                        { "Head", new BsonArray(OwnedHead) },
                        { "Body", new BsonArray(OwnedBody) },
                        { "Pants", new BsonArray(OwnedPants) },
                        { "Accessory", new BsonArray(OwnedAccessory) }
                    }
                },
                { "ItemList", items },
                { "Resource", resource },
                { "LastDailyGacha", new BsonDateTime(DateTime.SpecifyKind(LastDailyGachaUtc, DateTimeKind.Utc)) },
                { "CurrentTournament", CurrentTournament.ToDocument() },
                { "TrophyList", new BsonArray(Trophies) },
                { "EquippedTrophy", new BsonArray(EquippedTrophies) },
                { "AchievementData", achievements },
                { "GymLevel", GymLevel },
                { "GymTrainingRoom", rooms },
                { "Mail", mail },
                { "Boost", boosts }
            };
        }

        /// <summary>The friend entry FriendData.SetFriendData reads (friend list, requests).</summary>
        public BsonDocument ToFriendDocument(bool isBlocked)
        {
            BsonArray trophies = new BsonArray();
            foreach (string trophy in EquippedTrophies)
            {
                if (!string.IsNullOrEmpty(trophy))
                {
                    trophies.Add(trophy);
                }
            }
            return new BsonDocument
            {
                { "UserID", UserID },
                { "Username", Username },
                { "UserStatus", UserStatus },
                { "Nationality", Nationality },
                { "Level", Level },
                { "Rank", Rank },
                { "IsBlocked", isBlocked },
                { "AvatarDetails", Avatar.ToDocument() },
                { "EquippedTrophy", trophies }
            };
        }
    }

    public class AvatarLook
    {
        /// <summary>Character.Gender: 0 male, 1 female.</summary>
        public int Gender;
        public int SkinColor;
        public string HeadAvatar = string.Empty;
        public string BodyAvatar = string.Empty;
        public string PantsAvatar = string.Empty;
        /// <summary>"" = no accessory.</summary>
        public string AccessoryAvatar = string.Empty;

        public BsonDocument ToDocument()
        {
            return new BsonDocument
            {
                { "Gender", Gender },
                { "SkinColor", SkinColor },
                { "HeadAvatar", HeadAvatar ?? string.Empty },
                { "BodyAvatar", BodyAvatar ?? string.Empty },
                { "PantsAvatar", PantsAvatar ?? string.Empty },
                { "AccessoryAvatar", AccessoryAvatar ?? string.Empty }
            };
        }
    }

    public class UnitRecord
    {
        public string UnitID;
        public int Nationality;
        public string UnitName;
        public int SportID;
        public int Gender;
        public int SkinColor;
        public int HairIndex;
        public int EyeIndex;
        public List<UnitStat> Status = new List<UnitStat>();
        public bool InTeam;
        /// <summary>UnitRank name, "E" .. "SSS".</summary>
        public string Rank = "E";
        public int Level = 1;
        public int Exp;
        public int RankUpCount;

        public BsonDocument ToDocument()
        {
            BsonArray status = new BsonArray();
            foreach (UnitStat stat in Status)
            {
                status.Add(new BsonDocument { { "Value", stat.Value }, { "Growth", new BsonDouble(stat.Growth) } });
            }
            return new BsonDocument
            {
                { "UnitID", UnitID },
                { "Nationality", Nationality },
                { "UnitName", UnitName },
                { "SportID", SportID },
                { "Gender", Gender },
                { "SkinColor", SkinColor },
                { "HairIndex", HairIndex },
                { "EyeIndex", EyeIndex },
                { "UnitStatus", status },
                { "InTeam", InTeam },
                { "Rank", Rank },
                { "Level", Level },
                { "Exp", Exp },
                { "RankUpCount", RankUpCount }
            };
        }
    }

    public class UnitStat
    {
        public int Value;
        public double Growth;
    }

    public class FriendLink
    {
        public string UserID;
        public bool IsBlocked;
    }

    public class ItemStack
    {
        public string ItemID;
        public int Quantity;
    }

    public class TournamentProgress
    {
        public string TournamentID = string.Empty;
        /// <summary>"" = not in a tournament room.</summary>
        public string TournamentRoomID = string.Empty;
        /// <summary>SportID to score (-1 = not played yet).</summary>
        public List<KeyValuePair<int, int>> ScoreResult = new List<KeyValuePair<int, int>>();

        public BsonDocument ToDocument()
        {
            BsonArray scores = new BsonArray();
            foreach (KeyValuePair<int, int> score in ScoreResult)
            {
                scores.Add(new BsonDocument { { "SportID", score.Key }, { "Score", score.Value } });
            }
            return new BsonDocument
            {
                { "TournamentID", TournamentID ?? string.Empty },
                { "TournamentRoomID", TournamentRoomID ?? string.Empty },
                { "ScoreResult", scores }
            };
        }
    }

    public class GymRoom
    {
        public bool IsActive;
        public string UnitID;
        public int SportID;
        /// <summary>GymEquipment value 10..70.</summary>
        public int TrainingID;
        public int TrainingLevel;
        public DateTime EndUtc;

        public BsonDocument ToDocument(DateTime utcNow)
        {
            if (!IsActive)
            {
                return new BsonDocument("IsActive", false);
            }
            return new BsonDocument
            {
                { "IsActive", true },
                { "UnitID", UnitID },
                { "SportID", SportID },
                { "TrainingID", TrainingID },
                { "TrainingLevel", TrainingLevel },
                { "RemainingTime", Math.Max(0, (int)Math.Ceiling((EndUtc - utcNow).TotalSeconds)) }
            };
        }
    }

    public class MailRecord
    {
        public int MailID;
        public string MailMessage = string.Empty;
        public List<MailAttachment> Attachments = new List<MailAttachment>();

        public BsonDocument ToDocument()
        {
            BsonArray attachments = new BsonArray();
            foreach (MailAttachment attachment in Attachments)
            {
                attachments.Add(new BsonDocument
                {
                    { "AttachmentType", attachment.AttachmentType },
                    { "AttachmentID", attachment.AttachmentID ?? string.Empty },
                    { "AttachmentValue", attachment.AttachmentValue }
                });
            }
            return new BsonDocument { { "MailID", MailID }, { "MailMessage", MailMessage }, { "MailAttachment", attachments } };
        }
    }

    public class MailAttachment
    {
        /// <summary>"Energy", "Money", "Diamond", "Item" or "Avatar".</summary>
        public string AttachmentType;
        public string AttachmentID;
        public int AttachmentValue;
    }

    public class BoostRecord
    {
        /// <summary>Boost type, e.g. "Exp" or "Money".</summary>
        public string BoostName;
        /// <summary>Extra multiplier: 1 doubles, 2 triples.</summary>
        public int BoostValue;
        public DateTime EndUtc;

        public int RemainingSeconds(DateTime utcNow)
        {
            return Math.Max(0, (int)Math.Ceiling((EndUtc - utcNow).TotalSeconds));
        }
    }
}

// Stand-in for the game's servers (application data server, account service and game API).
// This file builds a new player for /api/account/register from the request (name, nation,
// gender, skin, hair, clothes) and the shipped static data: the avatar IDs come from
// AvatarData.json, the athletes' looks from the AvatarComponent tables and the gym rooms from
// GymData.json. A new player gets one athlete per sport, each in the team, and full energy.

using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using MongoDB.Bson;

namespace GameServer
{
    public class PlayerFactory
    {
        public const int StartingMoney = 1000;
        public const int StartingDiamond = 100;
        public const int EquippedTrophySlots = 3;
        public const int MaxUsernameLength = 15;
        public const int RegisterChoiceCount = 3;

        /// <summary>Unit ID prefixes per sport (the client's test IDs use "ARC…" and "FOT…").</summary>
        private static readonly Dictionary<int, string> UnitPrefix = new Dictionary<int, string>
        {
            { 10, "ARC" }, { 20, "BAD" }, { 30, "FOT" }, { 40, "PEN" }, { 50, "POL" }, { 60, "ROW" }, { 70, "SYN" }, { 80, "TRA" }
        };

        private static readonly string[] MaleNames = { "Adi", "Bima", "Chen", "Daniel", "Eko", "Farhan", "Hiro", "Arjun", "Kenji", "Rizal", "Tomas", "Yusuf" };
        private static readonly string[] FemaleNames = { "Ayu", "Bunga", "Citra", "Dewi", "Emi", "Fatima", "Hana", "Indah", "Mei", "Priya", "Sari", "Yuki" };
        private static readonly string[] FamilyNames = { "Pratama", "Santoso", "Wijaya", "Tanaka", "Lim", "Rahman", "Nguyen", "Kumar", "Park", "Saputra", "Halim", "Suzuki" };

        private const string IdCharacters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

        private readonly StaticData staticData;

        public PlayerFactory(StaticData staticData)
        {
            this.staticData = staticData;
        }

        /// <summary>
        /// Validates the register request and builds the player (not yet added to the state).
        /// Returns null and sets error when the request cannot make a player.
        /// </summary>
        public Player Create(ServerState state, BsonDocument request, string loginMethod, string loginID, Account account, DateTime utcNow, out string error)
        {
            error = null;
            string username = (Wire.GetString(request, "Username") ?? string.Empty).Trim();
            int? nationality = Wire.GetInt(request, "Nationality");
            int? gender = Wire.GetInt(request, "Gender");
            int? skin = Wire.GetInt(request, "AvatarSkin");
            int? head = Wire.GetInt(request, "AvatarHead");
            int? body = Wire.GetInt(request, "AvatarBody");

            if (username.Length == 0) { error = "Team name must not be empty"; return null; }
            if (username.Length > MaxUsernameLength) { error = "Team name maximum " + MaxUsernameLength + " characters"; return null; }
            if (state.FindPlayerByUsername(username) != null) { error = "Team name " + username + " is already taken"; return null; }
            if (!nationality.HasValue || nationality.Value < 0 || nationality.Value >= StaticData.CountryCodeCount) { error = "Invalid nationality"; return null; }
            if (!gender.HasValue || (gender.Value != 0 && gender.Value != 1)) { error = "Invalid gender"; return null; }
            if (!skin.HasValue || !IsValidLook("AvatarSkinData", skin.Value, gender.Value)) { error = "Invalid skin color"; return null; }
            if (!head.HasValue || head.Value < 0 || head.Value >= RegisterChoiceCount) { error = "Invalid hair"; return null; }
            if (!body.HasValue || body.Value < 0 || body.Value >= RegisterChoiceCount) { error = "Invalid clothes"; return null; }

            // RegisterSceneUIController shows choice n as HEA/BOD/PAN 000(n+1).
            string headID = "HEA" + (head.Value + 1).ToString("0000");
            string bodyID = "BOD" + (body.Value + 1).ToString("0000");
            string pantsID = "PAN" + (body.Value + 1).ToString("0000");
            if (!IsKnownAvatar("Head", headID, out error) || !IsKnownAvatar("Body", bodyID, out error) || !IsKnownAvatar("Pants", pantsID, out error))
            {
                return null;
            }

            Player player = new Player
            {
                UserID = state.NewUserID(),
                Username = username,
                LoginMethod = loginMethod,
                LoginID = loginID,
                DalvevanID = loginMethod == ServerState.MethodDalvevan ? account.DalvevanID : string.Empty,
                FacebookID = loginMethod == ServerState.MethodFacebook ? loginID : string.Empty,
                CreatedUtc = utcNow,
                Nationality = nationality.Value,
                Money = StartingMoney,
                Diamond = StartingDiamond,
                UserStatus = 0
            };
            player.Energy = player.MaxEnergy;
            player.EnergyRegenStartUtc = utcNow;
            player.Avatar = new AvatarLook
            {
                Gender = gender.Value,
                SkinColor = skin.Value,
                HeadAvatar = headID,
                BodyAvatar = bodyID,
                PantsAvatar = pantsID,
                AccessoryAvatar = string.Empty
            };
            player.OwnedHead.Add(headID);
            player.OwnedBody.Add(bodyID);
            player.OwnedPants.Add(pantsID);
            foreach (string key in Player.AchievementKeys)
            {
                player.Achievements[key] = 0;
            }
            for (int i = 0; i < EquippedTrophySlots; i++)
            {
                player.EquippedTrophies.Add(string.Empty);
            }
            int rooms = staticData.GymRoomCount(player.GymLevel);
            for (int i = 0; i < rooms; i++)
            {
                player.GymRooms.Add(new GymRoom { IsActive = false });
            }

            Random random = new Random(StableSeed(player.UserID));
            HashSet<string> usedUnitIDs = AllUnitIDs(state);
            foreach (int sportID in StaticData.SportIDs)
            {
                UnitRecord unit = NewUnit(random, sportID, player.Nationality, usedUnitIDs);
                unit.InTeam = true;
                player.Units.Add(unit);
            }
            return player;
        }

        /// <summary>A new rank-E level-1 athlete of a sport with a look from the AvatarComponent tables.</summary>
        public UnitRecord NewUnit(Random random, int sportID, int nationality, HashSet<string> usedUnitIDs)
        {
            int gender = random.Next(2);
            UnitRecord unit = new UnitRecord
            {
                UnitID = NewUnitID(random, sportID, usedUnitIDs),
                Nationality = nationality,
                SportID = sportID,
                Gender = gender,
                UnitName = (gender == 0 ? MaleNames[random.Next(MaleNames.Length)] : FemaleNames[random.Next(FemaleNames.Length)]) + " " + FamilyNames[random.Next(FamilyNames.Length)],
                SkinColor = PickLook(random, "AvatarSkinData", gender),
                HairIndex = PickLook(random, "AvatarHairData", gender),
                EyeIndex = PickLook(random, "AvatarEyesData", gender),
                Rank = "E",
                Level = 1,
                Exp = 0,
                RankUpCount = 0,
                InTeam = false
            };
            for (int i = 0; i < 3; i++)
            {
                // Growth in quarter steps (1.0 .. 2.0) so the double is written exactly.
                unit.Status.Add(new UnitStat { Value = 10 + random.Next(11), Growth = 1.0 + 0.25 * random.Next(5) });
            }
            return unit;
        }

        private int PickLook(Random random, string tableName, int gender)
        {
            List<int> indices = staticData.LookIndices(tableName, gender);
            return indices.Count == 0 ? 0 : indices[random.Next(indices.Count)];
        }

        /// <summary>A look index is valid when its table lists it for the gender (any index ≥ 0 while the table is not shipped).</summary>
        private bool IsValidLook(string tableName, int index, int gender)
        {
            if (index < 0)
            {
                return false;
            }
            List<int> all = staticData.ComponentIndices(tableName);
            if (all.Count == 0)
            {
                return true;
            }
            return staticData.LookIndices(tableName, gender).Contains(index);
        }

        /// <summary>An avatar ID must be in AvatarData.json with that AvatarType (while AvatarData.json is not shipped, any ID passes).</summary>
        private bool IsKnownAvatar(string avatarType, string avatarID, out string error)
        {
            error = null;
            if (staticData.Load("AvatarData.json") == null)
            {
                return true;
            }
            if (staticData.AvatarIDs(avatarType).Contains(avatarID))
            {
                return true;
            }
            error = "Unknown " + avatarType + " avatar " + avatarID;
            return false;
        }

        private static string NewUnitID(Random random, int sportID, HashSet<string> usedUnitIDs)
        {
            string prefix;
            if (!UnitPrefix.TryGetValue(sportID, out prefix))
            {
                prefix = "UNI";
            }
            while (true)
            {
                StringBuilder id = new StringBuilder(prefix);
                for (int i = 0; i < 6; i++)
                {
                    id.Append(IdCharacters[random.Next(IdCharacters.Length)]);
                }
                if (usedUnitIDs.Add(id.ToString()))
                {
                    return id.ToString();
                }
            }
        }

        public static HashSet<string> AllUnitIDs(ServerState state)
        {
            HashSet<string> ids = new HashSet<string>(StringComparer.Ordinal);
            foreach (Player player in state.Players.Values)
            {
                foreach (UnitRecord unit in player.Units)
                {
                    ids.Add(unit.UnitID);
                }
            }
            return ids;
        }

        /// <summary>A seed that is the same in every run for the same text (string.GetHashCode is not).</summary>
        public static int StableSeed(string text)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty));
            return BitConverter.ToInt32(hash, 0) & int.MaxValue;
        }
    }
}

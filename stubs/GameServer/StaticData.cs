// Stand-in for the game's servers (application data server, account service and game API).
// This file reads the shipped static data tables (<dataRoot>/StaticDataJSON/...) that the game
// API needs to build its answers: avatar IDs, avatar component indices, gym rooms, items and the
// daily login table. Files are read again on every call, so edits to the data show at once.

using System;
using System.Collections.Generic;
using System.IO;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace GameServer
{
    public class StaticData
    {
        /// <summary>The sports of the client's JalnoVik.Sport enum (Null = 0 excluded).</summary>
        public static readonly int[] SportIDs = { 10, 20, 30, 40, 50, 60, 70, 80 };

        /// <summary>JalnoVik.CountryCode runs 0 (TheMaldives) to 44 (China).</summary>
        public const int CountryCodeCount = 45;

        public const int FemaleComponentOffset = 10000;

        public string DataRoot { get; private set; }

        public string StaticFolder { get { return Path.Combine(DataRoot, "StaticDataJSON"); } }

        public StaticData(string dataRoot)
        {
            DataRoot = dataRoot;
        }

        /// <summary>Parses StaticDataJSON/relativePath; null when the file is missing or not a JSON document.</summary>
        public BsonDocument Load(string relativePath)
        {
            string path = Path.Combine(StaticFolder, relativePath);
            if (!File.Exists(path))
            {
                return null;
            }
            try
            {
                return BsonSerializer.Deserialize<BsonDocument>(File.ReadAllText(path));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>The documents of a static data file's table, in file order; none when the file or table is missing.</summary>
        public List<BsonDocument> Rows(string relativePath, string key)
        {
            return Documents(Load(relativePath), key);
        }

        private static List<BsonDocument> Documents(BsonDocument document, string key)
        {
            List<BsonDocument> result = new List<BsonDocument>();
            if (document == null || !document.Contains(key) || !document[key].IsBsonArray)
            {
                return result;
            }
            foreach (BsonValue value in document[key].AsBsonArray)
            {
                if (value.IsBsonDocument)
                {
                    result.Add(value.AsBsonDocument);
                }
            }
            return result;
        }

        /// <summary>AvatarData.json AvatarData entries of one AvatarType ("Head", "Body", "Pants", "Accessory"), in file order.</summary>
        public List<string> AvatarIDs(string avatarType)
        {
            List<string> result = new List<string>();
            foreach (BsonDocument avatar in Documents(Load("AvatarData.json"), "AvatarData"))
            {
                if (Wire.GetString(avatar, "AvatarType") == avatarType && Wire.GetString(avatar, "AvatarID") != null)
                {
                    result.Add(avatar["AvatarID"].AsString);
                }
            }
            return result;
        }

        /// <summary>
        /// The AvatarIndex values of an AvatarComponent table (e.g. "AvatarHairData"). Female
        /// entries sit FemaleComponentOffset above the male ones.
        /// </summary>
        public List<int> ComponentIndices(string tableName)
        {
            List<int> result = new List<int>();
            foreach (BsonDocument entry in Documents(Load(Path.Combine("AvatarComponent", tableName + ".json")), tableName))
            {
                int? index = Wire.GetInt(entry, "AvatarIndex");
                if (index.HasValue)
                {
                    result.Add(index.Value);
                }
            }
            return result;
        }

        /// <summary>
        /// The base indices (below 4000, the range the client picks random looks from) usable for
        /// a gender: for a female (1) the entry index + 10000 must exist when the table has female
        /// entries at all. Sorted ascending; empty when the table is missing.
        /// </summary>
        public List<int> LookIndices(string tableName, int gender)
        {
            List<int> all = ComponentIndices(tableName);
            HashSet<int> present = new HashSet<int>(all);
            bool hasFemale = all.Exists(i => i >= FemaleComponentOffset);
            List<int> result = new List<int>();
            foreach (int index in all)
            {
                if (index < 0 || index >= 4000)
                {
                    continue;
                }
                if (gender == 1 && hasFemale && !present.Contains(index + FemaleComponentOffset))
                {
                    continue;
                }
                if (!result.Contains(index))
                {
                    result.Add(index);
                }
            }
            result.Sort();
            return result;
        }

        /// <summary>GymData.GetGymRoomCount: RoomData.BaseRoomCount plus one per GymLevelRequirement the level meets.</summary>
        public int GymRoomCount(int gymLevel)
        {
            BsonDocument gym = Load("GymData.json");
            if (gym == null || !gym.Contains("RoomData") || !gym["RoomData"].IsBsonDocument)
            {
                return 0;
            }
            BsonDocument room = gym["RoomData"].AsBsonDocument;
            int count = Wire.GetInt(room, "BaseRoomCount") ?? 0;
            if (room.Contains("GymLevelRequirement") && room["GymLevelRequirement"].IsBsonArray)
            {
                foreach (BsonValue requirement in room["GymLevelRequirement"].AsBsonArray)
                {
                    if (requirement.IsInt32 && gymLevel >= requirement.AsInt32)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        public HashSet<string> ItemIDs()
        {
            HashSet<string> result = new HashSet<string>();
            foreach (BsonDocument item in Documents(Load("ItemData.json"), "ItemData"))
            {
                string id = Wire.GetString(item, "ItemID");
                if (id != null)
                {
                    result.Add(id);
                }
            }
            return result;
        }

        /// <summary>DailyLogin/Default.json DailyLoginData: the reward table the month files are cut from.</summary>
        public BsonArray DailyLoginDefault()
        {
            BsonDocument table = Load(Path.Combine("DailyLogin", "Default.json"));
            if (table == null || !table.Contains("DailyLoginData") || !table["DailyLoginData"].IsBsonArray)
            {
                return null;
            }
            return table["DailyLoginData"].AsBsonArray;
        }
    }
}

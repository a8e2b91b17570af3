/*
 * Loads trophy definitions and trophy condition texts from BSON documents into one lazily created
 * static instance, then serves lookups by trophy ID or requirement type. The two setters fill
 * separate dictionaries and may run in either order, since each creates the instance if needed.
 * trophyIDList records IDs in the order they were loaded, alongside the dictionary of details.
 */
using MongoDB.Bson;
using System.Collections.Generic;

namespace JalnoVik.Data
{
	public class TrophyData
	{
        private static TrophyData instance;
        public static TrophyData Instance
        {
            get
            {
                return instance;
            }
        }

        public Dictionary<string, TrophyDetail> trophyListData = new Dictionary<string, TrophyDetail>();
        public Dictionary<string, string> trophyConditionListData = new Dictionary<string, string>();

        public List<string> trophyIDList = new List<string>();

        public static void SetTrophyData(BsonDocument data)
        {
            if (instance == null)
            {
                instance = new TrophyData();
            }

            for (int i = 0; i < data["TrophyData"].AsBsonArray.Count; i++)
            {
                BsonDocument individualTrophyData = data["TrophyData"][i].AsBsonDocument;

                // A repeated TrophyID reuses the existing TrophyDetail, so the later document's
                // fields replace the earlier ones.
                if (!instance.trophyListData.ContainsKey(individualTrophyData["TrophyID"].AsString))
                {
                    instance.trophyListData.Add(individualTrophyData["TrophyID"].AsString, new TrophyDetail());
                }

                instance.trophyListData[individualTrophyData["TrophyID"].AsString].SetTrophyDetail(individualTrophyData);
                instance.trophyIDList.Add(individualTrophyData["TrophyID"].AsString);
            }
        }

        public static void SetTrophyConditionData(BsonDocument data)
        {
            if (instance == null)
            {
                instance = new TrophyData();
            }

            for (int i = 0; i < data["TrophyConditionData"].AsBsonArray.Count; i++)
            {
                BsonDocument individualTrophyData = data["TrophyConditionData"][i].AsBsonDocument;

                // Only the first condition for a requirement type is kept. Later entries with the
                // same type, in this call or a later one, are ignored.
                if (!instance.trophyConditionListData.ContainsKey(individualTrophyData["RequirementType"].AsString))
                {
                    instance.trophyConditionListData.Add(individualTrophyData["RequirementType"].AsString, individualTrophyData["RequirementCondition"].AsString);
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown ID, so callers must check the result.
        /// </summary>
        public static TrophyDetail GetTrophyDetail(string trophyID)
        {
            if(instance.trophyListData.ContainsKey(trophyID))
            {
                return instance.trophyListData[trophyID];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike GetTrophyDetail, an unknown requirement type throws KeyNotFoundException instead
        /// of returning null.
        /// </summary>
        public static string GetTrophyCondition(string requirementType)
        {
            return instance.trophyConditionListData[requirementType];
        }
    }

    public class TrophyDetail
    {
        public string trophyID;
        public string trophyName;
        public string trophyType;
        public string conditionType;
        public int conditionValue;

        public int diamondRewardQuantity;
        public int moneyRewardQuantity;

        /// <summary>
        /// All seven keys are required; a missing one or a value of the wrong BSON type throws.
        /// </summary>
        public void SetTrophyDetail(BsonDocument data)
        {
            this.trophyID = data["TrophyID"].AsString;
            this.trophyName = data["TrophyName"].AsString;
            this.trophyType = data["TrophyType"].AsString;
            // conditionType holds the RequirementType string, which is the key GetTrophyCondition
            // takes.
            this.conditionType = data["RequirementType"].AsString;
            this.conditionValue = data["RequirementValue"].AsInt32;

            this.diamondRewardQuantity = data["DiamondRewardQuantity"].AsInt32;
            this.moneyRewardQuantity = data["MoneyRewardQuantity"].AsInt32;
        }
    }
}

/*
 * Holds training settings loaded from one BSON document in static form. Per-sport detail objects
 * sit in a dictionary keyed by sport ID, and cost and requirement arrays are exposed through
 * static getters. SetTrainingData must run before any getter or GetTrainingDetail is used, because
 * until then the instance and the arrays are null.
 */
using MongoDB.Bson;
using System.Collections.Generic;

namespace JalnoVik.Data
{
    public class TrainingData
    {
        private static TrainingData instance;

        private static int[] autoTrainingRequirement;

        private static int manualTrainingCost;
        private static int[] autoTrainingCost;

        public Dictionary<int, TrainingDetail> trainingListData = new Dictionary<int, TrainingDetail>();

        public static TrainingData Instance
        {
            get
            {
                return instance;
            }
        }

        public static int[] AutoTrainingRequirement
        {
            get
            {
                return autoTrainingRequirement;
            }
        }

        public static int ManualTrainingCost
        {
            get
            {
                return manualTrainingCost;
            }
        }

        public static int[] AutoTrainingCost
        {
            get
            {
                return autoTrainingCost;
            }
        }

        public static void SetTrainingData(BsonDocument data)
        {
            if(instance == null)
            {
                instance = new TrainingData();
            }

            // Entries are keyed by SportID. A sport seen again, in this call or a later one,
            // reuses its TrainingDetail, which is overwritten by the newer data. Sports absent
            // from a later document stay in the dictionary.
            for(int i = 0; i < data["TrainingData"].AsBsonArray.Count; i++)
            {
                BsonDocument individualTrainingData = data["TrainingData"][i].AsBsonDocument;

                if(!instance.trainingListData.ContainsKey(individualTrainingData["SportID"].AsInt32))
                {
                    instance.trainingListData.Add(individualTrainingData["SportID"].AsInt32, new TrainingDetail());
                }

                instance.trainingListData[individualTrainingData["SportID"].AsInt32].SetTrainingDetail(individualTrainingData);
            }

            // The arrays are rebuilt on each call and sized to the incoming arrays, so a caller
            // holding an old array reference keeps the old values.
            autoTrainingRequirement = new int[data["AutoTrainingRequirementData"].AsBsonArray.Count];

            for (int i = 0; i < autoTrainingRequirement.Length; i++)
            {
                autoTrainingRequirement[i] = data["AutoTrainingRequirementData"][i].AsInt32;
            }

            manualTrainingCost = data["ManualTrainingCostData"].AsInt32;
            autoTrainingCost = new int[data["AutoTrainingCostData"].AsBsonArray.Count];

            for (int i = 0; i < autoTrainingCost.Length; i++)
            {
                autoTrainingCost[i] = data["AutoTrainingCostData"][i].AsInt32;
            }
        }

        /// <summary>
        /// An unknown sport ID makes the dictionary indexer throw KeyNotFoundException.
        /// </summary>
        public static TrainingDetail GetTrainingDetail(int sportID)
        {
            return instance.trainingListData[sportID];
        }
    }

    public class TrainingDetail
    {
        public int sportID;
        public int[] activeDay;

        public void SetTrainingDetail(BsonDocument data)
        {
            this.sportID = data["SportID"].AsInt32;

            // activeDay is replaced, not merged, each time the detail is set.
            this.activeDay = new int[data["ActiveDay"].AsBsonArray.Count];

            for(int i = 0; i < this.activeDay.Length; i++)
            {
                this.activeDay[i] = data["ActiveDay"][i].AsInt32;
            }
        }
    }
}

/*
 * Stores energy, promote and retire costs from one BSON document in static fields, read through
 * static properties. Each call to SetTransactionCostData overwrites the energy cost and replaces
 * both arrays with new ones sized to the incoming data. The instance it creates carries no data of
 * its own.
 */
using MongoDB.Bson;

namespace JalnoVik.Data
{
	public class TransactionCostData
	{
        private static TransactionCostData instance;
        public static TransactionCostData Instance
        {
            get
            {
                return instance;
            }
        }

        private static int energyCost;
        public static int EnergyCost
        {
            get
            {
                return energyCost;
            }
        }

        private static int[] promoteCost;
        public static int[] PromoteCost
        {
            get
            {
                return promoteCost;
            }
        }

        private static int[] retireCost;
        public static int[] RetireCost
        {
            get
            {
                return retireCost;
            }
        }

        public static void SetTransactionCostData(BsonDocument data)
        {
            if(instance == null)
            {
                instance = new TransactionCostData();
            }

            energyCost = data["EnergyCostData"].AsInt32;
            // The array length follows the BSON array, so an empty array yields a zero-length cost
            // array, and indexing that array throws.
            promoteCost = new int[data["PromoteCostData"].AsBsonArray.Count];

            for(int i = 0; i < promoteCost.Length; i++)
            {
                promoteCost[i] = data["PromoteCostData"][i].AsInt32;
            }

            retireCost = new int[data["RetireCostData"].AsBsonArray.Count];

            for (int i = 0; i < retireCost.Length; i++)
            {
                retireCost[i] = data["RetireCostData"][i].AsInt32;
            }
        }
    }
}

using JalnoVik.Data;
using JalnoVik.UI.MainMenu.Store;
using MongoDB.Bson;

/// <summary>
/// Packages together data relevant to a resource goods which is not in the PlayerData.
/// </summary>
public class ResourceGoodsData : GoodsData
{
    public int value;
    public string productID;

    public ResourceGoodsDetail goodsDetail;

    public ResourceGoodsData() { }

    /// <summary>
    /// Throws if ItemID, Value, Price or ProductID is missing or of the wrong BSON type. priceType
    /// -1 is set for every resource pack.
    /// </summary>
    public void SetGoodsData(BsonDocument data)
    {
        goodsID = data["ItemID"].AsString;
        goodsDetail = ResourceStoreData.GetGoodsData(goodsID);
        value = data["Value"].AsInt32;
        priceType = -1;
        price = data["Price"].AsInt32;
        productID = data["ProductID"].AsString;
    }
}

// Stand-in for the game's servers (application data server, account service and game API).
// This file is the main menu area of the game API, the two calls the main menu makes when it
// opens: the player's daily login state for the current UTC month (the days of the month table,
// cut from DailyLogin/Default.json, that the player claimed) and the goods of the money and
// diamond stores (ResourceStoreData.json).

using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using MongoDB.Bson;

namespace GameServer
{
    public partial class GameApi
    {
        partial void MapMainMenu(IEndpointRouteBuilder routes)
        {
            routes.MapGet("/api/daily-login", (HttpContext context) => Protected(context, (player, request) => DailyLoginState(player, state.Now)));
            routes.MapGet("/api/store/resource-data", (HttpContext context) => Protected(context, (player, request) => ResourceData()));
        }

        /// <summary>
        /// GET → DailyLoginData: bit (day - 1) set for each day of the month's table (one entry per
        /// day of the month) the player claimed.
        /// </summary>
        public BsonDocument DailyLoginState(Player player, DateTime utcNow)
        {
            BsonArray table = staticData.DailyLoginDefault();
            if (table == null || table.Count == 0)
            {
                return Wire.Failure("No daily login rewards");
            }
            return new BsonDocument { { "Result", true }, { "DailyLoginData", player.DailyLoginBits(utcNow.Year, utcNow.Month) } };
        }

        /// <summary>
        /// GET → ResourceData[{ItemType, ItemID, Value, Price, ProductID}]: every goods of
        /// ResourceStoreData.json (ItemID is its GoodsID).
        /// </summary>
        public BsonDocument ResourceData()
        {
            BsonDocument store = staticData.Load("ResourceStoreData.json");
            if (store == null || !store.Contains("ResourceStoreData") || !store["ResourceStoreData"].IsBsonArray)
            {
                return Wire.Failure("No resource store data");
            }
            BsonArray goodsList = new BsonArray();
            foreach (BsonValue value in store["ResourceStoreData"].AsBsonArray)
            {
                BsonDocument goods = value.IsBsonDocument ? value.AsBsonDocument : null;
                string itemType = Wire.GetString(goods, "ItemType");
                string goodsID = Wire.GetString(goods, "GoodsID");
                int? amount = Wire.GetInt(goods, "Value");
                int? price = Wire.GetInt(goods, "Price");
                if (itemType == null || goodsID == null || !amount.HasValue || !price.HasValue)
                {
                    continue;
                }
                goodsList.Add(new BsonDocument
                {
                    { "ItemType", itemType },
                    { "ItemID", goodsID },
                    { "Value", amount.Value },
                    { "Price", price.Value },
                    { "ProductID", Wire.GetString(goods, "ProductID") ?? string.Empty }
                });
            }
            return new BsonDocument { { "Result", true }, { "ResourceData", goodsList } };
        }
    }
}

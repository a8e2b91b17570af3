// Stand-in for the game's servers (application data server, account service and game API).
// This file is the shop area of the game API: the daily login claim (the day's reward of the
// month table cut from DailyLogin/Default.json), the resource stores (energy refill, money packs
// and diamond packs priced by ResourceStoreData.json and TransactionCostData.json; diamonds only
// for a store receipt of a paid, not yet credited transaction), linking and merging accounts,
// the news list (the banners of the ui/news bundle) and QR cards (a card registers once, and
// registering sends its reward by mail).

using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace GameServer
{
    public partial class GameApi
    {
        /// <summary>EnergyStoreMenuController: one EnergyCost buys up to this many energy points.</summary>
        public const int EnergyPerCost = 6;

        /// <summary>The receipts of the Purchasing stand-in name this store.</summary>
        public const string ReceiptStore = "StandIn";

        /// <summary>A QR card ID: QRC and four digits (the cards printed for the game).</summary>
        public static readonly Regex QRCardPattern = new Regex("^QRC[0-9]{4}$");

        /// <summary>The diamonds a registered QR card sends by mail.</summary>
        public const int QRCardDiamond = 50;

        partial void MapShop(IEndpointRouteBuilder routes)
        {
            routes.MapPost("/api/daily-login/claim", (HttpContext context) => Protected(context, (player, request) => ClaimDailyLogin(player, state.Now)));
            routes.MapPost("/api/store/buy-energy", (HttpContext context) => Protected(context, (player, request) => BuyEnergy(player, state.Now)));
            routes.MapPost("/api/store/buy-money", (HttpContext context) => Protected(context, (player, request) => BuyMoney(player, request, state.Now)));
            routes.MapPost("/api/store/buy-diamond", (HttpContext context) => Protected(context, BuyDiamond));
            routes.MapPost("/api/account/link", (HttpContext context) => Protected(context, LinkAccount));
            routes.MapPost("/api/account/merge", (HttpContext context) => Protected(context, MergeAccount));
            routes.MapGet("/api/news", (HttpContext context) => Protected(context, (player, request) => News()));
            routes.MapPost("/api/qr-card/check", (HttpContext context) => Protected(context, (player, request) => CheckQRCard(request)));
            routes.MapPost("/api/qr-card/register", (HttpContext context) => Protected(context, RegisterQRCard));
        }

        /// <summary>{} → the reward of today's entry (UTC day) in the month table, once a day.</summary>
        public BsonDocument ClaimDailyLogin(Player player, DateTime utcNow)
        {
            DateTime today = utcNow.Date;
            if (player.DailyLoginDays.Contains(today))
            {
                return Wire.Failure("Daily login reward already claimed today");
            }
            BsonArray table = staticData.DailyLoginDefault();
            if (table == null || table.Count == 0)
            {
                return Wire.Failure("No daily login rewards");
            }
            BsonDocument reward = table[(today.Day - 1) % table.Count].AsBsonDocument;
            string type = Wire.GetString(reward, "RewardType");
            string id = Wire.GetString(reward, "RewardID");
            int quantity = Wire.GetInt(reward, "RewardQuantity") ?? 0;
            if (type == "Item")
            {
                ShopAddItem(player, id, quantity);
            }
            else if (type == "Resources" && id == "Money")
            {
                ShopAddMoney(player, quantity, utcNow);
            }
            else if (type == "Resources" && id == "Diamond")
            {
                player.Diamond += quantity;
            }
            player.DailyLoginDays.Add(today);
            player.Achievements["DailyLogin"] = player.Achievement("DailyLogin") + 1;
            return new BsonDocument
            {
                { "Result", true },
                { "DailyLoginReward", new BsonDocument { { "RewardType", type }, { "RewardID", id }, { "RewardQuantity", quantity } } }
            };
        }

        /// <summary>{} → fills energy up to MaxEnergy for EnergyCost diamonds per started 6 points missing.</summary>
        public BsonDocument BuyEnergy(Player player, DateTime utcNow)
        {
            player.SettleEnergy(utcNow);
            int missing = player.MaxEnergy - player.Energy;
            if (missing <= 0)
            {
                return Wire.Failure("Energy is already full. Cannot refill.");
            }
            BsonDocument costs = staticData.Load("TransactionCostData.json");
            int cost = (Wire.GetInt(costs, "EnergyCostData") ?? 0) * ((missing + EnergyPerCost - 1) / EnergyPerCost);
            if (player.Diamond < cost)
            {
                return Wire.Failure("Not enough diamond");
            }
            ShopSpendDiamond(player, cost);
            player.Energy = player.MaxEnergy;
            player.EnergyRegenStartUtc = utcNow;
            return new BsonDocument("Result", true);
        }

        /// <summary>{ItemID} → a money pack of ResourceStoreData for its Price in diamonds.</summary>
        public BsonDocument BuyMoney(Player player, BsonDocument request, DateTime utcNow)
        {
            string itemID = Wire.GetString(request, "ItemID");
            BsonDocument goods = ShopStoreGoods(g => Wire.GetString(g, "GoodsID") == itemID && Wire.GetString(g, "ItemType") == "Money");
            if (goods == null)
            {
                return Wire.Failure("Unknown money pack " + itemID);
            }
            int price = Wire.GetInt(goods, "Price") ?? 0;
            if (player.Diamond < price)
            {
                return Wire.Failure("Not enough diamond");
            }
            ShopSpendDiamond(player, price);
            ShopAddMoney(player, Wire.GetInt(goods, "Value") ?? 0, utcNow);
            return new BsonDocument("Result", true);
        }

        /// <summary>
        /// {ProductID, Payload} → the diamond pack of that ProductID, when Payload is the store's
        /// receipt of a paid purchase of that product whose transaction was not credited before.
        /// </summary>
        public BsonDocument BuyDiamond(Player player, BsonDocument request)
        {
            string productID = Wire.GetString(request, "ProductID");
            BsonDocument goods = ShopStoreGoods(g => Wire.GetString(g, "ProductID") == productID && Wire.GetString(g, "ItemType") == "Diamond");
            if (goods == null || string.IsNullOrEmpty(productID))
            {
                return Wire.Failure("Unknown product " + productID);
            }
            BsonDocument receipt = null;
            try
            {
                receipt = BsonSerializer.Deserialize<BsonDocument>(Wire.GetString(request, "Payload") ?? string.Empty);
            }
            catch (Exception)
            {
            }
            string transactionID = Wire.GetString(receipt, "TransactionID");
            if (Wire.GetString(receipt, "Store") != ReceiptStore || Wire.GetString(receipt, "Payload") != productID || string.IsNullOrEmpty(transactionID))
            {
                return Wire.Failure("Invalid purchase receipt");
            }
            if (!state.StoreTransactions.Add(transactionID))
            {
                return Wire.Failure("This purchase was already credited");
            }
            player.Diamond += Wire.GetInt(goods, "Value") ?? 0;
            return new BsonDocument("Result", true);
        }

        /// <summary>
        /// {LoginID, SessionID, LoginMethod} → links the login to the player. A login that belongs
        /// to another player answers Result false with that player's Data, for a merge.
        /// </summary>
        public BsonDocument LinkAccount(Player player, BsonDocument request)
        {
            string method;
            string loginID;
            Account account;
            string error = ResolveLogin(request, out method, out loginID, out account);
            if (error != null)
            {
                return Wire.Failure(error);
            }
            Player other = state.FindPlayerByLogin(method, loginID);
            if (other == player)
            {
                return Wire.Failure("This account is already linked");
            }
            if (other != null)
            {
                BsonDocument data = new BsonDocument
                {
                    { "UserID", other.UserID },
                    { "Username", other.Username },
                    { "Rank", other.Rank },
                    { "Level", other.Level },
                    { "StarCount", other.RankStar },
                    { "Money", other.Money },
                    { "Diamond", other.Diamond }
                };
                return new BsonDocument { { "Result", false }, { "Data", data } };
            }
            if ((method == ServerState.MethodDalvevan ? player.DalvevanID : player.FacebookID).Length > 0)
            {
                return Wire.Failure("This player is already linked to a " + method + " account");
            }
            ShopLinkLogin(player, method, loginID);
            return new BsonDocument("Result", true);
        }

        /// <summary>
        /// {SelectedUserID, AbandonedUserID, DalvevanID, FacebookID} → the selected one of the
        /// caller and the player holding the other login keeps both logins; the other is removed.
        /// </summary>
        public BsonDocument MergeAccount(Player player, BsonDocument request)
        {
            string dalvevanID = Wire.GetString(request, "DalvevanID") ?? string.Empty;
            string facebookID = Wire.GetString(request, "FacebookID") ?? string.Empty;
            Player other = state.FindPlayerByLogin(ServerState.MethodDalvevan, dalvevanID);
            if (other == null || other == player)
            {
                other = state.FindPlayerByLogin(ServerState.MethodFacebook, facebookID);
            }
            Player selected = state.FindPlayer(Wire.GetString(request, "SelectedUserID"));
            Player abandoned = state.FindPlayer(Wire.GetString(request, "AbandonedUserID"));
            if (other == null || other == player || selected == abandoned
                || (selected != player && selected != other) || (abandoned != player && abandoned != other))
            {
                return Wire.Failure("Invalid merge request");
            }
            state.Players.Remove(abandoned.UserID);
            foreach (KeyValuePair<string, string> entry in new List<KeyValuePair<string, string>>(state.PlayerLogins))
            {
                if (entry.Value == abandoned.UserID)
                {
                    state.PlayerLogins.Remove(entry.Key);
                }
            }
            foreach (KeyValuePair<string, string> entry in new List<KeyValuePair<string, string>>(state.Tokens))
            {
                if (entry.Value == abandoned.UserID)
                {
                    state.Tokens.Remove(entry.Key);
                }
            }
            if (dalvevanID.Length > 0)
            {
                ShopLinkLogin(selected, ServerState.MethodDalvevan, dalvevanID);
            }
            if (facebookID.Length > 0)
            {
                ShopLinkLogin(selected, ServerState.MethodFacebook, facebookID);
            }
            return new BsonDocument("Result", true);
        }

        /// <summary>GET → News[{ID}]: one entry per banner of the ui/news bundle, in file order.</summary>
        public BsonDocument News()
        {
            string bundle = Path.Combine(staticData.DataRoot, "AssetBundles", "ui", "news.bundle");
            BsonArray news = new BsonArray();
            if (File.Exists(bundle))
            {
                foreach (string line in File.ReadAllLines(bundle))
                {
                    if (line.EndsWith("Banner", StringComparison.Ordinal))
                    {
                        news.Add(new BsonDocument("ID", line.Substring(0, line.Length - "Banner".Length)));
                    }
                }
            }
            if (news.Count == 0)
            {
                return Wire.Failure("No news");
            }
            return new BsonDocument { { "Result", true }, { "News", news } };
        }

        /// <summary>{QRID} → Result true for a card ID that is not registered yet.</summary>
        public BsonDocument CheckQRCard(BsonDocument request)
        {
            string qrID = Wire.GetString(request, "QRID") ?? string.Empty;
            if (!QRCardPattern.IsMatch(qrID))
            {
                return Wire.Failure("This is not a QR card of the game");
            }
            if (state.QRCards.ContainsKey(qrID))
            {
                return Wire.Failure("This QR card is already registered");
            }
            return new BsonDocument("Result", true);
        }

        /// <summary>{QRID} → registers the card to the player and mails its reward.</summary>
        public BsonDocument RegisterQRCard(Player player, BsonDocument request)
        {
            BsonDocument check = CheckQRCard(request);
            if (!check["Result"].AsBoolean)
            {
                return check;
            }
            string qrID = request["QRID"].AsString;
            state.QRCards[qrID] = player.UserID;
            int mailID = 1;
            foreach (MailRecord letter in player.Mail)
            {
                mailID = Math.Max(mailID, letter.MailID + 1);
            }
            MailRecord mail = new MailRecord { MailID = mailID, MailMessage = "QR card " + qrID + " reward" };
            mail.Attachments.Add(new MailAttachment { AttachmentType = "Diamond", AttachmentID = string.Empty, AttachmentValue = QRCardDiamond });
            player.Mail.Add(mail);
            return new BsonDocument("Result", true);
        }

        private void ShopLinkLogin(Player player, string method, string loginID)
        {
            if (method == ServerState.MethodDalvevan)
            {
                player.DalvevanID = loginID;
            }
            else
            {
                player.FacebookID = loginID;
            }
            state.PlayerLogins[ServerState.LoginKey(method, loginID)] = player.UserID;
        }

        /// <summary>The first ResourceStoreData.json entry that matches, or null.</summary>
        private BsonDocument ShopStoreGoods(Predicate<BsonDocument> match)
        {
            BsonDocument store = staticData.Load("ResourceStoreData.json");
            if (store == null || !store.Contains("ResourceStoreData") || !store["ResourceStoreData"].IsBsonArray)
            {
                return null;
            }
            foreach (BsonValue goods in store["ResourceStoreData"].AsBsonArray)
            {
                if (goods.IsBsonDocument && match(goods.AsBsonDocument))
                {
                    return goods.AsBsonDocument;
                }
            }
            return null;
        }

        private static void ShopSpendDiamond(Player player, int amount)
        {
            player.Diamond -= amount;
            player.Achievements["SpendDiamond"] = player.Achievement("SpendDiamond") + amount;
        }

        /// <summary>PlayerData.AddResources(Money): an active Money boost adds its value times the amount.</summary>
        private static void ShopAddMoney(Player player, int amount, DateTime utcNow)
        {
            int multiplier = 0;
            foreach (BoostRecord boost in player.Boosts)
            {
                if (boost.BoostName == "Money" && boost.RemainingSeconds(utcNow) > 0)
                {
                    multiplier = Math.Max(multiplier, boost.BoostValue);
                }
            }
            amount += multiplier * amount;
            player.Money += amount;
            player.Achievements["CollectMoney"] = player.Achievement("CollectMoney") + amount;
        }

        private static void ShopAddItem(Player player, string itemID, int quantity)
        {
            ItemStack stack = player.Items.Find(i => i.ItemID == itemID);
            if (stack == null)
            {
                player.Items.Add(new ItemStack { ItemID = itemID, Quantity = quantity });
            }
            else
            {
                stack.Quantity += quantity;
            }
        }
    }
}

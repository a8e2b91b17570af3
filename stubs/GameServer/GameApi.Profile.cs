// Stand-in for the game's servers (application data server, account service and game API).
// This file is the profile area of the game API: the outfit (/api/avatar, owned parts only),
// trophies (claim the next tier of a type once its requirement is met, rewards from
// TrophyData.json; equip a claimed one in a slot), mail (kept in the player's state, removed once
// claimed), inventory items (/api/item/use: energy, boosts and athlete gacha from ItemData.json),
// the team (assign, promote and retire with the costs of TransactionCostData.json, experience
// books) and the gym (upgrade by GymData.json, train, collect and skip, experience drawn from the
// equipment level's range).

using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using MongoDB.Bson;

namespace GameServer
{
    public partial class GameApi
    {
        /// <summary>UnitRank names in the client's enum order (E = 0 .. SSS = 7).</summary>
        public static readonly string[] UnitRanks = { "E", "D", "C", "B", "A", "S", "SS", "SSS" };

        /// <summary>GymMenuController: the skip price is this many diamonds per started block of SkipBlockSeconds left.</summary>
        public const int SkipDiamondPerBlock = 10;
        public const int SkipBlockSeconds = 1800;

        private readonly Random profileRandom = new Random();

        partial void MapProfile(IEndpointRouteBuilder routes)
        {
            routes.MapPost("/api/avatar", (HttpContext context) => Protected(context, ChangeAvatar));
            routes.MapPost("/api/trophy/claim", (HttpContext context) => Protected(context, (player, request) => ClaimTrophy(player, request, state.Now)));
            routes.MapPost("/api/trophy/equip", (HttpContext context) => Protected(context, EquipTrophy));
            routes.MapGet("/api/mail/check", (HttpContext context) => Protected(context, (player, request) => CheckMail(player)));
            routes.MapPost("/api/mail/claim", (HttpContext context) => Protected(context, (player, request) => ClaimMail(player, Wire.GetInt(request, "MailID"), state.Now)));
            routes.MapPost("/api/mail/claim-all", (HttpContext context) => Protected(context, (player, request) => ClaimMail(player, null, state.Now)));
            routes.MapPost("/api/item/use", (HttpContext context) => Protected(context, (player, request) => UseItem(player, request, state.Now)));
            routes.MapPost("/api/unit/assign", (HttpContext context) => Protected(context, AssignUnit));
            routes.MapPost("/api/unit/promote", (HttpContext context) => Protected(context, PromoteUnit));
            routes.MapPost("/api/unit/retire", (HttpContext context) => Protected(context, RetireUnit));
            routes.MapPost("/api/unit/use-exp-book", (HttpContext context) => Protected(context, UseExpBook));
            routes.MapPost("/api/gym/upgrade", (HttpContext context) => Protected(context, (player, request) => UpgradeGym(player)));
            routes.MapPost("/api/gym/train", (HttpContext context) => Protected(context, (player, request) => TrainInGym(player, request, state.Now)));
            routes.MapPost("/api/gym/train-complete", (HttpContext context) => Protected(context, (player, request) => CompleteGymTraining(player, request, false, state.Now)));
            routes.MapPost("/api/gym/train-complete-force", (HttpContext context) => Protected(context, (player, request) => CompleteGymTraining(player, request, true, state.Now)));
        }

        /// <summary>{Head, Body, Pants, Accessory} → wears the parts; each must be owned ("" = no accessory).</summary>
        public BsonDocument ChangeAvatar(Player player, BsonDocument request)
        {
            string head = Wire.GetString(request, "Head");
            string body = Wire.GetString(request, "Body");
            string pants = Wire.GetString(request, "Pants");
            string accessory = Wire.GetString(request, "Accessory") ?? string.Empty;
            if (head == null || !player.OwnedHead.Contains(head)) return Wire.Failure("You do not own the head " + head);
            if (body == null || !player.OwnedBody.Contains(body)) return Wire.Failure("You do not own the body " + body);
            if (pants == null || !player.OwnedPants.Contains(pants)) return Wire.Failure("You do not own the pants " + pants);
            if (accessory.Length > 0 && !player.OwnedAccessory.Contains(accessory)) return Wire.Failure("You do not own the accessory " + accessory);
            player.Avatar.HeadAvatar = head;
            player.Avatar.BodyAvatar = body;
            player.Avatar.PantsAvatar = pants;
            player.Avatar.AccessoryAvatar = accessory;
            return new BsonDocument("Result", true);
        }

        /// <summary>
        /// {TrophyID} → claims the next tier of its type (tier 01, or the one after the claimed
        /// tier) when the requirement is met, and pays its money and diamonds.
        /// </summary>
        public BsonDocument ClaimTrophy(Player player, BsonDocument request, DateTime utcNow)
        {
            string trophyID = Wire.GetString(request, "TrophyID") ?? string.Empty;
            BsonDocument trophy = Table("TrophyData.json", "TrophyData").Find(t => Wire.GetString(t, "TrophyID") == trophyID);
            if (trophy == null || trophyID.Length < 8)
            {
                return Wire.Failure("Unknown trophy " + trophyID);
            }
            string prefix = trophyID.Substring(0, 6);
            int tier = int.Parse(trophyID.Substring(trophyID.Length - 2));
            string claimed = player.Trophies.Find(t => t.StartsWith(prefix, StringComparison.Ordinal));
            int claimedTier = claimed == null ? 0 : int.Parse(claimed.Substring(claimed.Length - 2));
            if (claimedTier >= tier)
            {
                return Wire.Failure("Trophy already claimed");
            }
            if (claimedTier + 1 != tier)
            {
                return Wire.Failure("Claim the earlier trophy of this type first");
            }
            string requirement = Wire.GetString(trophy, "RequirementType");
            if (ProfileTrophyCondition(player, requirement) < (Wire.GetInt(trophy, "RequirementValue") ?? 0))
            {
                return Wire.Failure("Trophy requirement not met yet");
            }
            if (claimed == null)
            {
                player.Trophies.Add(trophyID);
            }
            else
            {
                player.Trophies[player.Trophies.IndexOf(claimed)] = trophyID;
            }
            ProfileAddMoney(player, Wire.GetInt(trophy, "MoneyRewardQuantity") ?? 0, utcNow);
            player.Diamond += Wire.GetInt(trophy, "DiamondRewardQuantity") ?? 0;
            return new BsonDocument("Result", true);
        }

        /// <summary>{TrophyIndex, TrophyID} → puts a claimed trophy in an existing slot.</summary>
        public BsonDocument EquipTrophy(Player player, BsonDocument request)
        {
            int? index = Wire.GetInt(request, "TrophyIndex");
            string trophyID = Wire.GetString(request, "TrophyID");
            if (!index.HasValue || index.Value < 0 || index.Value >= player.EquippedTrophies.Count)
            {
                return Wire.Failure("Invalid trophy slot");
            }
            if (trophyID == null || !player.Trophies.Contains(trophyID))
            {
                return Wire.Failure("Trophy not claimed yet");
            }
            player.EquippedTrophies[index.Value] = trophyID;
            return new BsonDocument("Result", true);
        }

        /// <summary>GET → {MailData: the player's mail}.</summary>
        public BsonDocument CheckMail(Player player)
        {
            BsonArray mail = new BsonArray();
            foreach (MailRecord letter in player.Mail)
            {
                mail.Add(letter.ToDocument());
            }
            return new BsonDocument { { "Result", true }, { "MailData", mail } };
        }

        /// <summary>
        /// Claims one mail by MailID, or every mail (mailID null): grants the attachments and
        /// removes the mail.
        /// </summary>
        public BsonDocument ClaimMail(Player player, int? mailID, DateTime utcNow)
        {
            List<MailRecord> claimed = player.Mail.FindAll(m => !mailID.HasValue || m.MailID == mailID.Value);
            if (claimed.Count == 0)
            {
                return Wire.Failure(mailID.HasValue ? "Mail not found" : "You have no mail to claim");
            }
            foreach (MailRecord letter in claimed)
            {
                foreach (MailAttachment attachment in letter.Attachments)
                {
                    switch (attachment.AttachmentType)
                    {
                        case "Energy":
                            player.SettleEnergy(utcNow);
                            player.Energy += attachment.AttachmentValue;
                            break;
                        case "Money":
                            ProfileAddMoney(player, attachment.AttachmentValue, utcNow);
                            break;
                        case "Diamond":
                            player.Diamond += attachment.AttachmentValue;
                            break;
                        case "Item":
                            ProfileAddItem(player, attachment.AttachmentID, attachment.AttachmentValue);
                            break;
                        case "Avatar":
                            ProfileAddAvatar(player, attachment.AttachmentID);
                            break;
                    }
                }
                player.Mail.Remove(letter);
            }
            return new BsonDocument("Result", true);
        }

        /// <summary>
        /// {ItemID} → uses one: energy adds ItemEffectValue energy, boost starts a boost of
        /// ItemEffectName, gachaAthlete recruits ItemEffectValue new athletes ({GachaResult}).
        /// </summary>
        public BsonDocument UseItem(Player player, BsonDocument request, DateTime utcNow)
        {
            string itemID = Wire.GetString(request, "ItemID") ?? string.Empty;
            BsonDocument item = Table("ItemData.json", "ItemData").Find(i => Wire.GetString(i, "ItemID") == itemID);
            ItemStack stack = player.Items.Find(i => i.ItemID == itemID);
            if (item == null)
            {
                return Wire.Failure("Unknown item " + itemID);
            }
            if (stack == null || stack.Quantity <= 0)
            {
                return Wire.Failure("You have no " + Wire.GetString(item, "ItemName") + " left");
            }
            string effect = Wire.GetString(item, "ItemEffectType");
            int value = Wire.GetInt(item, "ItemEffectValue") ?? 0;
            BsonDocument reply = new BsonDocument("Result", true);
            if (effect == "energy")
            {
                player.SettleEnergy(utcNow);
                player.Energy += value;
            }
            else if (effect == "boost")
            {
                string name = Wire.GetString(item, "ItemEffectName");
                player.Boosts.RemoveAll(b => string.Equals(b.BoostName, name, StringComparison.OrdinalIgnoreCase));
                player.Boosts.Add(new BoostRecord { BoostName = name, BoostValue = value, EndUtc = utcNow.AddSeconds(Wire.GetInt(item, "ItemEffectDuration") ?? 0) });
            }
            else if (effect == "gachaAthlete")
            {
                BsonArray units = new BsonArray();
                HashSet<string> usedUnitIDs = PlayerFactory.AllUnitIDs(state);
                for (int i = 0; i < value; i++)
                {
                    UnitRecord unit = playerFactory.NewUnit(profileRandom, StaticData.SportIDs[profileRandom.Next(StaticData.SportIDs.Length)], profileRandom.Next(StaticData.CountryCodeCount), usedUnitIDs);
                    player.Units.Add(unit);
                    units.Add(unit.ToDocument());
                }
                reply["GachaResult"] = units;
            }
            else
            {
                return Wire.Failure(Wire.GetString(item, "ItemName") + " cannot be used here");
            }
            stack.Quantity--;
            if (stack.Quantity == 0)
            {
                player.Items.Remove(stack);
            }
            return reply;
        }

        /// <summary>{UnitID, SportID} → the unit becomes its sport's team member in place of the current one.</summary>
        public BsonDocument AssignUnit(Player player, BsonDocument request)
        {
            UnitRecord unit = ProfileFindUnit(player, request);
            if (unit == null || unit.SportID != (Wire.GetInt(request, "SportID") ?? -1))
            {
                return Wire.Failure("Unit not found");
            }
            if (unit.InTeam)
            {
                return Wire.Failure(unit.UnitName + " is already assigned to the team.");
            }
            foreach (UnitRecord other in player.Units)
            {
                if (other.SportID == unit.SportID)
                {
                    other.InTeam = false;
                }
            }
            unit.InTeam = true;
            return new BsonDocument("Result", true);
        }

        /// <summary>{UnitID} → a max-level unit moves up one rank at level 1 for PromoteCostData[rank] money (twice at most).</summary>
        public BsonDocument PromoteUnit(Player player, BsonDocument request)
        {
            UnitRecord unit = ProfileFindUnit(player, request);
            if (unit == null)
            {
                return Wire.Failure("Unit not found");
            }
            int rank = Array.IndexOf(UnitRanks, unit.Rank);
            if (rank >= UnitRanks.Length - 1)
            {
                return Wire.Failure(unit.UnitName + " is already at max rank");
            }
            if (unit.Level != ProfileUnitMaxLevel(rank))
            {
                return Wire.Failure("Unit needs to be at max level to be promoted");
            }
            if (unit.RankUpCount >= 2)
            {
                return Wire.Failure("This unit cannot be promoted any further");
            }
            int cost = ProfileCost("PromoteCostData", rank);
            if (player.Money < cost)
            {
                return Wire.Failure("Not enough money to promote " + unit.UnitName);
            }
            player.Money -= cost;
            unit.Rank = UnitRanks[rank + 1];
            unit.Level = 1;
            unit.RankUpCount++;
            player.Achievements["PromoteAthlete"] = player.Achievement("PromoteAthlete") + 1;
            return new BsonDocument("Result", true);
        }

        /// <summary>
        /// {UnitID} → a unit out of the team and the gym leaves for RetireCostData[rank] money and
        /// gives its sport's experience books by TeamMenuController's bands.
        /// </summary>
        public BsonDocument RetireUnit(Player player, BsonDocument request)
        {
            UnitRecord unit = ProfileFindUnit(player, request);
            if (unit == null)
            {
                return Wire.Failure("Unit not found");
            }
            if (unit.InTeam)
            {
                return Wire.Failure(unit.UnitName + " is currently in team");
            }
            if (player.GymRooms.Exists(r => r.IsActive && r.UnitID == unit.UnitID))
            {
                return Wire.Failure(unit.UnitName + " is currently training in Gym");
            }
            int rank = Array.IndexOf(UnitRanks, unit.Rank);
            int cost = ProfileCost("RetireCostData", rank);
            if (player.Money < cost)
            {
                return Wire.Failure("Not enough money to retire " + unit.UnitName);
            }
            int[] books = ProfileRetireBooks(rank, unit.Level);
            for (int i = 0; i < books.Length; i++)
            {
                if (books[i] > 0)
                {
                    ProfileAddItem(player, ProfileBookID(unit.SportID, i), books[i]);
                }
            }
            player.Money -= cost;
            player.Units.Remove(unit);
            return new BsonDocument("Result", true);
        }

        /// <summary>
        /// {UnitID, SmallBookQuantity, MediumBookQuantity, LargeBookQuantity} → reads that many
        /// of the unit's sport books (ItemEffectValue experience each).
        /// </summary>
        public BsonDocument UseExpBook(Player player, BsonDocument request)
        {
            UnitRecord unit = ProfileFindUnit(player, request);
            if (unit == null)
            {
                return Wire.Failure("Unit not found");
            }
            int[] quantities = { Wire.GetInt(request, "SmallBookQuantity") ?? -1, Wire.GetInt(request, "MediumBookQuantity") ?? -1, Wire.GetInt(request, "LargeBookQuantity") ?? -1 };
            if (Array.Exists(quantities, q => q < 0))
            {
                return Wire.Failure("Invalid book quantity");
            }
            if (quantities[0] + quantities[1] + quantities[2] == 0)
            {
                return Wire.Failure("At least 1 book should be used");
            }
            int rank = Array.IndexOf(UnitRanks, unit.Rank);
            if (unit.Level >= ProfileUnitMaxLevel(rank))
            {
                return Wire.Failure("Unit level maxed");
            }
            int experience = 0;
            for (int i = 0; i < quantities.Length; i++)
            {
                string bookID = ProfileBookID(unit.SportID, i);
                ItemStack stack = player.Items.Find(s => s.ItemID == bookID);
                if (quantities[i] > 0 && (stack == null || stack.Quantity < quantities[i]))
                {
                    return Wire.Failure("Not enough books");
                }
                BsonDocument book = Table("ItemData.json", "ItemData").Find(b => Wire.GetString(b, "ItemID") == bookID);
                experience += quantities[i] * (book == null ? 0 : Wire.GetInt(book, "ItemEffectValue") ?? 0);
            }
            for (int i = 0; i < quantities.Length; i++)
            {
                if (quantities[i] > 0)
                {
                    ItemStack stack = player.Items.Find(s => s.ItemID == ProfileBookID(unit.SportID, i));
                    stack.Quantity -= quantities[i];
                    if (stack.Quantity == 0)
                    {
                        player.Items.Remove(stack);
                    }
                }
            }
            ProfileAddUnitExperience(unit, experience);
            player.Achievements["ConsumeBook"] = player.Achievement("ConsumeBook") + quantities[0] + quantities[1] + quantities[2];
            return new BsonDocument("Result", true);
        }

        /// <summary>{} → the gym goes up a level for the next level's GymData Cost; a Room gain adds a room.</summary>
        public BsonDocument UpgradeGym(Player player)
        {
            List<BsonDocument> levels = Table("GymData.json", "GymData");
            // GymData row i is level i + 2, so the last row is the highest level.
            if (player.GymLevel >= levels.Count + 1)
            {
                return Wire.Failure("Gym already at max level");
            }
            BsonDocument next = levels[player.GymLevel - 1];
            int cost = Wire.GetInt(next, "Cost") ?? 0;
            if (player.Money < cost)
            {
                return Wire.Failure("Not enough money to upgrade the gym");
            }
            player.Money -= cost;
            player.GymLevel++;
            if (Wire.GetString(next, "GainType") == "Room")
            {
                player.GymRooms.Add(new GymRoom { IsActive = false });
            }
            return new BsonDocument("Result", true);
        }

        /// <summary>{TrainingID, UnitID, SportID} → the unit trains on unlocked equipment in the first free room for its TimeCost.</summary>
        public BsonDocument TrainInGym(Player player, BsonDocument request, DateTime utcNow)
        {
            UnitRecord unit = ProfileFindUnit(player, request);
            int equipmentID = Wire.GetInt(request, "TrainingID") ?? -1;
            if (unit == null || unit.SportID != (Wire.GetInt(request, "SportID") ?? -1))
            {
                return Wire.Failure("Unit not found");
            }
            if (player.GymRooms.Exists(r => r.IsActive && r.UnitID == unit.UnitID))
            {
                return Wire.Failure("Unit is currently training");
            }
            BsonDocument equipment = ProfileEquipment(equipmentID);
            BsonDocument status = equipment == null ? null : ProfileEquipmentStatus(equipment, player.GymLevel);
            if (status == null)
            {
                return Wire.Failure("This equipment is locked");
            }
            GymRoom room = player.GymRooms.Find(r => !r.IsActive);
            if (room == null)
            {
                return Wire.Failure("Every room is in use");
            }
            room.IsActive = true;
            room.UnitID = unit.UnitID;
            room.SportID = unit.SportID;
            room.TrainingID = equipmentID;
            room.TrainingLevel = Wire.GetInt(status, "Level") ?? 0;
            room.EndUtc = utcNow.AddSeconds(Wire.GetInt(equipment, "TimeCost") ?? 0);
            return new BsonDocument("Result", true);
        }

        /// <summary>
        /// {UnitID} → ends the unit's training once its time is over (or at once for
        /// ceil(left / 1800) × 10 diamonds when forced), adds experience drawn from the equipment
        /// level's MinExperienceGain..MaxExperienceGain and answers {Exp}.
        /// </summary>
        public BsonDocument CompleteGymTraining(Player player, BsonDocument request, bool force, DateTime utcNow)
        {
            string unitID = Wire.GetString(request, "UnitID");
            int index = player.GymRooms.FindIndex(r => r.IsActive && r.UnitID == unitID);
            if (index < 0)
            {
                return Wire.Failure("Unit is not training");
            }
            GymRoom room = player.GymRooms[index];
            int secondsLeft = Math.Max(0, (int)Math.Ceiling((room.EndUtc - utcNow).TotalSeconds));
            if (!force && secondsLeft > 0)
            {
                return Wire.Failure("Training is not finished yet");
            }
            int price = force ? (secondsLeft + SkipBlockSeconds - 1) / SkipBlockSeconds * SkipDiamondPerBlock : 0;
            if (player.Diamond < price)
            {
                return Wire.Failure("Not enough diamonds to skip the training");
            }
            BsonDocument equipment = ProfileEquipment(room.TrainingID);
            BsonDocument status = null;
            if (equipment != null)
            {
                foreach (BsonValue entry in equipment["EquipmentStatus"].AsBsonArray)
                {
                    if (Wire.GetInt(entry.AsBsonDocument, "Level") == room.TrainingLevel)
                    {
                        status = entry.AsBsonDocument;
                    }
                }
            }
            int min = status == null ? 0 : Wire.GetInt(status, "MinExperienceGain") ?? 0;
            int max = status == null ? 0 : Wire.GetInt(status, "MaxExperienceGain") ?? 0;
            int experience = profileRandom.Next(min, Math.Max(min, max) + 1);

            player.Diamond -= price;
            player.Achievements["SpendDiamond"] = player.Achievement("SpendDiamond") + price;
            // GymData.RemoveUnitFromGym: the rooms after it move up one, the last becomes free.
            player.GymRooms.RemoveAt(index);
            player.GymRooms.Add(new GymRoom { IsActive = false });
            UnitRecord unit = player.Units.Find(u => u.UnitID == unitID);
            if (unit != null)
            {
                ProfileAddUnitExperience(unit, experience);
            }
            player.Achievements["TrainUnit"] = player.Achievement("TrainUnit") + 1;
            return new BsonDocument { { "Result", true }, { "Exp", experience } };
        }

        /// <summary>Achievement.IsTrophyClaimable's condition value for a RequirementType.</summary>
        private static int ProfileTrophyCondition(Player player, string requirement)
        {
            switch (requirement)
            {
                case "PlayerLevel": return player.Level;
                case "ConquestMedal": return player.ConquestMedal;
                case "GymLevel": return player.GymLevel;
                case "OwnAthleteRank":
                    int best = -1;
                    foreach (UnitRecord unit in player.Units)
                    {
                        best = Math.Max(best, Array.IndexOf(UnitRanks, unit.Rank));
                    }
                    return best;
                case "ChallengeFriend": return player.Achievement("Challenge");
                case "SynchronizeSwimmingConquest": return player.Achievement("SyncSwimMission");
            }
            // The other sports' "<Sport>Conquest" are kept as "<Sport>Mission" (Achievement.SetAchievementTracker).
            if (requirement != null && requirement.EndsWith("Conquest", StringComparison.Ordinal))
            {
                return player.Achievement(requirement.Substring(0, requirement.Length - "Conquest".Length) + "Mission");
            }
            return player.Achievement(requirement ?? string.Empty);
        }

        /// <summary>UnitData.MaxLevel: ten per rank step, ten more at SS and twenty more at SSS.</summary>
        private static int ProfileUnitMaxLevel(int rank)
        {
            return (rank + 1) * 10 + (rank == 6 ? 10 : rank == 7 ? 20 : 0);
        }

        /// <summary>UnitData.AddExperienceUnit: fills level by level (ceil(9 + level^1.615 / 2) × 10 each) up to the cap.</summary>
        private static void ProfileAddUnitExperience(UnitRecord unit, int experience)
        {
            int maxLevel = ProfileUnitMaxLevel(Array.IndexOf(UnitRanks, unit.Rank));
            while (unit.Level < maxLevel)
            {
                int needed = (int)Math.Ceiling(9 + Math.Pow(unit.Level, 1.615) / 2) * 10;
                if (unit.Exp + experience < needed)
                {
                    unit.Exp += experience;
                    return;
                }
                experience -= needed - unit.Exp;
                unit.Exp = 0;
                unit.Level++;
            }
        }

        /// <summary>TeamMenuController.CalculateRetireBook: small, medium and large books for a rank and level.</summary>
        private static int[] ProfileRetireBooks(int rank, int level)
        {
            float[] exponents = { 1.2050f, 1.3120f, 1.4550f, 1.5645f, 1.6356f, 1.73188f, 1.77627f, 1.82178f };
            int[] offsets = { 20, 45, 145, 395, 995, 1995, 3995, 9995 };
            double value = 5 * Math.Pow(level, exponents[rank]) + offsets[rank];
            int[] shares = value < 100 ? new[] { 10, 0, 0 } : value < 500 ? new[] { 5, 5, 0 } : value < 1667 ? new[] { 2, 4, 4 } : value < 6250 ? new[] { 1, 3, 6 } : new[] { 0, 2, 8 };
            int[] books = new int[3];
            for (int i = 0; i < 3; i++)
            {
                books[i] = (int)Math.Floor(value * shares[i] / 100);
            }
            return books;
        }

        /// <summary>ItemData.GetExpBookID: ITE1{sport / 10 - 1}{10|20|30} for small, medium, large.</summary>
        private static string ProfileBookID(int sportID, int size)
        {
            return "ITE" + (10 + sportID / 10 - 1) + ((size + 1) * 10);
        }

        private static UnitRecord ProfileFindUnit(Player player, BsonDocument request)
        {
            string unitID = Wire.GetString(request, "UnitID");
            return player.Units.Find(u => u.UnitID == unitID);
        }

        /// <summary>An entry of a TransactionCostData.json cost table by rank.</summary>
        private int ProfileCost(string table, int rank)
        {
            BsonDocument costs = staticData.Load("TransactionCostData.json");
            if (costs == null || !costs.Contains(table) || rank < 0 || rank >= costs[table].AsBsonArray.Count)
            {
                return 0;
            }
            return costs[table][rank].ToInt32();
        }

        private BsonDocument ProfileEquipment(int equipmentID)
        {
            return Table("GymData.json", "EquipmentData").Find(e => Wire.GetInt(e, "ID") == equipmentID);
        }

        /// <summary>GymData.GetAllEquipmentStatus: the highest EquipmentStatus the gym level has reached; null = locked.</summary>
        private static BsonDocument ProfileEquipmentStatus(BsonDocument equipment, int gymLevel)
        {
            BsonDocument reached = null;
            foreach (BsonValue entry in equipment["EquipmentStatus"].AsBsonArray)
            {
                if ((Wire.GetInt(entry.AsBsonDocument, "GymLevelRequirement") ?? int.MaxValue) <= gymLevel)
                {
                    reached = entry.AsBsonDocument;
                }
            }
            return reached;
        }


        /// <summary>PlayerData.AddResources(Money): an active Money boost adds its value times the amount.</summary>
        private static void ProfileAddMoney(Player player, int amount, DateTime utcNow)
        {
            BoostRecord boost = player.Boosts.Find(b => b.BoostName == "Money" && b.RemainingSeconds(utcNow) > 0);
            amount += (boost == null ? 0 : boost.BoostValue) * amount;
            player.Money += amount;
            player.Achievements["CollectMoney"] = player.Achievement("CollectMoney") + amount;
        }

        private static void ProfileAddItem(Player player, string itemID, int quantity)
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

        /// <summary>Adds an avatar part to the owned list of its AvatarType.</summary>
        private void ProfileAddAvatar(Player player, string avatarID)
        {
            List<string>[] owned = { player.OwnedHead, player.OwnedBody, player.OwnedPants, player.OwnedAccessory };
            string[] types = { "Head", "Body", "Pants", "Accessory" };
            for (int i = 0; i < types.Length; i++)
            {
                if (staticData.AvatarIDs(types[i]).Contains(avatarID) && !owned[i].Contains(avatarID))
                {
                    owned[i].Add(avatarID);
                }
            }
        }
    }
}

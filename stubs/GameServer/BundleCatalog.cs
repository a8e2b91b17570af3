// Stand-in for the game's servers (application data server, account service and game API).
// This file lists the asset names the client asks each asset bundle for, and writes the blank
// bundles the application data server ships (GameServer --write-bundles). A blank bundle is UTF-8
// text with one asset name per line; the engine stand-in's AssetBundle hands out a blank asset
// for each listed name. Names come from the client's code (literals and enum names, mirrored
// below with the file that asks for them) and from the static data tables (IDs and names).
// Names that only the scenes or later server answers decide are not listed (see the comments).

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MongoDB.Bson;

namespace GameServer
{
    public class BundleCatalog
    {
        public const string DefaultLanguage = "en-us";

        /// <summary>JalnoVik.CountryCode names, values 0..44 (ui/flag, ui/map, ui/conquestmap).</summary>
        public static readonly string[] CountryCodes =
        {
            "TheMaldives", "TimorLeste", "Bhutan", "Palestine", "Yemen", "Oman", "BruneiDarussalam", "Syria", "Nepal",
            "Lebanon", "Afghanistan", "Laos", "Bangladesh", "Turkmenistan", "Jordan", "Kyrgyzstan", "Macau", "Cambodia",
            "SriLanka", "UnitedArabEmirates", "Iraq", "Tajikistan", "Pakistan", "Philippines", "Vietnam", "Myanmar",
            "SaudiArabia", "Kuwait", "Indonesia", "Mongolia", "Singapore", "Malaysia", "HongKong", "Bahrain", "Uzbekistan",
            "Qatar", "ChineseTaipei", "India", "DPRKorea", "Thailand", "Iran", "Kazakhstan", "Japan", "RepublicOfKorea", "China"
        };

        /// <summary>JalnoVik.Sport names 10..80.</summary>
        public static readonly string[] Sports = { "Archery", "Badminton", "Football", "PencakSilat", "PoleVault", "Rowing", "SynchronizeSwimming", "Trampoline" };

        /// <summary>GameTutorialManager page counts per sport (Training, Competition).</summary>
        private static readonly int[] TrainingTutorialPages = { 1, 2, 1, 2, 1, 2, 1, 2 };
        private static readonly int[] CompetitionTutorialPages = { 2, 3, 3, 3, 2, 2, 2, 2 };

        /// <summary>PlayerRank descriptions 1..22 with the spaces removed (ui/badge).</summary>
        public static readonly string[] PlayerRanks =
        {
            "Beginner1", "Beginner2", "Beginner3", "Rookie1", "Rookie2", "Rookie3",
            "Professional1", "Professional2", "Professional3", "Professional4", "Professional5",
            "Elite1", "Elite2", "Elite3", "Elite4", "Elite5",
            "Master1", "Master2", "Master3", "Master4", "Master5", "Legendary"
        };

        /// <summary>JalnoVik.UnitRank names (ui/rank).</summary>
        public static readonly string[] UnitRanks = { "E", "D", "C", "B", "A", "S", "SS", "SSS" };

        /// <summary>JalnoVik.GymEquipment names 10..70 (ui/gym, others/gym).</summary>
        public static readonly string[] GymEquipment = { "DipStation", "Treadmill", "JumpRope", "PunchingBag", "Dumbell", "MiniTrampoline", "GripStrengthener" };

        /// <summary>AvatarComponent table, its 3D bundle (AvatarController) and its icon prefix in ui/avatar (HeadIcon, UpperBodyIcon, LowerBodyIcon).</summary>
        private static readonly string[,] ComponentTables =
        {
            { "AvatarSkinData", "avatar/skin", "SKI" },
            { "AvatarHairData", "avatar/hair", "HAI" },
            { "AvatarEyesData", "avatar/eyes", "EYE" },
            { "AvatarClothesData", "avatar/clothes", "CLO" },
            { "AvatarPantsData", "avatar/pants", "PAN" },
            { "AvatarShoesData", "avatar/shoes", "SHO" },
            { "AvatarAccessoriesData", "avatar/accessories", null }
        };

        private readonly StaticData staticData;
        private readonly SortedDictionary<string, SortedSet<string>> bundles = new SortedDictionary<string, SortedSet<string>>(StringComparer.Ordinal);

        public BundleCatalog(StaticData staticData)
        {
            this.staticData = staticData;
        }

        private void Add(string bundle, params string[] assets)
        {
            SortedSet<string> names;
            if (!bundles.TryGetValue(bundle, out names))
            {
                names = new SortedSet<string>(StringComparer.Ordinal);
                bundles[bundle] = names;
            }
            foreach (string asset in assets)
            {
                if (!string.IsNullOrEmpty(asset))
                {
                    names.Add(asset);
                }
            }
        }

        /// <summary>Bundle name to the asset names it holds.</summary>
        public SortedDictionary<string, SortedSet<string>> Build()
        {
            bundles.Clear();
            AddCodeNames();
            AddStaticDataNames();
            return bundles;
        }

        private void AddCodeNames()
        {
            foreach (string country in CountryCodes)
            {
                Add("ui/flag", country);            // HeaderUIController, ProfileTabUIController, ConquestMenuUIController, LeaderboardBar, ...
                Add("ui/map", country);             // ConquestMenuUIController
                Add("ui/conquestmap", country);     // ConquestNationPanel
            }
            for (int i = 0; i < Sports.Length; i++)
            {
                string sport = Sports[i];
                Add("ui/sporticon", sport + "Icon");                         // ChallengePopup, MissionPanel, ConquestMenuUIController
                Add("ui/sporticonbox", sport + "Icon");                      // SportBox, SportGroup, GachaRankBox, TournamentResult
                Add("ui/training", sport + "Icon", sport + "Title");         // TrainingSportBox, GymRoomBox
                for (int page = 1; page <= TrainingTutorialPages[i]; page++)
                {
                    Add("ui/tutorial", "Training" + sport + page);           // GameTutorialManager
                }
                for (int page = 1; page <= CompetitionTutorialPages[i]; page++)
                {
                    Add("ui/tutorial", "Competition" + sport + page);
                }
            }
            foreach (string rank in PlayerRanks)
            {
                Add("ui/badge", rank, rank + "Title");                       // HeaderUIController, TournamentResultPopupPanel, ...
            }
            foreach (string rank in UnitRanks)
            {
                Add("ui/rank", rank + "Icon", rank + "Team");                // GachaRankBox, TeamMenuUIController, UnitBox, CommonUnitBox
            }
            for (int upgrade = 1; upgrade < UnitRanks.Length; upgrade++)
            {
                Add("ui/team", "Upgrade" + upgrade + "Active", "Upgrade" + upgrade + "Inactive"); // TeamMenuUIController, GymMenuUIController
            }
            Add("ui/gender", "MaleIcon", "FemaleIcon");                      // TeamMenuUIController, GymMenuUIController
            foreach (string equipment in GymEquipment)
            {
                Add("ui/gym", equipment + "Icon", equipment + "Title");      // GymEquipmentBox, GymUsePopupPanel, GymUpgradePopupPanel
                Add("others/gym", equipment);                                // GymEquipmentController (prefab)
            }
            Add("ui/gym", "PlusIcon");
            Add("ui/conquest", "MedallionIcon", "MedallionIconPassive", "RewardAvailable", "RewardClaimed", "RewardUnavailable");
            Add("ui/challengeresult", "WinnerText", "LoseText", "WinBanner", "LoseBanner");
            Add("ui/header", "HeaderMainSprite", "HeaderSubSprite");
            Add("ui/tournament", "RankUp", "RankDown");                      // + tournament IDs from /api/tournament/data (not listed)
            Add("ui/event/tournament", "TORMENEXBadge");                     // + event tournament IDs (not listed)
            Add("ui/profile", "GiftIcon");
            Add("ui/news", "NWS0001TabBtn", "NWS0001TabBtnActive", "NWS0001Banner"); // NWS0001 = the QR tab (NewsMenuController)
            Add("ui/news", "NWS0002TabBtn", "NWS0002TabBtnActive", "NWS0002Banner"); // the second news tab (/api/news lists the banners)
            Add("ui/resources", "MoneyIcon", "DiamondIcon", "EnergyIcon");   // ItemBox, store popups, mail attachments
            foreach (int sportID in StaticData.SportIDs)
            {
                for (int size = 1; size <= 3; size++)
                {
                    Add("ui/item", "ITE" + (10 + sportID / 10 - 1) + (size * 10)); // ItemData.GetExpBookID
                }
            }
            Add("ui/item", "ITE4001");                                       // TournamentSceneController ticket
            Add("sportaccessories/archery", "Bow", "Arrow");                 // AvatarController.SetSportAccessories
            Add("sportaccessories/badminton", "Racket");
            Add("sportaccessories/rowing", "Kayak", "KayakPaddle");
            Add("sportaccessories/football", "SoccerBall");
        }

        private void AddStaticDataNames()
        {
            // ui/item: every ItemData ID (ItemBox, DailyLoginBox, ResultPanel, TeamBookBox, ...).
            foreach (string itemID in staticData.ItemIDs())
            {
                Add("ui/item", itemID);
            }
            // ui/profile: boost icons "<type>", "<type>Double", "<type>Triple" (BoostBox) for every boost item type.
            foreach (BsonDocument item in staticData.Rows("ItemData.json", "ItemData"))
            {
                if (Wire.GetString(item, "ItemEffectType") == "boost" && Wire.GetString(item, "ItemEffectName") != null)
                {
                    string boost = item["ItemEffectName"].AsString;
                    Add("ui/profile", boost, boost + "Double", boost + "Triple");
                }
            }
            // ui/resources: store goods icons (StoreGoodsBox, BuyResourcePopupPanel).
            foreach (BsonDocument goods in staticData.Rows("ResourceStoreData.json", "ResourceStoreData"))
            {
                Add("ui/resources", Wire.GetString(goods, "GoodsID"));
            }
            // Rewards shown by type: "Resources" → ui/resources <ID>Icon, "Item" → ui/item, "Avatar" → ui/avatar.
            List<BsonDocument> rewards = new List<BsonDocument>(staticData.Rows(Path.Combine("DailyLogin", "Default.json"), "DailyLoginData"));
            rewards.AddRange(staticData.Rows("ConquestRewardData.json", "ConquestRewardData"));
            foreach (BsonDocument reward in rewards)
            {
                string type = Wire.GetString(reward, "RewardType");
                string id = Wire.GetString(reward, "RewardID");
                if (type == "Resources") Add("ui/resources", id + "Icon");
                else if (type == "Item") Add("ui/item", id);
                else if (type == "Avatar") Add("ui/avatar", id);
            }
            // ui/trophy: TrophyIcon asks "<TrophyType>Trophy" and the trophy ID.
            foreach (BsonDocument trophy in staticData.Rows("TrophyData.json", "TrophyData"))
            {
                Add("ui/trophy", Wire.GetString(trophy, "TrophyID"));
                if (Wire.GetString(trophy, "TrophyType") != null)
                {
                    Add("ui/trophy", trophy["TrophyType"].AsString + "Trophy");
                }
            }
            // ui/avatar: avatar IDs (profile, costume store, accessories), avatar set IDs with the
            // female artwork at number + 5000 (AvatarSetGoodsBox).
            foreach (BsonDocument avatar in staticData.Rows("AvatarData.json", "AvatarData"))
            {
                string avatarID = Wire.GetString(avatar, "AvatarID");
                Add("ui/avatar", avatarID);
                // HeadIcon.SetAvatarIcon(avatarID): a head whose number is 4000 or more uses
                // skin "SKI" + (number + start - 1), start 1 (male) or 5001 (female).
                int number;
                if (avatarID != null && Wire.GetString(avatar, "AvatarType") == "Head" && avatarID.Length >= 4
                    && int.TryParse(avatarID.Substring(avatarID.Length - 4), out number) && number >= 4000)
                {
                    Add("ui/avatar", "SKI" + (number).ToString("0000"), "SKI" + (number + 5000).ToString("0000"));
                }
            }
            foreach (BsonDocument set in staticData.Rows("AvatarData.json", "AvatarSetData"))
            {
                string setID = Wire.GetString(set, "AvatarSetID");
                int number;
                Add("ui/avatar", setID);
                if (setID != null && setID.Length > 3 && int.TryParse(setID.Substring(3), out number))
                {
                    Add("ui/avatar", setID.Substring(0, 3) + (number + 5000).ToString("0000"));
                }
            }
            // AvatarComponent tables: the 3D parts (AvatarController asks by AvatarName) and the
            // ui/avatar icons "<prefix>" + (index + 1) for male and (index + 5001) for female.
            for (int t = 0; t < ComponentTables.GetLength(0); t++)
            {
                string table = ComponentTables[t, 0];
                foreach (BsonDocument entry in staticData.Rows(Path.Combine("AvatarComponent", table + ".json"), table))
                {
                    Add(ComponentTables[t, 1], Wire.GetString(entry, "AvatarName"));
                    int? index = Wire.GetInt(entry, "AvatarIndex");
                    string prefix = ComponentTables[t, 2];
                    if (prefix != null && index.HasValue && index.Value >= 0)
                    {
                        int baseIndex = index.Value % StaticData.FemaleComponentOffset;
                        Add("ui/avatar", prefix + (baseIndex + 1).ToString("0000"), prefix + (baseIndex + 5001).ToString("0000"));
                    }
                }
            }
        }


        /// <summary>
        /// Writes every bundle to bundleFolder/&lt;name&gt;.bundle, and the default language's
        /// bundle and phrase info to bundleFolder/Localization/&lt;lang&gt;/. The language bundle
        /// lists no names: the client asks it only through LocalizedSpriteHandler, whose names
        /// the scenes set. Returns the number of bundles written.
        /// </summary>
        public int Write(string bundleFolder)
        {
            int written = 0;
            foreach (KeyValuePair<string, SortedSet<string>> bundle in Build())
            {
                string path = Path.Combine(bundleFolder, bundle.Key.Replace('/', Path.DirectorySeparatorChar) + AssetBundleServer.BundleExtension);
                WriteLines(path, bundle.Value);
                written++;
            }
            string languageFolder = Path.Combine(bundleFolder, AssetBundleServer.LocalizationFolderName, DefaultLanguage);
            WriteLines(Path.Combine(languageFolder, DefaultLanguage + AssetBundleServer.BundleExtension), new string[0]);
            BsonDocument phraseInfo = new BsonDocument { { "Language", DefaultLanguage }, { "Phrases", new BsonDocument() } };
            File.WriteAllBytes(Path.Combine(languageFolder, DefaultLanguage + "PhraseInfo.json"), Wire.ToJsonBytes(phraseInfo));
            return written;
        }

        private static void WriteLines(string path, IEnumerable<string> lines)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            StringBuilder text = new StringBuilder();
            foreach (string line in lines)
            {
                text.Append(line).Append('\n');
            }
            File.WriteAllBytes(path, new UTF8Encoding(false).GetBytes(text.ToString()));
        }
    }
}

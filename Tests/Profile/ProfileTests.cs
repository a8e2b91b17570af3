/*
 * Each test makes a new player, changes that player's server record through SeededPlayer, reopens
 * the app so the client loads it, then drives the profile, gym or team screens with taps. Every
 * test ends by checking the client's PlayerData and the server's Player record, reading the server
 * side under the server's lock. Give, Archer and Quantity build and read the server-side item
 * stacks and units that the seeds and assertions use.
 */
using System;
using System.Linq;
using GameServer;
using JalnoVik.Data;
using JalnoVik.UI.MainMenu.Gym;
using Xunit;
using MailAttachment = GameServer.MailAttachment;

namespace JalnoVik.Tests.Profile
{
    /// <summary>
    /// The profile (outfit, trophies, mail, inventory), the gym and the team.
    /// </summary>
    public class ProfileTests : GameTest
    {
        /// <summary>
        /// A new player whose server record the seed changes; the app is opened again so the
        /// main menu shows the changed record.
        /// </summary>
        private Player SeededPlayer(Action<Player> seed)
        {
            // The fixed name, mail and team mean each test starts from the same kind of fresh
            // account.
            NewPlayerInMainMenu("annie", "ann@mail.io", "Team Ann");
            // The reference is kept after the restart so the test can read the server record again
            // at its end, under the same lock.
            Player player;
            lock (server.State.Sync)
            {
                // Single throws unless exactly one player exists, so this relies on the new player
                // being the only one on the server.
                player = server.State.Players.Values.Single();
                // The seed runs while the lock is held, so server work that takes the same lock
                // cannot see a half-changed record.
                seed(player);
            }
            // Without the restart the client would keep the record it loaded at login, from before
            // the seed.
            Restart(dataPath);
            // The loading screen's instruction box has to be tapped before the main menu opens;
            // the assertion makes a missed step fail here rather than in a later tap.
            Play("tap InstructionBox LoadingButtonEvent");
            Assert.True(IsLoaded("MainMenuScene"));
            return player;
        }

        /// <summary>
        /// Adds to the first stack with that item ID, or makes a new stack when there is none; for
        /// example Give(p, "ITE1010", 6) on a player without the book makes a stack of 6, and a
        /// later Give of 3 makes it 9.
        /// </summary>
        private static void Give(Player player, string itemID, int quantity)
        {
            ItemStack stack = player.Items.FirstOrDefault(i => i.ItemID == itemID);
            if (stack == null)
                player.Items.Add(new ItemStack { ItemID = itemID, Quantity = quantity });
            else
                stack.Quantity += quantity;
        }

        /// <summary>
        /// An archery unit (sport 10) with three stats of value 10 and growth 1.0; the name "Ari "
        /// + ID is what the busy-unit popup is later matched against.
        /// </summary>
        private static UnitRecord Archer(string unitID, int level, bool inTeam)
        {
            UnitRecord unit = new UnitRecord { UnitID = unitID, UnitName = "Ari " + unitID, SportID = 10, Level = level, InTeam = inTeam };
            for (int i = 0; i < 3; i++)
                unit.Status.Add(new UnitStat { Value = 10, Growth = 1.0 });
            return unit;
        }

        /// <summary>
        /// Sums every stack with the ID, so the count holds even if an item is split over several
        /// stacks; an item the player lacks counts as 0.
        /// </summary>
        private static int Quantity(Player player, string itemID)
        {
            return player.Items.Where(i => i.ItemID == itemID).Sum(i => i.Quantity);
        }

        /// <summary>
        /// The three Back-to-menu taps pick items the seed made owned; leaving the profile is what
        /// sends the outfit to the server.
        /// </summary>
        [Fact]
        public void OutfitPicksHeadBodyAndPantsAndSavesOnLeaving()
        {
            Player player = SeededPlayer(p =>
            {
                p.OwnedHead.Add("HEA0002");
                p.OwnedBody.Add("BOD0002");
                p.OwnedPants.Add("PAN0002");
            });

            Play("tap Profile HomeMenuButtonEvent",
                "tap HeadButton ProfileMenuButtonEvent",
                "tap HeadBox@HEA0002 AvatarSelectButtonEvent CommonAvatarBoxButtonHandler",
                "tap BodyButton ProfileMenuButtonEvent",
                "tap BodyBox@BOD0002 AvatarSelectButtonEvent CommonAvatarBoxButtonHandler",
                "tap PantsButton ProfileMenuButtonEvent",
                "tap PantsBox@PAN0002 AvatarSelectButtonEvent CommonAvatarBoxButtonHandler",
                "tap BackButton BackButtonEvent");

            // On the client only the head is checked; the server side checks all three parts.
            Assert.Equal("HEA0002", PlayerData.PlayerAvatar.HeadAvatar);
            lock (server.State.Sync)
            {
                Assert.Equal("HEA0002", player.Avatar.HeadAvatar);
                Assert.Equal("BOD0002", player.Avatar.BodyAvatar);
                Assert.Equal("PAN0002", player.Avatar.PantsAvatar);
            }
        }

        /// <summary>
        /// Three mails with four attachments in all: money on the first, an item and diamonds on
        /// the second, energy on the third.
        /// </summary>
        [Fact]
        public void MailClaimsOneThenAllAndLeavesNone()
        {
            Player player = SeededPlayer(p =>
            {
                MailRecord gift = new MailRecord { MailID = 1, MailMessage = "Gift from the team" };
                gift.Attachments.Add(new MailAttachment { AttachmentType = "Money", AttachmentID = string.Empty, AttachmentValue = 500 });
                MailRecord bonus = new MailRecord { MailID = 2, MailMessage = "Weekly bonus" };
                bonus.Attachments.Add(new MailAttachment { AttachmentType = "Item", AttachmentID = "ITE0001", AttachmentValue = 2 });
                bonus.Attachments.Add(new MailAttachment { AttachmentType = "Diamond", AttachmentID = string.Empty, AttachmentValue = 20 });
                MailRecord energy = new MailRecord { MailID = 3, MailMessage = "Energy refill" };
                energy.Attachments.Add(new MailAttachment { AttachmentType = "Energy", AttachmentID = string.Empty, AttachmentValue = 5 });
                p.Mail.Add(gift);
                p.Mail.Add(bonus);
                p.Mail.Add(energy);
            });
            // The baselines are read after the restart, so they already hold anything the seed or
            // login gave.
            int money = PlayerData.Money;
            int diamond = PlayerData.Diamond;
            int drinks = PlayerData.GetItem("ITE0001").quantity;

            // The gift is claimed on its own first, so the later Claim All has exactly two mails
            // left to take.
            Play("tap Profile HomeMenuButtonEvent",
                "tap MailButton ProfileMenuButtonEvent",
                "tap GiftMail@Giftfromtheteam ClaimMailButtonEvent MailBoxButtonHandler");
            Assert.Contains("Gift from the team", Shown);
            Play("tap cancelButton");

            // Only the gift's 500 money has arrived at this point, and two mails remain.
            Assert.Equal(money + 500, PlayerData.Money);
            Assert.Equal(2, PlayerData.MailList.Count);
            Play("tap ClaimAllButton MailTabButtonEvent");
            Assert.Contains("Claimed all Mail", Shown);
            Play("tap cancelButton");

            // Claim All brings the other three rewards together: 20 diamonds, energy to 25 and two
            // more drinks.
            Assert.Equal(diamond + 20, PlayerData.Diamond);
            Assert.Equal(25, PlayerData.Energy);
            Assert.Equal(drinks + 2, PlayerData.GetItem("ITE0001").quantity);
            Assert.Empty(PlayerData.MailList);
            // The server must agree: no mail left, the gift money kept and the two drinks added to
            // the stacks.
            lock (server.State.Sync)
            {
                Assert.Empty(player.Mail);
                Assert.Equal(money + 500, player.Money);
                Assert.Equal(drinks + 2, Quantity(player, "ITE0001"));
            }
        }

        [Fact]
        public void InventoryUsesEnergyBoostAndRecruitItems()
        {
            // One of each item: a drink, a money boost, a recruit ticket and a book.
            Player player = SeededPlayer(p =>
            {
                Give(p, "ITE0001", 1);
                Give(p, "ITE2002", 1);
                Give(p, "ITE3001", 1);
                Give(p, "ITE1010", 1);
            });
            // These counts include the one given by the seed, so a drink of 2 here is expected to
            // end at 1.
            int drinks = PlayerData.GetItem("ITE0001").quantity;
            int tickets = PlayerData.GetItem("ITE3001").quantity;

            // A book only tells about itself: its popup closes with OK and the menu takes input again.
            string book = "popupTextMessage: <color=green>" + ItemData.GetItemData("ITE1010").itemName + "</color>";
            // The book is tapped first so the test can check that its popup closes and the later
            // taps still reach the inventory.
            Play("tap Profile HomeMenuButtonEvent",
                "tap InventoryButton ProfileMenuButtonEvent",
                "tap Book@ITE1010 InventoryItemButtonEvent InventoryItemButtonHandler");
            Assert.Contains(book, Shown);
            Play("tap OKButton PopupButtonEvent");
            Assert.DoesNotContain(book, Shown);
            // Each use waits for its success button before the next item is tapped.
            Play("tap EnergyDrink@ITE0001 InventoryItemButtonEvent InventoryItemButtonHandler",
                "tap successButton",
                "tap MoneyBoost@ITE2002 InventoryItemButtonEvent InventoryItemButtonHandler",
                "tap successButton",
                "tap RecruitTicket@ITE3001 InventoryItemButtonEvent InventoryItemButtonHandler",
                "tap successButton");

            // The recruit ticket opens the Gacha scene, and the server then holds one unit more
            // (9).
            Assert.Equal(30, PlayerData.Energy);
            Assert.Equal(drinks - 1, PlayerData.GetItem("ITE0001").quantity);
            Assert.Equal(1, PlayerData.GetBoostMultiplier("Money"));
            Assert.True(IsLoaded("Gacha"));
            lock (server.State.Sync)
            {
                Assert.Equal(30, player.Energy);
                Assert.Equal("Money", player.Boosts.Single().BoostName);
                Assert.Equal(9, player.Units.Count);
                // Drinks and tickets each drop by the one used, counted on the server across all
                // stacks.
                Assert.Equal(drinks - 1, Quantity(player, "ITE0001"));
                Assert.Equal(tickets - 1, Quantity(player, "ITE3001"));
            }
        }

        [Fact]
        public void TrophiesClaimTwoAndEquipOne()
        {
            // The achievement counters are raised so two trophies can be claimed: TrainUnit at 5
            // and PromoteAthlete at 1.
            Player player = SeededPlayer(p =>
            {
                p.Achievements["TrainUnit"] = 5;
                p.Achievements["PromoteAthlete"] = 1;
            });
            int money = PlayerData.Money;
            int diamond = PlayerData.Diamond;

            Play("tap Profile HomeMenuButtonEvent",
                "tap TrophyButton ProfileMenuButtonEvent",
                "tap ClaimButton TrophyMenuButtonEvent",
                "tap ClaimButton@CoachI ClaimTrophyButtonEvent TrophyBoxButtonHandler",
                "tap cancelButton",
                "tap ClaimButton@MentorI ClaimTrophyButtonEvent TrophyBoxButtonHandler",
                "tap cancelButton");
            // After the claim the box shows the next tier of the coach trophy.
            Assert.Contains("trophyNameText: Coach II", Shown);
            Play("tap cancelButton",
                "tap Slot@NONE TrophyBoxButtonEvent TrophyBoxButtonHandler trophyBoxType=Common",
                "tap ChangeButton TrophyMenuButtonEvent",
                "tap PickCoach@CoachI ChangeTrophyButtonEvent TrophyBoxButtonHandler trophyBoxType=Change",
                "tap successButton");

            // The two claims together pay 2000 money and 20 diamonds.
            Assert.Equal(money + 2000, PlayerData.Money);
            Assert.Equal(diamond + 20, PlayerData.Diamond);
            Assert.Equal("TRO01601", PlayerData.Achievement.GetEquippedTrophy()[0]);
            lock (server.State.Sync)
            {
                Assert.Equal(new[] { "TRO01601", "TRO00701" }, player.Trophies);
                Assert.Equal("TRO01601", player.EquippedTrophies[0]);
                Assert.Equal(money + 2000, player.Money);
            }
        }

        [Fact]
        public void GymUpgradesTrainsSkipsAndCollects()
        {
            // The extra 1000 money is what the gym upgrade costs: the money ends 1000 below the
            // baseline.
            Player player = SeededPlayer(p => p.Money += 1000);
            int money = PlayerData.Money;
            int diamond = PlayerData.Diamond;
            // The equipped archer and badminton units are the ones the two trainings use.
            string archer = PlayerData.GetEquippedUnit(10);
            string shuttler = PlayerData.GetEquippedUnit(20);

            // Upgrade, then start archery training in room 0 on the dip station.
            Play("tap GymButton HomeMenuButtonEvent",
                "tap UpgradeButton GymButtonEvent",
                "tap successButton",
                "tap cancelButton",
                "tap Room@index=0 GymRoomButtonEvent GymRoomButtonHandler",
                "tap Archery@Archery GymSportButtonEvent SportButtonHandler",
                "tap SelectButton GymUnitSelectButtonEvent",
                "tap DipStation GymEquipmentButtonEvent GymEquipmentButtonHandler gymEquipment=DipStation",
                "tap successButton");
            Assert.Contains("Training Success, come back later.", Shown);
            // Skipping the training costs 10 diamonds and ends it at once, so room 0 is free for
            // the next training.
            Play("tap cancelButton",
                "tap SkipRoom@index=0 GymRoomButtonEvent GymRoomButtonHandler",
                "tap successButton",
                "tap cancelButton");

            Assert.Equal(2, PlayerData.Gym.Level);
            Assert.Equal(money - 1000, PlayerData.Money);
            Assert.Equal(diamond - 10, PlayerData.Diamond);
            // The skipped training gives the archer between 40 and 80 experience.
            Assert.InRange(PlayerData.GetUnit(archer, 10).Experience, 40, 80);

            Play("tap TrainRoom@index=0 GymRoomButtonEvent GymRoomButtonHandler",
                "tap Badminton@Badminton GymSportButtonEvent SportButtonHandler",
                "tap SelectButton GymUnitSelectButtonEvent",
                "tap Treadmill GymEquipmentButtonEvent GymEquipmentButtonHandler gymEquipment=Treadmill",
                "tap successButton",
                "tap cancelButton");
            // The app is reopened and 900 seconds pass so the badminton training can run out
            // before Collect is tapped.
            Restart(dataPath);
            Play("tap InstructionBox LoadingButtonEvent",
                "wait 900",
                "tap GymButton HomeMenuButtonEvent",
                "tap CollectRoom@index=0 GymRoomButtonEvent GymRoomButtonHandler");
            Assert.Contains("Training has been completed!", Shown);

            lock (server.State.Sync)
            {
                // Both trainings count toward TrainUnit (2), and no room is still busy after the
                // collect.
                Assert.Equal(2, player.GymLevel);
                Assert.Equal(money - 1000, player.Money);
                Assert.Equal(diamond - 10, player.Diamond);
                Assert.All(player.GymRooms, room => Assert.False(room.IsActive));
                // Client and server agree on both units' experience after the restart.
                Assert.Equal(PlayerData.GetUnit(archer, 10).Experience, player.Units.Single(u => u.UnitID == archer).Exp);
                Assert.Equal(PlayerData.GetUnit(shuttler, 20).Experience, player.Units.Single(u => u.UnitID == shuttler).Exp);
                Assert.InRange(player.Units.Single(u => u.UnitID == shuttler).Exp, 40, 80);
                Assert.Equal(2, player.Achievement("TrainUnit"));
            }
        }

        [Fact]
        public void BooksTakenBackFromTheLevelCapCanBeAddedAgain()
        {
            // A level-9 archer outside the team and six books, more than the step to the level cap
            // needs.
            SeededPlayer(p =>
            {
                p.Units.Add(Archer("ARCnine001", 9, false));
                Give(p, "ITE1010", 6);
            });
            Play("tap TeamButton HomeMenuButtonEvent",
                "tap Archery@Archery TeamSportButtonEvent SportButtonHandler",
                "tap Nine@ARCnine001 TeamUnitButtonEvent CommonUnitButtonHandler",
                "tap AddExperienceButton TeamUnitDetailButtonEvent");
            // Six taps push the book count past what the cap allows, which brings the maxed
            // message.
            for (int book = 0; book < 6; book++)
                Play("tap PlusButton SmallBookEvent");
            Assert.Contains("Unit level maxed", Shown);

            // One book taken off and put back again must reach 6 / 6 once more.
            Play("tap MinusButton SmallBookEvent", "tap PlusButton SmallBookEvent");
            Assert.Contains("quantityText: 6 / 6", Shown);
        }

        [Fact]
        public void TeamPromotesAssignsReadsBooksAndRetires()
        {
            // A level-10 archer ready to promote, a level-1 archer to read and retire, two kinds
            // of books, and 100 money more.
            Player player = SeededPlayer(p =>
            {
                p.Units.Add(Archer("ARCmaxed01", 10, false));
                p.Units.Add(Archer("ARCrookie1", 1, false));
                Give(p, "ITE1010", 3);
                Give(p, "ITE1020", 2);
                p.Money += 100;
            });
            int money = PlayerData.Money;
            int books = PlayerData.GetItem("ITE1010").quantity;
            string formerArcher = PlayerData.GetEquippedUnit(10);

            // Promoting the maxed unit comes first; it then shows again in the list and is tapped
            // under a new label.
            Play("tap TeamButton HomeMenuButtonEvent",
                "tap Archery@Archery TeamSportButtonEvent SportButtonHandler",
                "tap Maxed@ARCmaxed01 TeamUnitButtonEvent CommonUnitButtonHandler",
                "tap PromoteButton TeamUnitDetailButtonEvent",
                "tap successButton");
            Assert.Contains("Promote unit success", Shown);
            // Assigning makes the promoted unit the team's archer; the rookie then reads two
            // books.
            Play("tap cancelButton",
                "tap MaxedAgain@ARCmaxed01 TeamUnitButtonEvent CommonUnitButtonHandler",
                "tap AssignButton TeamUnitDetailButtonEvent",
                "tap Rookie@ARCrookie1 TeamUnitButtonEvent CommonUnitButtonHandler",
                "tap AddExperienceButton TeamUnitDetailButtonEvent",
                "tap PlusButton SmallBookEvent",
                "tap PlusButton SmallBookEvent",
                "tap successButton");
            Assert.Contains("Reading books success", Shown);
            // Two books take the rookie from level 1 to level 2.
            Assert.Equal(2, PlayerData.GetUnit("ARCrookie1", 10).Level);
            // Two popups are open at once, so each cancel button is named by its panel.
            Play("tap commonPopupPanel/cancelButton",
                "tap useBookPopupPanel/cancelButton",
                "tap RetireButton TeamUnitDetailButtonEvent",
                "tap successButton");
            Assert.Contains("Retire unit success", Shown);

            Assert.Equal("ARCmaxed01", PlayerData.GetEquippedUnit(10));
            Assert.Equal(2, PlayerData.Achievement.GetConditionValue("ConsumeBook"));
            // The money ends 1100 below the baseline, which already holds the seeded 100.
            Assert.Equal(money - 1000 - 100, PlayerData.Money);
            lock (server.State.Sync)
            {
                UnitRecord promoted = player.Units.Single(u => u.UnitID == "ARCmaxed01");
                // Promotion leaves the unit at rank D, level 1, and in the team, checked as one
                // tuple.
                Assert.Equal(("D", 1, true), (promoted.Rank, promoted.Level, promoted.InTeam));
                Assert.False(player.Units.Single(u => u.UnitID == formerArcher).InTeam);
                Assert.DoesNotContain(player.Units, u => u.UnitID == "ARCrookie1");
                // Two books are read and the count then rises by three; with a baseline of 3 the
                // server ends at 4, while ITE1020 stays at 2.
                Assert.Equal(books - 2 + 3, Quantity(player, "ITE1010"));
                Assert.Equal(2, Quantity(player, "ITE1020"));
                Assert.Equal(money - 1000 - 100, player.Money);
            }
        }

        [Fact]
        public void GymEquipmentUnlockedByAnUpgradeCanBeChosen()
        {
            SeededPlayer(p => p.Money += 1000);
            // The same three taps are used before and after the upgrade to reach the equipment
            // list.
            string[] chooseEquipment = { "tap Room@index=0 GymRoomButtonEvent GymRoomButtonHandler",
                "tap Archery@Archery GymSportButtonEvent SportButtonHandler",
                "tap SelectButton GymUnitSelectButtonEvent" };
            Play("tap GymButton HomeMenuButtonEvent");
            Play(chooseEquipment);
            // Three Back taps return to the gym screen where the upgrade button is.
            Play("tap BackButton BackButtonEvent", "tap BackButton BackButtonEvent", "tap BackButton BackButtonEvent",
                "tap UpgradeButton GymButtonEvent",
                "tap successButton",
                "tap cancelButton");
            Play(chooseEquipment);

            // A box without equipment status counts as locked, since the lifted comparison with
            // null is false.
            GymEquipmentBox[] unlocked = UnityEngine.Object.FindObjectsOfType<GymEquipmentBox>().Where(box => box.equipmentStatus?.level > 0).ToArray();
            // After one upgrade exactly four boxes are unlocked, and each one's handler must be
            // active.
            Assert.Equal(4, unlocked.Length);
            Assert.All(unlocked, box => Assert.True(box.transform.Find("buttonHandler").GetComponent<GymEquipmentButtonHandler>().isActive));
        }

        [Fact]
        public void GymRefusesUpgradeWithoutMoneyAndABusyUnit()
        {
            // No money, and room 0 held for ten minutes from the server's clock by the player's
            // first unit.
            Player player = SeededPlayer(p =>
            {
                p.Money = 0;
                p.GymRooms[0] = new GymRoom { IsActive = true, UnitID = p.Units[0].UnitID, SportID = 10, TrainingID = 10, TrainingLevel = 1, EndUtc = server.State.Now.AddMinutes(10) };
            });

            // The upgrade is refused for money before anything else on the gym screen is tried.
            Play("tap GymButton HomeMenuButtonEvent", "tap UpgradeButton GymButtonEvent");
            Assert.Contains("popupTextMessage: Your Money is not enough to Upgrade Gym.", Shown);
            // Picking archery in room 1 must be refused because the chosen unit is training.
            Play("tap cancelButton",
                "tap Room@index=1 GymRoomButtonEvent GymRoomButtonHandler",
                "tap Archery@Archery GymSportButtonEvent SportButtonHandler",
                "tap SelectButton GymUnitSelectButtonEvent");
            Assert.Contains("popupTextMessage: Unit is currently training", Shown);

            // The refusals leave both client and server at level 1, with room 1 not started.
            Assert.Equal(1, PlayerData.Gym.Level);
            lock (server.State.Sync)
            {
                Assert.Equal(1, player.GymLevel);
                Assert.False(player.GymRooms[1].IsActive);
            }
        }

        [Fact]
        public void GymAtMaxLevelOnlyTellsSo()
        {
            // At level 37 the upgrade button only shows the max-level popup.
            Player player = SeededPlayer(p => p.GymLevel = 37);

            Play("tap GymButton HomeMenuButtonEvent", "tap UpgradeButton GymButtonEvent");
            Assert.Contains("popupTextMessage: Gym already at max level", Shown);
            Play("tap cancelButton");

            Assert.DoesNotContain("Upgrading gym", Shown);
            Assert.Equal(37, PlayerData.Gym.Level);
        }

        [Fact]
        public void TeamRefusesPromoteRetireAndReadingItsChecksCatch()
        {
            // No money, a maxed unit that cannot pay to promote, and a rookie held in a gym room.
            Player player = SeededPlayer(p =>
            {
                p.Money = 0;
                p.Units.Add(Archer("ARCmaxed01", 10, false));
                p.Units.Add(Archer("ARCgym0001", 1, false));
                p.GymRooms[0] = new GymRoom { IsActive = true, UnitID = "ARCgym0001", SportID = 10, TrainingID = 10, TrainingLevel = 1, EndUtc = server.State.Now.AddMinutes(10) };
            });
            // The team's archer is named in the in-team popup, so its name is looked up first.
            string archer = PlayerData.GetUnit(PlayerData.GetEquippedUnit(10), 10).UnitName;

            // The equipped archer is shown first: it is not at max level and it is in the team.
            Play("tap TeamButton HomeMenuButtonEvent",
                "tap Archery@Archery TeamSportButtonEvent SportButtonHandler",
                "tap PromoteButton TeamUnitDetailButtonEvent");
            Assert.Contains("popupTextMessage: Unit needs to be at max level to be promoted", Shown);
            Play("tap cancelButton", "tap RetireButton TeamUnitDetailButtonEvent");
            Assert.Contains("popupTextMessage: " + archer + " is currently in team", Shown);
            // Confirming with no book chosen shows an error text, not a popup.
            Play("tap cancelButton", "tap AddExperienceButton TeamUnitDetailButtonEvent", "tap successButton");
            Assert.Contains("errorText: At least 1 book should be used", Shown);
            Play("tap cancelButton",
                "tap Maxed@ARCmaxed01 TeamUnitButtonEvent CommonUnitButtonHandler",
                "tap PromoteButton TeamUnitDetailButtonEvent");
            Assert.Contains("popupTextMessage: Your Money is not enough to Promote Unit.", Shown);
            Play("tap cancelButton",
                "tap Busy@ARCgym0001 TeamUnitButtonEvent CommonUnitButtonHandler",
                "tap RetireButton TeamUnitDetailButtonEvent");
            // The busy unit's popup uses the name Archer gave it; the message is passed so a
            // failure shows the screen.
            Assert.True(Shown.Contains("popupTextMessage: Ari ARCgym0001 is currently training in Gym"), Shown);

            lock (server.State.Sync)
            {
                // Nothing was retired (the new player's units plus the two seeded), and the maxed
                // unit is still rank E.
                Assert.Equal(10, player.Units.Count);
                Assert.Equal("E", player.Units.Single(u => u.UnitID == "ARCmaxed01").Rank);
            }
        }
    }
}

/*
 * End-to-end tests that drive the game client through scripted taps and waits against an
 * in-process server, then compare the client's PlayerData with the server's player record. Each
 * test starts where the constructor leaves it: a newly registered player in the main menu with the
 * daily login panel closed. Tests that need a different starting state edit the server player
 * first and then call Restart, so the client loads the edited values. Every read or write of
 * server state happens inside a lock on server.State.Sync.
 */
using System.Collections.Generic;
using System.Linq;
using GameServer;
using JalnoVik.Data;
using CyroNix.Utility;
using JalnoVik.Game;
using JalnoVik.UI.MainMenu.Store;
using Xunit;

namespace JalnoVik.Tests.Progress
{
    /// <summary>
    /// Conquest, tournament, training menu, and store and gacha, from the main
    /// menu of a new player.
    /// </summary>
    public class ProgressTests : GameTest
    {
        /// <summary>
        /// Registers the one player every test uses, so ServerPlayer can rely on a single server
        /// player.
        /// </summary>
        public ProgressTests()
        {
            NewPlayerInMainMenu("patty", "pat@mail.io", "Pat Team");
            Play("scenes");
            // The failure message joins the client output, the shown text and the engine's
            // exceptions, so a run that never reaches MainMenuScene shows why.
            Assert.True(IsLoaded("MainMenuScene"), output.ToString() + Shown + string.Join("\n", UnityEngine.Engine.Exceptions));
            // Dismisses the daily login panel so the later taps reach the home menu buttons.
            Play("tap CloseButton DailyLoginButtonEvent");
        }

        /// <summary>
        /// Single() throws unless the server holds exactly one player; callers read it inside the
        /// server lock.
        /// </summary>
        private Player ServerPlayer
        {
            get { return server.State.Players.Values.Single(); }
        }

        [Fact]
        public void ManualTrainingSpendsEnergyAndOpensTheTrainingGame()
        {
            Play("tap TrainingButton HomeMenuButtonEvent",
                "tap Rowing@RowingIcon TrainingSportButtonEvent TrainingSportButtonHandler",
                "tap ManualButton TrainingManualButtonEvent");

            Assert.True(IsLoaded("RowingTraining"));
            // Manual training charges its energy before the training scene opens, and the client
            // and server must both show the same remaining 17.
            Assert.Equal(17, PlayerData.Energy);
            lock (server.State.Sync)
            {
                Assert.Equal(17, ServerPlayer.Energy);
            }
        }

        [Fact]
        public void AutoTrainingGivesABookUntilEnergyRunsOut()
        {
            Play("tap TrainingButton HomeMenuButtonEvent");
            // Five auto trainings: the first four each give one ITE1010 and their result is closed
            // with cancel, and the fifth is expected to fail for lack of energy.
            for (int i = 0; i < 5; i++)
            {
                Play("tap Archery@ArcheryIcon TrainingSportButtonEvent TrainingSportButtonHandler",
                    "tap SmallTrainingAuto/AutoButton TrainingAutoButtonEvent");
                // The fifth round leaves its energy popup open so the assertion below can read it.
                if (i < 4)
                    Play("tap cancelButton");
            }

            Assert.Contains("popupTextMessage: Your Energy is not enough to Train.", Shown);
            // Four books, one for each auto training that had energy, on the client and on the
            // server alike.
            Assert.Equal(4, PlayerData.GetItem("ITE1010").quantity);
            lock (server.State.Sync)
            {
                Assert.Equal(4, ServerPlayer.Items.Single(item => item.ItemID == "ITE1010").Quantity);
            }
        }

        [Fact]
        public void ConquestMissionOpensTheGameAndItsResultAddsMedals()
        {
            Play("tap ConquestButton HomeMenuButtonEvent",
                "tap Timor@TimorLeste ConquestNationButtonEvent ConquestNationButtonHandler");
            // The Timor tap must not bring up that nation's text; the test then goes on through
            // the Maldives.
            Assert.DoesNotContain("nationText: Timor Leste", Shown);

            Play("tap Maldives@TheMaldives ConquestNationButtonEvent ConquestNationButtonHandler",
                "tap Mission1@Mission1 ConquestMissionButtonEvent ConquestMissionButtonHandler",
                "tap ChallengeButton ConquestChallengeButtonEvent");
            Assert.True(IsLoaded("ArcheryCompetition"));

            // Sets the mission outcome directly instead of playing the archery game: medals one
            // and three won, two missed, and a score of 120.
            GameManager.MissionResult = new List<bool> { true, false, true };
            GameManager.ShowResult(120);
            // Settle lets the client finish the work started by the result before anything is
            // checked.
            device.Settle();

            // Two completed missions, one for each true entry in the result list.
            Assert.Equal(2, PlayerData.TotalCompletedMission);
            lock (server.State.Sync)
            {
                Assert.Equal(PlayerData.Energy, ServerPlayer.Energy);
                Assert.Equal(PlayerData.Experience, ServerPlayer.Exp);
                // The server keeps the medals and the best score under mission key 1001, in the
                // order they were reported.
                Assert.Equal(new[] { true, false, true }, ServerPlayer.Progress.Medals(1001));
                Assert.Equal(120, ServerPlayer.Progress.BestScores[1001]);
            }
        }

        [Fact]
        public void AutoMissionAndConquestRewardPay()
        {
            int money = PlayerData.Money;
            lock (server.State.Sync)
            {
                // Giving all three medals on the server before the conquest menu opens makes the
                // auto button and the reward claim available.
                ServerPlayer.Progress.ConquestResults[1001] = new[] { true, true, true };
            }
            Play("tap ConquestButton HomeMenuButtonEvent",
                "tap Maldives@TheMaldives ConquestNationButtonEvent ConquestNationButtonHandler",
                "tap Mission1@Mission1 ConquestMissionButtonEvent ConquestMissionButtonHandler",
                "tap AutoButton ConquestChallengeButtonEvent",
                "wait 6",
                "tap cancelButton",
                "tap RewardButton ConquestRewardButtonEvent",
                "tap ClaimButton@3 ConquestRewardClaimButtonEvent ConquestRewardButtonHandler");

            // Money must rise by exactly 500 + 1000 = 1500, and the experience gained must lift
            // the player to level 2.
            Assert.Equal(money + 500 + 1000, PlayerData.Money);
            Assert.Equal(2, PlayerData.Level);
            lock (server.State.Sync)
            {
                Assert.Equal(PlayerData.Money, ServerPlayer.Money);
                Assert.Equal(PlayerData.Energy, ServerPlayer.Energy);
                Assert.Equal(PlayerData.Experience, ServerPlayer.Exp);
                Assert.Contains("CRW001", ServerPlayer.Progress.ClaimedConquestRewards);
            }
        }

        [Fact]
        public void ConquestRefusesWithoutEnergyOrMedalsAndPlaysWhenEnergyIsBack()
        {
            lock (server.State.Sync)
            {
                // Three energy with regeneration starting now means the clock alone decides when
                // energy comes back.
                ServerPlayer.Energy = 3;
                ServerPlayer.EnergyRegenStartUtc = server.State.Now;
            }
            // Restart reloads the client so it picks up the server's edited energy; the
            // InstructionBox tap then gets past the loading screen.
            Restart(dataPath);
            Play("tap InstructionBox LoadingButtonEvent",
                "tap ConquestButton HomeMenuButtonEvent",
                "tap Maldives@TheMaldives ConquestNationButtonEvent ConquestNationButtonHandler",
                "tap Mission1@Mission1 ConquestMissionButtonEvent ConquestMissionButtonHandler",
                "tap ChallengeButton ConquestChallengeButtonEvent");
            Assert.Contains("popupTextMessage: Your Energy is not enough to Play Conquest.", Shown);

            // Without the mission's medals the game turns auto play off and shows no claim button.
            Play("tap cancelButton",
                "tap AutoButton ConquestChallengeButtonEvent",
                "tap RewardButton ConquestRewardButtonEvent",
                "tap ClaimButton@3 ConquestRewardClaimButtonEvent ConquestRewardButtonHandler");
            // The harness writes "<name> is not showing" when a script taps an object that is
            // hidden, which is how the missing auto and claim buttons are detected.
            Assert.Contains("AutoButton is not showing", output.ToString());
            Assert.Contains("ClaimButton is not showing", output.ToString());
            Assert.False(PlayerData.IsConquestRewardClaimed("CRW001"));
            lock (server.State.Sync)
            {
                // The refused attempts cost nothing: energy stays at 3 and no reward is marked
                // claimed.
                Assert.Equal(3, ServerPlayer.Energy);
                Assert.Empty(ServerPlayer.Progress.ClaimedConquestRewards);
            }

            // Two points come back in ten minutes, on the device and on the server alike.
            Play("tap cancelButton", "tap cancelButton", "wait 600", "tap ChallengeButton ConquestChallengeButtonEvent");
            Assert.True(IsLoaded("ArcheryCompetition"), Shown);
            Assert.Equal(0, PlayerData.Energy);
            lock (server.State.Sync)
            {
                Assert.Equal(0, ServerPlayer.Energy);
            }
        }

        [Fact]
        public void StoreSellsAPartAndASetAndRecruitsOneAndElevenUntilDiamondsRunOut()
        {
            int money = PlayerData.Money;
            lock (server.State.Sync)
            {
                // The diamond balance is set on the server and reaches the client through the
                // Restart below.
                ServerPlayer.Diamond = 700;
            }
            Restart(dataPath);
            Play("tap InstructionBox LoadingButtonEvent",
                "tap StoreButton HomeMenuButtonEvent",
                "tap StoreCostumeButton StoreButtonEvent",
                "tap HeadButton CostumeMenuButtonEvent",
                "tap BodyButton CostumeMenuButtonEvent");
            // The shorter list of bodies leaves no head of the longer list showing.
            Assert.All(UnityEngine.Object.FindObjectsOfType<AvatarPartGoodsBox>().Where(box => box.goodsData != null && box.gameObject.activeInHierarchy),
                box => Assert.Equal("Body", box.goodsData.avatarDetail.avatarType));
            Play("tap HeadButton CostumeMenuButtonEvent",
                "tap SpikyLook@HEA0002 AvatarPreviewButtonEvent AvatarPartButtonHandler",
                "tap Spiky@HEA0002 AvatarBuyButtonEvent AvatarPartButtonHandler",
                "tap successButton",
                "tap cancelButton",
                "tap StoreMainButton StoreButtonEvent",
                "tap Shuttler@AVS0001 AvatarSetButtonEvent AvatarSetButtonHandler",
                "tap successButton",
                "tap cancelButton",
                "tap StoreRecruitButton StoreButtonEvent",
                "tap RecruitSingleButton RecruitButtonEvent",
                "tap successButton");
            // The single recruit is paid for and opens the Gacha scene.
            Assert.True(IsLoaded("Gacha"));

            // Finishes the single draw, runs one ten-recruit through the gacha, and then tries a
            // second ten-recruit that must be refused.
            Play("wait 3", "tap BlowWhistleButton GachaButtonEvent", "wait 4", "tap RevealAllButton GachaButtonEvent", "wait 2", "tap ExitButton GachaButtonEvent",
                "tap RecruitTenButton RecruitButtonEvent",
                "tap successButton",
                "wait 3", "tap BlowWhistleButton GachaButtonEvent", "wait 5", "tap RevealAllButton GachaButtonEvent", "wait 3", "tap ExitButton GachaButtonEvent",
                "tap RecruitTenButton RecruitButtonEvent");

            Assert.False(IsLoaded("Gacha"));
            Assert.Contains("popupTextMessage: Your Diamond is not enough to Recruit <color=green>Athlete</color>.", Shown);
            Assert.Equal(money - 500, PlayerData.Money);
            // The three diamond charges leave 700 - 150 - 30 - 270 = 250, which must not be enough
            // for the last recruit; money fell only by the 500 charge.
            Assert.Equal(700 - 150 - 30 - 270, PlayerData.Diamond);
            // The 8 starting athletes plus 1 from the single recruit and 11 from the ten-recruit
            // make 20, the same count the server holds.
            Assert.Equal(8 + 1 + 11, StaticData.SportIDs.Sum(sport => PlayerData.GetAllUnit(sport).Count));
            lock (server.State.Sync)
            {
                Assert.Equal(PlayerData.Diamond, ServerPlayer.Diamond);
                Assert.Equal(PlayerData.Money, ServerPlayer.Money);
                Assert.Equal(20, ServerPlayer.Units.Count);
                // Owned heads are compared in sorted order, so the order in which they were added
                // does not matter.
                Assert.Equal(new[] { "HEA0001", "HEA0002", "HEA0004" }, ServerPlayer.OwnedHead.OrderBy(id => id));
                Assert.Contains("AVS0001", ServerPlayer.AvatarSets);
            }
        }

        [Fact]
        public void FreeDailyRecruitRevealsOneAthleteOnceADay()
        {
            Play("tap StoreButton HomeMenuButtonEvent",
                "tap StoreRecruitButton StoreButtonEvent",
                "tap RecruitDailyButton FreeRecruitButtonEvent",
                "wait 3",
                "tap BlowWhistleButton GachaButtonEvent",
                "wait 4",
                "tap RevealAllButton GachaButtonEvent",
                "wait 2");
            UnitRecord recruit;
            lock (server.State.Sync)
            {
                // The newest server unit is taken as the athlete just recruited; its sport name
                // must have been shown and the client must hold the same unit.
                recruit = ServerPlayer.Units.Last();
            }
            Assert.Contains("sportText: " + ((Sport)recruit.SportID).GetCustomDescription().Value1, Shown);
            Assert.NotNull(PlayerData.GetUnit(recruit.UnitID, recruit.SportID));

            Play("tap ExitButton GachaButtonEvent", "tap RecruitDailyButton FreeRecruitButtonEvent");
            Assert.False(IsLoaded("Gacha"));
            // After one free recruit the daily button is hidden, so the second tap opens no gacha.
            Assert.Contains("RecruitDailyButton is not showing", output.ToString());
            lock (server.State.Sync)
            {
                // Nine units are the 8 starting athletes plus the single free recruit.
                Assert.Equal(9, ServerPlayer.Units.Count);
            }
        }

        [Fact]
        public void TournamentJoinsByItsRulesAndPlaysASport()
        {
            Play("tap TournamentButton HomeMenuButtonEvent",
                "tap Tormenex@tournamentID=TUR401 TournamentPanelButtonEvent TournamentPanelButtonHandler",
                "tap JoinButton TournamentButtonEvent");
            // TUR401 refuses a player without the required avatar equipped, before the test turns
            // to TUR101.
            Assert.Contains("popupTextMessage: Please equip TORMENEX avatar to join this tournament", Shown);

            Play("tap cancelButton",
                "tap BackButton BackButtonEvent",
                "tap Tour101@tournamentID=TUR101 TournamentPanelButtonEvent TournamentPanelButtonHandler",
                "tap JoinButton TournamentButtonEvent",
                "tap cancelButton",
                "tap Football@sportID=30 TournamentSportButtonEvent Challenge.SportButtonHandler",
                "tap PlayButton TournamentButtonEvent");
            // Sport id 30 opens the football competition.
            Assert.True(IsLoaded("FootballCompetition"));

            GameManager.ShowResult(300);
            device.Settle();

            // The score of 300 is stored on the client for sport 30 and in the server's tournament
            // room, keyed by user id and then by sport id.
            Assert.Equal(300, PlayerData.GetCurrentTournamentSportScore(30));
            lock (server.State.Sync)
            {
                Assert.Equal("TUR101", ServerPlayer.CurrentTournament.TournamentID);
                Assert.Equal(300, server.State.Tournaments.FindRoom(ServerPlayer.CurrentTournament.TournamentRoomID).Scores[ServerPlayer.UserID][30]);
            }
        }

        [Fact]
        public void TournamentResultRaisesTheRankAndLeaderboardsList()
        {
            lock (server.State.Sync)
            {
                // A round that ends within 60 seconds refuses new players with the "almost
                // finished" message.
                server.State.Tournaments.Find("TUR101").RoundEndUtc = server.State.Now.AddSeconds(60);
            }
            Play("tap TournamentButton HomeMenuButtonEvent",
                "tap Tour101@tournamentID=TUR101 TournamentPanelButtonEvent TournamentPanelButtonHandler",
                "tap JoinButton TournamentButtonEvent");
            Assert.Contains("popupTextMessage: Current Tournament is almost finished. Please wait for the next Tournament", Shown);

            lock (server.State.Sync)
            {
                // The round end is moved an hour away; the six-second wait comes before the panel
                // is opened again, after which the join succeeds.
                server.State.Tournaments.Find("TUR101").RoundEndUtc = server.State.Now.AddHours(1);
            }
            Play("tap cancelButton", "tap BackButton BackButtonEvent", "wait 6",
                "tap Tour101@tournamentID=TUR101 TournamentPanelButtonEvent TournamentPanelButtonHandler",
                "tap JoinButton TournamentButtonEvent",
                "tap cancelButton");
            lock (server.State.Sync)
            {
                TournamentRoom room = server.State.Tournaments.FindRoom(ServerPlayer.CurrentTournament.TournamentRoomID);
                // Writes a score equal to its own sport id for every sport of the room, straight
                // into the server's score table.
                foreach (int sport in room.Tournament.SportIDs)
                    room.Scores[ServerPlayer.UserID][sport] = sport;
            }
            Play("tap BackButton BackButtonEvent", "tap BackButton BackButtonEvent", "tap TournamentButton HomeMenuButtonEvent",
                "tap ResultButton TournamentButtonEvent", "wait 3");

            // The result screen must show a total of 100, raise the rank to two stars, and list
            // the team on the leaderboard without any engine exceptions.
            Assert.Contains("totalScoreText: 100", Shown);
            Assert.Equal(2, PlayerData.RankStar);
            Play("tap cancelButton", "tap TournamentLeaderboardButton LeaderboardButtonEvent");
            Assert.Contains("nameText: Pat Team", Shown);
            Assert.Empty(UnityEngine.Engine.Exceptions);
            lock (server.State.Sync)
            {
                Assert.Equal(2, ServerPlayer.RankStar);
                // Taking the result empties the current tournament id and sends one mail carrying
                // 800 as its attachment value.
                Assert.Equal(string.Empty, ServerPlayer.CurrentTournament.TournamentID);
                Assert.Equal(800, ServerPlayer.Mail.Single().Attachments[0].AttachmentValue);
            }

            // A second player sees both in their order, then empty rows down to the seventh bar.
            Restart(System.IO.Path.Combine(dataPath, "second"));
            NewPlayerInMainMenu("quinn", "quinn@mail.io", "Quinn Team");
            Play("tap CloseButton DailyLoginButtonEvent", "tap TournamentButton HomeMenuButtonEvent",
                "tap TournamentLeaderboardButton LeaderboardButtonEvent");
            // Names are listed in rank order, and the rank numbers go on to 7 even though only two
            // players exist.
            Assert.Equal(new[] { "nameText: Pat Team", "nameText: Quinn Team" }, device.Screen().Where(l => l.StartsWith("nameText:")));
            Assert.Equal(Enumerable.Range(1, 7).Select(i => "rankText: " + i), device.Screen().Where(l => l.StartsWith("rankText:")));
            Assert.Empty(UnityEngine.Engine.Exceptions);
        }
    }
}

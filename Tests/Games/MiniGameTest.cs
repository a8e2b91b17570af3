using System.Linq;
using GameServer;
using Xunit;

namespace JalnoVik.Tests.Games
{
    /// <summary>
    /// A mini-game's test: a new player in the main menu, who starts a game from the training
    /// menu.
    /// </summary>
    public abstract class MiniGameTest : GameTest
    {
        protected MiniGameTest()
        {
            NewPlayerInMainMenu("annie", "ann@mail.io", "Team Ann");
        }

        protected Player ServerPlayer
        {
            get { return server.State.Players.Values.Single(); }
        }

        protected void StartTraining(string sport)
        {
            Play("tap CloseButton DailyLoginButtonEvent",
                "tap TrainingButton HomeMenuButtonEvent",
                "tap " + sport + "@" + sport + "Icon TrainingSportButtonEvent TrainingSportButtonHandler",
                "tap ManualButton TrainingManualButtonEvent",
                "tap StartButton TutorialButtonEvent");
        }

        /// <summary>
        /// Ends a training game: reads the score its result panel shows, taps OK back to the menu,
        /// and checks that the scene closed and the server ended the training and gave the
        /// experience books that score earns. Returns the score.
        /// </summary>
        protected int EndTraining(string scene, string bookItemID, int maxScore)
        {
            return EndTraining(scene, bookItemID, maxScore, ShownNumber("scoreText"));
        }

        /// <summary>
        /// Ends a training game whose result panel score the test read in its own way: OK shows
        /// once the server has taken the score.
        /// </summary>
        protected int EndTraining(string scene, string bookItemID, int maxScore, int score)
        {
            Play("wait 1", "tap OKButton ResultOKButtonEvent");

            Assert.False(IsLoaded(scene));
            lock (server.State.Sync)
            {
                Assert.Equal(0, ServerPlayer.Progress.TrainingSportInPlay);
                Assert.Contains(ServerPlayer.Items, i => i.ItemID == bookItemID && i.Quantity == TrainingBooks(score, maxScore));
            }
            return score;
        }

        /// <summary>
        /// Starts a sport of a tournament (TUR101, TUR201...) from the main menu. A level above 1
        /// is given on the server and the app restarts to load it (the day's login popup shows
        /// only on the first start).
        /// </summary>
        protected void StartTournamentGame(string tournamentID, int level, string sport, int sportID)
        {
            if (level > 1)
            {
                lock (server.State.Sync)
                {
                    ServerPlayer.Level = level;
                }
                Restart(dataPath);
                Play("tap InstructionBox LoadingButtonEvent");
            }
            else
            {
                Play("tap CloseButton DailyLoginButtonEvent");
            }
            Play("tap TournamentButton HomeMenuButtonEvent",
                "tap Tour" + tournamentID.Substring(3) + "@tournamentID=" + tournamentID + " TournamentPanelButtonEvent TournamentPanelButtonHandler",
                "tap JoinButton TournamentButtonEvent",
                "tap cancelButton",
                "tap " + sport + "@sportID=" + sportID + " TournamentSportButtonEvent Challenge.SportButtonHandler",
                "tap PlayButton TournamentButtonEvent",
                "tap StartButton TutorialButtonEvent");
        }

        /// <summary>How many small experience books a training score of a sport with that top
        /// score earns (below 60% of the top score).</summary>
        protected static int TrainingBooks(int score, int maxScore)
        {
            double share = (double)score / maxScore;
            return share < 0.2 ? 1 : share < 0.4 ? 2 : 3;
        }

        /// <summary>The number a text object shows.</summary>
        protected int ShownNumber(string textObject)
        {
            return int.Parse(Shown.Split('\n').Last(l => l.StartsWith(textObject + ": ")).Substring(textObject.Length + 2));
        }
    }
}

using System.Linq;
using GameServer;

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
            Play("tap TrainingButton HomeMenuButtonEvent",
                "tap " + sport + "@" + sport + "Icon TrainingSportButtonEvent TrainingSportButtonHandler",
                "tap ManualButton TrainingManualButtonEvent",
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

using System.Linq;
using Xunit;

namespace JalnoVik.Tests.Games
{
    /// <summary>
    /// G23-G24 Archery: each game plays to its end, shows its result, sends its score and goes
    /// back to the menu.
    /// </summary>
    public class ArcheryTests : MiniGameTest
    {
        [Fact]
        public void TrainingRunsItsMinuteAndSendsTheScore()
        {
            StartTraining("Archery");
            Play("wait 5", "tap ShootController ShootControllerEvent", "wait 1", "tap ShootController ShootControllerEvent", "wait 60", "until OK 10");

            int score = ShownNumber("scoreText");
            Play("tap OKButton ResultOKButtonEvent");

            Assert.False(IsLoaded("ArcheryTraining"));
            lock (server.State.Sync)
            {
                Assert.Equal(0, ServerPlayer.Progress.TrainingSportInPlay);
                Assert.Contains(ServerPlayer.Items, i => i.ItemID == "ITE1010" && i.Quantity == TrainingBooks(score, 900));
            }
        }
    }
}

using Xunit;

namespace JalnoVik.Tests.Games
{
    /// <summary>
    /// G37-G38 Trampoline: the training game plays to its end, shows its result, sends its
    /// score and goes back to the menu.
    /// </summary>
    public class TrampolineTests : MiniGameTest
    {
        [Fact]
        public void TrainingPlaysToItsEndAndSendsTheScore()
        {
            StartTraining("Trampoline");
            Play("wait 5", "key UpArrow 2", "key UpArrow 3", "key RightArrow 0.3", "key UpArrow 4");
            Play("wait 52", "until OK 10");

            int score = ShownNumber("scoreText");
            Play("tap OKButton ResultOKButtonEvent");

            Assert.False(IsLoaded("TrampolineTraining"));
            lock (server.State.Sync)
            {
                Assert.Equal(0, ServerPlayer.Progress.TrainingSportInPlay);
                Assert.Contains(ServerPlayer.Items, i => i.ItemID == "ITE1710" && i.Quantity == TrainingBooks(score, 5000));
            }
        }
    }
}

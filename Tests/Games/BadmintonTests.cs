using Xunit;

namespace JalnoVik.Tests.Games
{
    /// <summary>
    /// G25-G26 Badminton: the training game plays its patterns to the end, shows its result,
    /// sends its score and goes back to the menu.
    /// </summary>
    public class BadmintonTests : MiniGameTest
    {
        [Fact]
        public void TrainingPlaysItsPatternsAndSendsTheScore()
        {
            StartTraining("Badminton");
            Play("wait 6");
            for (int swing = 0; swing < 12; swing++)
                Play("key Space", "wait 1");
            Play("wait 30", "until OK 10");

            int score = ShownNumber("scoreText");
            Play("tap OKButton ResultOKButtonEvent");

            Assert.False(IsLoaded("BadmintonTraining"));
            lock (server.State.Sync)
            {
                Assert.Equal(0, ServerPlayer.Progress.TrainingSportInPlay);
                Assert.Contains(ServerPlayer.Items, i => i.ItemID == "ITE1110" && i.Quantity == TrainingBooks(score, 825));
            }
        }
    }
}

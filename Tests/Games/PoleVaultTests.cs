using Xunit;

namespace JalnoVik.Tests.Games
{
    /// <summary>
    /// G29-G30 Pole Vault: the training game runs its clock to the end, shows its result, sends
    /// its score and goes back to the menu.
    /// </summary>
    public class PoleVaultTests : MiniGameTest
    {
        [Fact]
        public void TrainingRunsItsClockAndSendsTheScore()
        {
            StartTraining("PoleVault");
            Play("wait 50", "until OK 10");

            int score = ShownNumber("scoreText");
            Play("tap OKButton ResultOKButtonEvent");

            Assert.False(IsLoaded("PoleVaultTraining"));
            lock (server.State.Sync)
            {
                Assert.Equal(0, ServerPlayer.Progress.TrainingSportInPlay);
                Assert.Contains(ServerPlayer.Items, i => i.ItemID == "ITE1410" && i.Quantity == TrainingBooks(score, 180));
            }
        }
    }
}

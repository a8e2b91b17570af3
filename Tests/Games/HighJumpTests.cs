using System.Linq;
using JalnoVik.Competition.HighJump;
using Xunit;

namespace JalnoVik.Tests.Games
{
    /// <summary>
    /// G39 High jump, opened by name: the athlete runs, jumps and scores, and the scene restarts
    /// itself.
    /// </summary>
    public class HighJumpTests : GameTest
    {
        [Fact]
        public void RunUpSpeedAndTakeOffMakeTheScoreAndRestartClearsIt()
        {
            Play("open HighJumpCompetition");
            for (int step = 0; step < 10; step++)
                Play("key A", "key D");
            HighJumpPlayer player = UnityEngine.Object.FindObjectOfType<HighJumpPlayer>();
            Play("key Space");

            float expected = player.runSpeed * 1000 + (player.JumpPrecision < 3 ? (3 - player.JumpPrecision) * 100 : 0);
            Assert.Equal(0.2f, player.runSpeed, 3);
            Assert.Contains("scoreText: " + expected, Shown);

            Play("tap Restart RestartButtonEvent");
            Assert.DoesNotContain("scoreText", Shown);
            Assert.Equal(0f, UnityEngine.Object.FindObjectOfType<HighJumpPlayer>().runSpeed);
        }
    }
}

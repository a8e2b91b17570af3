using System.Linq;
using JalnoVik.Competition.HighJump;
using Xunit;

namespace JalnoVik.Tests.Games
{
    /// <summary>
    /// High jump, opened by name: the athlete runs, jumps and scores, and the scene restarts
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
            // The athlete runs round the curve; the jump is taken as it passes the mark.
            HighJumpPlayer player = UnityEngine.Object.FindObjectOfType<HighJumpPlayer>();
            for (int frame = 0; frame < 300 && UnityEngine.Vector3.Distance(player.transform.position, player.jumpPos) > 0.5f; frame++)
                Play("wait 0.03");
            Play("key Space");

            Assert.Equal(0.2f, player.runSpeed, 3);
            Assert.True(player.JumpPrecision < 1);
            Assert.Contains("scoreText: " + (player.runSpeed * 1000 + (3 - player.JumpPrecision) * 100), Shown);

            Play("tap Restart RestartButtonEvent");
            Assert.DoesNotContain("scoreText", Shown);
            Assert.Equal(0f, UnityEngine.Object.FindObjectOfType<HighJumpPlayer>().runSpeed);
        }
    }
}

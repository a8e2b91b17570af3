using GameServer;
using Xunit;

namespace JalnoVik.Tests.Games
{
    /// <summary>
    /// Badminton: the training game plays its patterns to the end, and a conquest
    /// match is played to its end with swings; each shows its result, sends its score and goes
    /// back to the menu.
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

            EndTraining("BadmintonTraining", "ITE1110", 825);
        }

        [Fact]
        public void CompetitionPlaysAMatchAndSendsTheScore()
        {
            Play("tap CloseButton DailyLoginButtonEvent",
                "tap ConquestButton HomeMenuButtonEvent",
                "tap Maldives@TheMaldives ConquestNationButtonEvent ConquestNationButtonHandler",
                "tap Mission2@Mission2 ConquestMissionButtonEvent ConquestMissionButtonHandler",
                "tap ChallengeButton ConquestChallengeButtonEvent",
                "tap StartButton TutorialButtonEvent",
                "wait 5");
            // A swing a second, aimed at the middle of the rival's half.
            for (int swing = 0; swing < 200 && !Shown.Contains("scoreText: "); swing++)
                Play("touch 540,1450");
            Play("wait 8");

            int score = ShownNumber("scoreText");
            int player = ShownNumber("playerPointText");
            int rival = ShownNumber("enemyPointText");
            bool clockOut = Shown.Contains("gameTimeText: 0:00");
            Play("tap OKButton ResultOKButtonEvent");

            // The match ended at 15 or on the clock; it scores 30 a point and 20 a point of lead
            // (at least 0), and a match won at 15 180 and the seconds left more.
            Assert.True(System.Math.Max(player, rival) >= 15 || clockOut);
            int points = player * 30 + (player - rival) * 20;
            if (player > rival && player >= 15)
                Assert.InRange(score - points, 180, 300);
            else
                Assert.Equal(System.Math.Max(0, points), score);
            Assert.False(IsLoaded("BadmintonCompetition"));
            lock (server.State.Sync)
            {
                Assert.Equal(score, ServerPlayer.Progress.BestScores[1002]);
            }
        }
    }
}

using System.Linq;
using GameServer;
using JalnoVik.Competition.Soccer;
using Xunit;

namespace JalnoVik.Tests.Games
{
    /// <summary>
    /// Football: each game plays to its end, shows its result, sends its score and goes
    /// back to the menu.
    /// </summary>
    public class FootballTests : MiniGameTest
    {
        [Fact]
        public void TrainingRunsItsMinuteAndSendsTheScore()
        {
            StartTraining("Football");
            Play("wait 5",
                "tap SoccerController SoccerControllerEvent ButtonHandler broadcastDownEvent=true broadcastMoveEvent=true broadcastUpEvent=true",
                "drag SoccerController 150 0",
                "wait 55", "until itemCount 10");

            EndTraining("FootballTraining", "ITE1210", 700);
        }

        [Fact]
        public void CompetitionScoresAGoalFromSwipesAndSendsItToTheTournament()
        {
            StartTournamentGame("TUR101", 1, "Football", 30);
            Play("wait 6");
            Assert.True(IsLoaded("FootballCompetition"));

            // Two swipes bending to the side, past the defenders, then straight ones to the goal.
            Play("draw 540,600 490,700 440,800", "draw 540,600 490,700 440,800");
            Play(Enumerable.Repeat("draw 540,600 540,700 540,800", 14).ToArray());
            Play("until scoreText: 70");

            // The goal built the next stage's defenders.
            Assert.Equal(2, UnityEngine.Object.FindObjectOfType<FootballLevelManager>().LevelIndex);
            int score = ShownNumber("scoreText");
            Play("wait 1", "tap OKButton ResultOKButtonEvent");

            Assert.False(IsLoaded("FootballCompetition"));
            Assert.Empty(UnityEngine.Engine.Exceptions);
            // A goal is worth 10 and 35 more.
            Assert.True(score >= 45, "score " + score);
            lock (server.State.Sync)
            {
                Assert.Equal(score, server.State.Tournaments.FindRoom(ServerPlayer.CurrentTournament.TournamentRoomID).Scores[ServerPlayer.UserID][30]);
            }
        }
    }
}

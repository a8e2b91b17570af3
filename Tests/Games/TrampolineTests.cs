using System.Linq;
using GameServer;
using JalnoVik.Data;
using Xunit;

namespace JalnoVik.Tests.Games
{
    /// <summary>
    /// Trampoline: each game plays to its end, shows its result, sends its score and goes
    /// back to the menu; the competition's tricks are strokes drawn with the mouse.
    /// </summary>
    public class TrampolineTests : MiniGameTest
    {
        /// <summary>Strokes on the 1080 x 1920 screen: a level line, an N and a D.</summary>
        private static readonly string[] Tricks =
        {
            "draw 300,900 500,900 700,900",
            "draw 400,700 400,900 400,1100 550,900 700,700 700,900 700,1100",
            "draw 400,700 400,1100 600,1000 700,900 600,800 410,710",
        };

        [Fact]
        public void TrainingPlaysToItsEndAndSendsTheScore()
        {
            StartTraining("Trampoline");
            Play("wait 5", "key UpArrow 2", "key UpArrow 3", "key RightArrow 0.3", "key UpArrow 4");
            Play("wait 52", "until itemCount 10");

            EndTraining("TrampolineTraining", "ITE1710", 5000);
        }

        [Fact]
        public void CompetitionScoresDrawnTricksAndSendsTheScoreToTheTournament()
        {
            StartTournamentGame("TUR301", 10, "Trampoline", 80);
            Play("wait 8");
            for (int jump = 0; jump < 4; jump++)
                Play(Tricks);
            Play("until 00:00 60", "wait 1");

            // The result panel's score (whole points) is listed before the game's own, rounded.
            int score = int.Parse(Shown.Split('\n').First(l => l.StartsWith("scoreText: ")).Substring("scoreText: ".Length));
            Play("tap OKButton ResultOKButtonEvent");

            Assert.False(IsLoaded("TrampolineCompetition"));
            Assert.True(score > 0);
            Assert.Equal(score, PlayerData.GetCurrentTournamentSportScore(80));
            lock (server.State.Sync)
            {
                TournamentRoom room = server.State.Tournaments.FindRoom(ServerPlayer.CurrentTournament.TournamentRoomID);
                Assert.Equal(score, room.Scores[ServerPlayer.UserID][80]);
            }
        }
    }
}

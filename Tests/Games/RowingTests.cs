using GameServer;
using Xunit;

namespace JalnoVik.Tests.Games
{
    /// <summary>
    /// Rowing: each game plays to its end, shows its result, sends its score and goes
    /// back to the menu.
    /// </summary>
    public class RowingTests : MiniGameTest
    {
        [Fact]
        public void TrainingPaddlesOnTheNotesAndSendsTheScore()
        {
            StartTraining("Rowing");
            // The clock shows once the first note is out; it reaches the centre 2.75 s later.
            Play("until timerText 10", "wait 2.7", "key RightArrow", "wait 1.8", "key RightArrow", "wait 1.1", "key RightArrow");
            Play("wait 55", "until itemCount 10");

            int score = EndTraining("RowingTraining", "ITE1510", 2800);

            Assert.True(score > 0, Shown);
        }

        [Fact]
        public void CompetitionInATournamentSendsTheDistanceScore()
        {
            StartTournamentGame("TUR101", 1, "Rowing", 60);
            Play("wait 5", "key Space", "key Z 10", "until scoreText 60");

            int score = ShownNumber("scoreText");
            Play("wait 1", "tap OKButton ResultOKButtonEvent");

            Assert.True(score > 0, Shown);
            Assert.False(IsLoaded("RowingCompetition"));
            lock (server.State.Sync)
            {
                TournamentRoom room = server.State.Tournaments.FindRoom(ServerPlayer.CurrentTournament.TournamentRoomID);
                Assert.Equal(score, room.Scores[ServerPlayer.UserID][60]);
            }
        }
    }
}

using GameServer;
using Xunit;

namespace JalnoVik.Tests.Games
{
    /// <summary>
    /// G31-G32 Rowing: each game plays to its end, shows its result, sends its score and goes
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

            int score = ShownNumber("scoreText");
            Play("tap OKButton ResultOKButtonEvent");

            Assert.True(score > 0, Shown);
            Assert.False(IsLoaded("RowingTraining"));
            lock (server.State.Sync)
            {
                Assert.Equal(0, ServerPlayer.Progress.TrainingSportInPlay);
                Assert.Contains(ServerPlayer.Items, i => i.ItemID == "ITE1510" && i.Quantity == TrainingBooks(score, 2800));
            }
        }

        [Fact]
        public void CompetitionInATournamentSendsTheDistanceScore()
        {
            Play("tap CloseButton DailyLoginButtonEvent",
                "tap TournamentButton HomeMenuButtonEvent",
                "tap Tour101@tournamentID=TUR101 TournamentPanelButtonEvent TournamentPanelButtonHandler",
                "tap JoinButton TournamentButtonEvent",
                "tap cancelButton",
                "tap Rowing@sportID=60 TournamentSportButtonEvent Challenge.SportButtonHandler",
                "tap PlayButton TournamentButtonEvent",
                "tap StartButton TutorialButtonEvent");
            Play("wait 5", "key Space", "key Z 10", "until scoreText 60");

            int score = ShownNumber("scoreText");
            Play("tap OKButton ResultOKButtonEvent");

            Assert.True(score > 0, Shown);
            Assert.False(IsLoaded("RowingCompetition"));
            lock (server.State.Sync)
            {
                TournamentRoom room = server.State.Tournaments().FindRoom(ServerPlayer.CurrentTournament.TournamentRoomID);
                Assert.Equal(score, room.Scores[ServerPlayer.UserID][60]);
            }
        }
    }
}

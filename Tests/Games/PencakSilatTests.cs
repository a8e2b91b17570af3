using System.Linq;
using GameServer;
using JalnoVik.Training.PencakSilat;
using UnityEngine;
using Xunit;

namespace JalnoVik.Tests.Games
{
    /// <summary>
    /// Pencak Silat: the training's fight and a tournament match each play to their end,
    /// show their result, send their score and go back to the menu.
    /// </summary>
    public class PencakSilatTests : MiniGameTest
    {
        [Fact]
        public void TrainingFightsToItsEndAndSendsTheScore()
        {
            StartTraining("PencakSilat");
            Play("wait 4");
            for (int punch = 0; punch < 70 && !Shown.Contains("itemCount"); punch++)
                Play("tap " + (punch % 2 == 0 ? "LeftButton" : "RightButton") + " PencakSilatAttackEvent ButtonHandler broadcastDownEvent=true");
            Play("wait 3");
            EndTraining("PencakSilatTraining", "ITE1310", 1700, ResultScore());
        }

        [Fact]
        public void TrainingFighterWhoLastsMeetsEveryKindOfEnemy()
        {
            StartTraining("PencakSilat");
            Play("wait 4");
            // Punches only at the nearest enemy in reach, so the fight lasts; the enemies grow
            // stronger over the round, up to the last kind.
            Transform player = UnityEngine.Object.FindObjectOfType<PencakSilatTrainingManager>().playerScript.transform;
            bool strongestCame = false;
            while (!Shown.Contains("itemCount"))
            {
                EnemyScript[] enemies = UnityEngine.Object.FindObjectsOfType<EnemyScript>().Where(enemy => enemy.Alive).ToArray();
                strongestCame |= enemies.Any(enemy => enemy.enemyID == 2);
                EnemyScript nearest = enemies.OrderBy(enemy => Mathf.Abs(enemy.transform.position.x - player.position.x)).FirstOrDefault();
                if (nearest != null && Mathf.Abs(nearest.transform.position.x - player.position.x) < 5.9f)
                    Play("tap " + (nearest.transform.position.x < player.position.x ? "LeftButton" : "RightButton") + " PencakSilatAttackEvent ButtonHandler broadcastDownEvent=true");
                else
                    Play("wait 0.1");
            }
            Assert.True(strongestCame);
        }

        /// <summary>A finger on the swipe area wiggling up, right, left and down three times:
        /// every sequence of three arrows is met on the way.</summary>
        private const string Swipes = "drag SwipeArea 0 5 0.07 5 0 0.07 -5 0 0.07 0 -5 0.07 0 5 0.07 5 0 0.07 -5 0 0.07 0 -5 0.07 0 5 0.07 5 0 0.07 -5 0 0.07 0 -5 0.07";

        [Fact]
        public void TournamentMatchAnswersThePatternsAndSendsTheScore()
        {
            StartTournamentGame("TUR201", 5, "PencakSilat", 40);
            Play("wait 5.5");
            // Each pattern answered by its own input; a widget of a pattern not on the screen is not
            // there to touch.
            for (int round = 0; round < 100 && Room() < 0; round++)
            {
                Play("taps 10 LeftButtonCollider,RightButtonCollider", "taps 14 Sphere", "taps 9 Dot", Swipes, "wait 1");
            }
            Play("wait 3");

            int score = ResultScore();
            Play("tap OKButton ResultOKButtonEvent");

            Assert.True(score > 0);
            Assert.False(IsLoaded("PencakSilatCompetition"));
            Assert.Equal(score, Room());
        }

        /// <summary>The score the result panel shows (it comes before the game's own score
        /// text).</summary>
        private int ResultScore()
        {
            return int.Parse(Shown.Split('\n').First(l => l.StartsWith("scoreText: ")).Substring("scoreText: ".Length));
        }

        /// <summary>The server's record of the player's pencak silat score in their tournament
        /// room (-1 until sent).</summary>
        private int Room()
        {
            lock (server.State.Sync)
            {
                return server.State.Tournaments.FindRoom(ServerPlayer.CurrentTournament.TournamentRoomID).Scores[ServerPlayer.UserID][40];
            }
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using GameServer;
using JalnoVik.Data;
using JalnoVik.Training.Archery;
using UnityEngine;
using Xunit;

namespace JalnoVik.Tests.Games
{
    /// <summary>
    /// Archery: each game plays to its end, shows its result, sends its score and goes
    /// back to the menu. The competition is played as a conquest mission, whose medals the
    /// mission tracker awards.
    /// </summary>
    public class ArcheryTests : MiniGameTest
    {
        /// <summary>
        /// The finger aims where it touches the screen: shots far off the targets miss, shots
        /// where a target shows hit it.
        /// </summary>
        [Fact]
        public void TrainingAimsWhereTheFingerTouchesAndSendsTheScore()
        {
            StartTraining("Archery");
            Play("wait 5", "touch 60,1860", "touch 1020,60", "touch 60,60");
            Assert.Contains("scoreText: 0", Shown);
            for (int shot = 0; shot < 8; shot++)
            {
                // At the newest target: an older one has had its two seconds and can no longer be hit.
                Vector3 aim = Camera.main.WorldToScreenPoint(UnityEngine.Object.FindObjectsOfType<ArcheryTarget>().Last().transform.position);
                Play("touch " + (int)aim.x + "," + (int)aim.y);
            }
            Play("until itemCount 70");

            Assert.True(EndTraining("ArcheryTraining", "ITE1010", 900) > 0);
        }

        /// <summary>
        /// Mission 1 of the Maldives: more than 6 on the first arrow, 6 arrows within 60 seconds,
        /// at least 7 on every arrow (decided once three arrows have landed).
        /// </summary>
        [Fact]
        public void CompetitionAsConquestMissionShootsTenArrowsAndEarnsItsMedals()
        {
            int money = PlayerData.Money;
            Play("tap CloseButton DailyLoginButtonEvent",
                "tap ConquestButton HomeMenuButtonEvent",
                "tap Maldives@TheMaldives ConquestNationButtonEvent ConquestNationButtonHandler",
                "tap Mission1@Mission1 ConquestMissionButtonEvent ConquestMissionButtonHandler",
                "tap ChallengeButton ConquestChallengeButtonEvent",
                "tap StartButton TutorialButtonEvent",
                "wait 5");
            List<int> shots = new List<int>();
            int score = 0;
            for (int arrow = 0; arrow < 10; arrow++)
            {
                Play("tap ShootController ShootControllerEvent ButtonHandler broadcastDownEvent=true broadcastUpEvent=true broadcastMoveEvent=true", "wait 1");
                shots.Add(ShownNumber("scoreText") - score);
                score += shots[arrow];
            }
            Play("wait 5");

            Assert.Contains("gainedMoneyText: " + ResourceSourceData.GetConquestMoneyGain(0), Shown);
            Assert.Contains("currentLevel: 2", Shown);
            Play("tap OKButton ResultOKButtonEvent", "tap BackButton BackButtonEvent", "tap BackButton BackButtonEvent");

            bool[] medals = { shots[0] > 6, true, shots.Take(3).All(shot => shot >= 7) };
            Assert.False(IsLoaded("ArcheryCompetition"));
            Assert.DoesNotContain("gainedMoneyText", Shown);
            Assert.Contains("medalText: " + medals.Count(medal => medal) + "/9", Shown);
            Assert.Equal(medals, PlayerData.GetConquestResultData(0, 1001).missionCompleteList);
            lock (server.State.Sync)
            {
                Assert.Equal(medals, ServerPlayer.Progress.Medals(1001));
                Assert.Equal(score, ServerPlayer.Progress.BestScores[1001]);
                Assert.Equal(money + ResourceSourceData.GetConquestMoneyGain(0), ServerPlayer.Money);
                Assert.Equal(PlayerData.Experience, ServerPlayer.Exp);
            }
        }
    }
}

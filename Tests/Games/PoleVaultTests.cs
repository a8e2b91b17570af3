using System;
using GameServer;
using UnityEngine;
using Xunit;

namespace JalnoVik.Tests.Games
{
    /// <summary>
    /// Pole Vault: each game plays to its end, shows its result, sends its score and goes
    /// back to the menu.
    /// </summary>
    public class PoleVaultTests : MiniGameTest
    {
        [Fact]
        public void TrainingJumpsTwoBoxesAndSendsTheScore()
        {
            StartTraining("PoleVault");
            Play("wait 5");
            ClickWhenTheBarIsInTheWindow();
            Play("wait 3");
            ClickWhenTheBarIsInTheWindow();
            Play("wait 45", "until itemCount 10");

            // The second clear in a row is worth 10% more: 11 + 12.
            Assert.Equal(23, EndTraining("PoleVaultTraining", "ITE1410", 180));
        }

        [Fact]
        public void TrainingJumpLandingAfterTheClockEndsTheGameOnce()
        {
            StartTraining("PoleVault");
            int completions = 0;
            Action<string> count = line => completions += line.Contains("CompleteTraining!") ? 1 : 0;
            Debug.LogWritten += count;
            // The last click comes just before 00:00, so the jump is still in the air then.
            Play("until gameTimeText: 00:01 60", "wait 0.8", "click 0,0", "wait 5");
            Debug.LogWritten -= count;

            Assert.Equal(1, completions);
            Assert.DoesNotContain("not being trained", Shown);
            EndTraining("PoleVaultTraining", "ITE1410", 180);
        }

        [Fact]
        public void ConquestMissionVaultsThreeTimesAndRecordsTheMedals()
        {
            lock (server.State.Sync)
            {
                ServerPlayer.Progress.ConquestResults[1001] = new[] { true, true, true };
                ServerPlayer.Progress.ConquestResults[1002] = new[] { true, true, true };
                ServerPlayer.ConquestMedal = 6;
            }
            Restart(dataPath);
            Play("tap InstructionBox LoadingButtonEvent",
                "tap ConquestButton HomeMenuButtonEvent",
                "tap Timor@TimorLeste ConquestNationButtonEvent ConquestNationButtonHandler",
                "tap Mission2@Mission2 ConquestMissionButtonEvent ConquestMissionButtonHandler",
                "tap ChallengeButton ConquestChallengeButtonEvent",
                "tap StartButton TutorialButtonEvent",
                "wait 5");
            Assert.True(IsLoaded("PoleVaultCompetition"));

            for (int round = 0; round < 3; round++)
            {
                // Alternate feet past the speed line (z 18), where the run's score shows.
                for (int step = 0; step < 14; step++)
                    Play(step % 2 == 0 ? "key LeftArrow" : "key RightArrow");
                // The speed gauge goes away where the pole can be planted (z 28.5 to 32); the
                // key held 1.1 s plants it and lets go half a second into the 0.7 s release.
                GameObject speedGauge = GameObject.Find("speedIndicator");
                for (int wait = 0; wait < 60 && speedGauge.activeSelf; wait++)
                    Play("wait 0.1");
                Play("wait 0.3", "key LeftArrow 1.1", "wait 4");
            }

            int score = ShownNumber("scoreText");
            Play("tap OKButton ResultOKButtonEvent");

            Assert.False(IsLoaded("PoleVaultCompetition"));
            lock (server.State.Sync)
            {
                // The first jump scores over 300, no stumble, a run-up faster than 6.
                Assert.Equal(new[] { true, true, true }, ServerPlayer.Progress.Medals(1102));
                Assert.Equal(score, ServerPlayer.Progress.BestScores[1102]);
                Assert.Equal(9, ServerPlayer.ConquestMedal);
            }
        }

        /// <summary>
        /// Watches the power bar a frame at a time (five seconds at most) and clicks once it is
        /// about to be in the middle of the window drawn at the box's height.
        /// </summary>
        private void ClickWhenTheBarIsInTheWindow()
        {
            Transform bar = GameObject.Find("jumpingPowerBar").transform;
            float window = GameObject.Find("hitBox").transform.localPosition.y;
            float last = bar.localPosition.y;
            for (int frame = 0; frame < 150; frame++)
            {
                Play("wait 0.03");
                float now = bar.localPosition.y;
                float next = now + (now - last);
                last = now;
                if (Math.Abs(next - window) < 0.2f && Math.Abs(now - window) < 0.3f)
                    break;
            }
            Play("click 0,0");
        }
    }
}

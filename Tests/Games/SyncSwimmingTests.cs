using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using JalnoVik.Training.SynchronizeSwimming;
using UnityEngine;
using Xunit;

namespace JalnoVik.Tests.Games
{
    /// <summary>
    /// Synchronized Swimming: each game plays to its end, shows its result, sends its
    /// score and goes back to the menu.
    /// </summary>
    public class SyncSwimmingTests : MiniGameTest
    {
        private static readonly string[] Buttons = { "ButtonStyleOne", "ButtonStyleTwo", "ButtonStyleThree", "ButtonStyleFour", "ButtonStyleFive" };

        [Fact]
        public void TrainingMatchesTheFirstLevelsPairsAndSendsTheScore()
        {
            StartTraining("SynchronizeSwimming");
            // The swimmers come in and show their moves before they can be picked.
            Play("wait 15");
            for (int pair = 0; pair < 3; pair++)
            {
                SwimmerScript first = InPlay().First();
                ClickSwimmer(first);
                ClickSwimmer(InPlay().First(s => s != first && s.style == first.style));
            }
            Play("wait 80", "until itemCount 10");

            // Each match in a row is worth 20% more: 120 + 144 + 168.
            Assert.Equal(432, EndTraining("SynchronizeSwimmingTraining", "ITE1610", 2200));
        }

        [Fact]
        public void TournamentRepeatsTheShownMovesAndRecordsTheScore()
        {
            StartTournamentGame("TUR201", 5, "SyncSwimming", 70);
            Assert.True(IsLoaded("SynchronizeSwimmingCompetition"));

            int rounds = RepeatTheMovesUntilTheEnd();

            int score = ShownNumber("scoreText");
            Play("wait 1", "tap OKButton ResultOKButtonEvent");

            // Every move right: 2 points each and 3 more each when a round of 3, 4, 5... is
            // complete; four rounds at least fit in the minute.
            Assert.True(rounds >= 4);
            Assert.True(score >= 15 + 20 + 25 + 30);
            Assert.False(IsLoaded("SynchronizeSwimmingCompetition"));
            lock (server.State.Sync)
            {
                Assert.Equal(score, server.State.Tournaments.FindRoom(ServerPlayer.CurrentTournament.TournamentRoomID).Scores[ServerPlayer.UserID][70]);
            }
        }

        /// <summary>
        /// The swimmers still in play (the ones that can be picked), as the screen shows them.
        /// </summary>
        private static IEnumerable<SwimmerScript> InPlay()
        {
            return UnityEngine.Object.FindObjectsOfType<SwimmerScript>().Where(s => s.GetComponent<Collider>().enabled);
        }

        /// <summary>
        /// Clicks a swimmer by its place among the swimmers on the screen (rows from the top, each
        /// from the left).
        /// </summary>
        private void ClickSwimmer(SwimmerScript swimmer)
        {
            Camera camera = Camera.main;
            List<SwimmerScript> onScreen = UnityEngine.Object.FindObjectsOfType<SwimmerScript>()
                .OrderByDescending(s => Math.Round(camera.WorldToScreenPoint(s.transform.position).y))
                .ThenBy(s => camera.WorldToScreenPoint(s.transform.position).x)
                .ToList();
            Play("click " + swimmer.name + "#" + (onScreen.IndexOf(swimmer) + 1));
        }

        /// <summary>
        /// Watches the symbols a round shows (a frame at a time), and once they are hidden taps
        /// their buttons in the same order, until the result shows (at most 70 seconds). Returns
        /// the number of rounds answered.
        /// </summary>
        private int RepeatTheMovesUntilTheEnd()
        {
            int rounds = 0;
            SortedDictionary<int, int> shown = new SortedDictionary<int, int>();
            bool answered = false;
            for (int frame = 0; frame < 70 * 30 && !Shown.Contains("timerText: 00:00"); frame++)
            {
                Play("wait 0.03");
                Dictionary<int, int> symbols = Symbols();
                if (answered)
                {
                    // The answered round stays on the screen for a second.
                    answered = symbols.Count > 0;
                }
                else if (symbols.Count > 0)
                {
                    foreach (KeyValuePair<int, int> symbol in symbols)
                        shown[symbol.Key] = symbol.Value;
                }
                else if (shown.Count > 0)
                {
                    foreach (int symbol in shown.Values)
                        Play("tap " + Buttons[symbol] + " SyncSwimmingSymbolEvent");
                    shown.Clear();
                    answered = true;
                    rounds++;
                }
            }
            return rounds;
        }

        /// <summary>
        /// The symbols on the screen: slot to symbol (0 to 4, by the symbol's picture).
        /// </summary>
        private static Dictionary<int, int> Symbols()
        {
            const string slot = "swimmingStyleRenderers";
            const string picture = "symbolSprite";
            return UnityEngine.Object.FindObjectsOfType<SpriteRenderer>()
                .Where(r => r.name.StartsWith(slot) && r.sprite != null && r.sprite.name.StartsWith(picture) && char.IsDigit(r.sprite.name[picture.Length]))
                .ToDictionary(r => int.Parse(r.name.Substring(slot.Length)), r => int.Parse(r.sprite.name.Substring(picture.Length)));
        }
    }
}

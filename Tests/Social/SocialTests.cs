/*
 * Drives the game's UI with scripted taps, typing and waits through Play, then checks both the
 * text on screen (Shown) and the server's in-memory state. The helpers TwoPlayers, Friends and
 * TwoFriends set up accounts on separate data folders and, where a test needs existing
 * friendships, make them through Api calls rather than the UI. Api looks up a player's token in
 * server.State.Tokens and sends an HTTP request to the local game API, failing the test unless the
 * reply's Result is true. Record and Id read the server's players; Record expects the caller to
 * hold State.Sync, while Id takes the lock itself.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using CyroNix.Utility;
using GameServer;
using JalnoVik.Data;
using JalnoVik.Game;
using JalnoVik.UI.MainMenu.Challenge;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using UnityEngine;
using Xunit;

namespace JalnoVik.Tests.Social
{
    /// <summary>
    /// Friends and challenges between two players on one server: Bobcats registers first,
    /// then Annies plays on the device. Where both must act at the same time (a challenge), the
    /// other player's moves go to the server over the game API with that player's token.
    /// </summary>
    public class SocialTests : GameTest
    {
        [Fact]
        public void PlayerFoundByNameIsAddedAndAcceptsOnHisDevice()
        {
            // After the setup Annies is on the device, so this request goes from Annies to
            // Bobcats.
            TwoPlayers();
            Play("tap ChallengeButton HomeMenuButtonEvent",
                "tap AddButton FriendButtonEvent",
                "type AddFriendTextField AddFriendTextFieldEvent bob",
                "tap AddFriendSearchButton AddFriendSearchButtonEvent",
                "tap AddFriend@Bobcats AddFriendButtonEvent FriendButtonHandler");
            Assert.Contains("popupTextMessage: Friend request sent", Shown);

            // The device restarts on a fresh data folder, so Bobcats signs in through the login
            // screens instead of reusing Annies's session.
            Restart(Path.Combine(dataPath, "bob-again"));
            LogIn("bob@mail.io");
            Play("tap ChallengeButton HomeMenuButtonEvent",
                "tap RequestButton FriendButtonEvent",
                "tap Accept@Annies AcceptRequestButtonEvent FriendButtonHandler");

            Assert.Contains("popupTextMessage: Friend request accepted", Shown);
            Assert.Equal(new[] { "Annies" }, PlayerData.FriendList.Select(f => f.Username));
            // The server may be serving requests at the same time, so its lists are read under
            // Sync.
            lock (server.State.Sync)
            {
                // The friendship appears on the sender's record, and the accepted request leaves
                // Bobcats' pending list.
                Assert.Equal(Id("Bobcats"), Assert.Single(Record("Annies").Friends).UserID);
                Assert.Empty(Record("Bobcats").FriendRequests);
            }
        }

        [Fact]
        public void UnknownNameIsNotFoundAndARejectedRequestMakesNoFriends()
        {
            TwoPlayers();
            Play("tap ChallengeButton HomeMenuButtonEvent",
                "tap AddButton FriendButtonEvent",
                "type AddFriendTextField AddFriendTextFieldEvent Nobody",
                "tap AddFriendSearchButton AddFriendSearchButtonEvent");
            Assert.Contains("errorMessageText: Name Not Found", Shown);

            // A second search on the same screen, this time for a name that exists.
            Play("type AddFriendTextField AddFriendTextFieldEvent Bobcats",
                "tap AddFriendSearchButton AddFriendSearchButtonEvent",
                "tap AddFriend@Bobcats AddFriendButtonEvent FriendButtonHandler",
                "tap successButton", "tap FriendButton FriendButtonEvent");
            // A request still waiting is no friend: the friends tab lists nobody.
            Assert.DoesNotContain("nameText: Bobcats", Shown);

            Restart(Path.Combine(dataPath, "bob-again"));
            LogIn("bob@mail.io");
            Play("tap ChallengeButton HomeMenuButtonEvent",
                "tap RequestButton FriendButtonEvent",
                "tap Reject@Annies RejectRequestButtonEvent FriendButtonHandler");

            Assert.Contains("popupTextMessage: Friend request rejected", Shown);
            // The client's own list of incoming requests empties as well as the server's.
            Assert.Empty(PlayerData.FriendRequestList);
            lock (server.State.Sync)
            {
                Assert.Empty(Record("Bobcats").FriendRequests);
                Assert.Empty(Record("Annies").Friends);
            }
        }

        [Fact]
        public void FriendShowsHisOwnRankAndIsBlockedUnblockedAndUnfriended()
        {
            Friends();
            lock (server.State.Sync)
            {
                // The rank changes on the server before the friend list loads (wait 6), so the
                // list can only show it if it takes each friend's rank from the server.
                Record("Bobcats").Rank = 8;
            }
            Play("tap ChallengeButton HomeMenuButtonEvent", "wait 6",
                "tap Profile@Bobcats FriendProfileButtonEvent FriendButtonHandler");
            // The expected sprite name is the rank's description with its spaces removed.
            string badge = EnumHelper.GetDescriptionValue((PlayerRank)8).Replace(" ", string.Empty);
            // Both the friend's row and his profile popup must show that badge.
            Assert.Equal(badge, Badge(Object.FindObjectsOfType<FriendGroup>().First(g => g.Username == "Bobcats")));
            Assert.Equal(badge, Badge(Object.FindObjectOfType<FriendProfilePopup>()));

            Play("tap BlockButton FriendProfilePopupButtonEvent", "tap successButton");
            Assert.True(PlayerData.GetFriendData(Id("Bobcats")).IsBlocked);
            lock (server.State.Sync)
            {
                // Blocking is stored on Annies's record, the side that blocked.
                Assert.True(Record("Annies").Friends.Single().IsBlocked);
            }

            Play("tap UnblockButton FriendProfilePopupButtonEvent", "tap successButton",
                "tap UnfriendButton FriendProfilePopupButtonEvent", "tap successButton", "wait 6");
            Assert.Empty(PlayerData.FriendList);
            lock (server.State.Sync)
            {
                Assert.Empty(Record("Annies").Friends);
                Assert.Empty(Record("Bobcats").Friends);
            }
        }

        [Fact]
        public void UnfriendRemovesTheFriendWhoseProfileIsOpenThoughTheListReorders()
        {
            TwoFriends();
            Play("tap ChallengeButton HomeMenuButtonEvent", "wait 6",
                "tap Profile@Bobcats FriendProfileButtonEvent FriendButtonHandler");
            // Bobcats goes offline while his profile is open: the list now puts Carla first.
            lock (server.State.Sync)
            {
                Record("Bobcats").UserStatus = 2;
            }
            // The wait lets the list refresh and reorder before unfriending. Carla must remain
            // afterwards, which shows the unfriend acted on the open profile and not on whichever
            // row now sits in its place.
            Play("wait 6", "tap UnfriendButton FriendProfilePopupButtonEvent", "tap successButton");

            lock (server.State.Sync)
            {
                Assert.Equal(Record("Carla").UserID, Record("Annies").Friends.Single().UserID);
            }
        }

        [Fact]
        public void FriendTabShowsEveryFriendAgainAfterASearch()
        {
            TwoFriends();
            Play("tap ChallengeButton HomeMenuButtonEvent", "wait 6",
                "type FriendSearchTextField FriendTextField Bob",
                "tap FriendSearchButton FriendSearchButtonEvent");
            Assert.DoesNotContain("nameText: Carla", Shown);

            // Switching to the requests tab and back must clear the search filter.
            Play("tap RequestButton FriendButtonEvent", "tap FriendButton FriendButtonEvent", "wait 6");
            Assert.Contains("nameText: Carla", Shown);
        }

        [Fact]
        public void AcceptedChallengeIsPlayedAndBothScoresAreShown()
        {
            Friends();
            Play("tap ChallengeButton HomeMenuButtonEvent", "wait 6",
                "tap Select@Bobcats FriendSelectEvent FriendButtonHandler",
                "tap Sport@Trampoline ChallengeSportButtonEvent Challenge.SportButtonHandler",
                "tap Sport@Archery ChallengeSportButtonEvent Challenge.SportButtonHandler",
                "tap SendChallenge ChallengeButtonEvent");
            Assert.Contains("popupTextMessage: Wait for Bobcats to accept", Shown);

            // ChallengeID 1 is the challenge just sent, the first one on the server in this test.
            Api("Bobcats", "/api/challenge/accept", new BsonDocument("ChallengeID", 1));
            Play("wait 3");
            // The wait lets the client see the acceptance and load the scene of the sport tapped
            // last, which is Archery.
            Assert.True(IsLoaded("ArcheryCompetition"));

            // The game ends through its own end path with the score it reached.
            Play("tap StartButton TutorialButtonEvent");
            // Annies scores 40 on the device; Bobcats' 55 goes in through the API.
            GameManager.ShowResult(40);
            Play("wait 1");
            Api("Bobcats", "/api/challenge/submit-score", new BsonDocument { { "ChallengeID", 1 }, { "Score", 55 } });
            Play("tap ResultOK ResultOKButtonEvent", "wait 4");

            Assert.False(IsLoaded("ArcheryCompetition"));
            Assert.Contains("challengerPlayerScore: 40", Shown);
            Assert.Contains("challengedPlayerName: Bobcats", Shown);
            Assert.Contains("challengedPlayerScore: 55", Shown);
            lock (server.State.Sync)
            {
                // The server keeps the challenger's score the client submitted.
                Assert.Equal(40, server.State.Challenges.Single().ChallengerScore);
            }
        }

        [Fact]
        public void IncomingChallengeTurnsRedFromThreeIsRejectedThenTheNextAccepted()
        {
            Friends();
            // The SportID sent here leads to the ArcheryCompetition scene, as checked at the end
            // of the test.
            Api("Bobcats", "/api/challenge/send", new BsonDocument { { "TargetID", Id("Annies") }, { "SportID", 10 } });
            // Runs frames until the incoming challenge popup appears.
            Play("until challenge");
            Assert.Contains("popupTextMessage: <color=#50EE60>Bobcats</color> challenge you to play", Shown);

            // The countdown turns red on the first frame it shows 3.
            Engine.RunUntil(() => Shown.Contains("timerText: <color=red>"), 20f);
            // The first red text must read 3 and not a lower number.
            Assert.Contains("timerText: <color=red>3</color>", Shown);

            // Once rejected, the challenge is no longer polled for an answer.
            int answersPolled = 0;
            // Counts logged replies that still show the challenge as not accepted; once it is
            // rejected, no such reply should appear.
            System.Action<string> count = line => answersPolled += line.Contains("\"Accepted\" : false") ? 1 : 0;
            // Hooked before the reject tap so that any poll after the rejection is counted.
            Debug.LogWritten += count;
            Play("tap cancelButton");
            Assert.Contains("popupTextMessage: Challenge Rejected", Shown);
            Play("wait 3", "tap cancelButton");
            // Unhooked so that later log lines do not change the count.
            Debug.LogWritten -= count;
            Assert.Equal(0, answersPolled);

            Api("Bobcats", "/api/challenge/send", new BsonDocument { { "TargetID", Id("Annies") }, { "SportID", 10 } });
            // This time the challenge is accepted through the popup's success button.
            Play("until challenge", "wait 1", "tap successButton");

            Assert.True(IsLoaded("ArcheryCompetition"));
            lock (server.State.Sync)
            {
                // The first challenge stays rejected and the second is accepted.
                Assert.Equal(new[] { ChallengeStatus.Rejected, ChallengeStatus.Accepted }, server.State.Challenges.Select(c => c.Status));
            }
        }

        [Fact]
        public void SentChallengeIsCanceled()
        {
            Friends();
            // Once canceled, the challenge is no longer polled for an answer.
            int answersPolled = 0;
            // Counts logged replies showing the challenge as canceled, which the client should no
            // longer poll for.
            System.Action<string> count = line => answersPolled += line.Contains("\"Canceled\" : true") ? 1 : 0;
            Debug.LogWritten += count;
            Play("tap ChallengeButton HomeMenuButtonEvent", "wait 6",
                "tap Select@Bobcats FriendSelectEvent FriendButtonHandler",
                "tap SendChallenge ChallengeButtonEvent",
                "tap cancelButton", "wait 3");
            Debug.LogWritten -= count;

            Assert.Equal(0, answersPolled);
            Assert.Contains("popupTextMessage: Challenge Canceled", Shown);
            // A GET check made as Bobcats no longer offers the canceled challenge.
            Assert.False(Api("Bobcats", "/api/challenge/check", null).Contains("ChallengeID"));
            lock (server.State.Sync)
            {
                Assert.Equal(ChallengeStatus.Canceled, server.State.Challenges.Single().Status);
            }
        }

        /// <summary>
        /// Bobcats registers on this device, then Annies on another one and stays in the main menu.
        /// </summary>
        private void TwoPlayers()
        {
            NewPlayerInMainMenu("bobby", "bob@mail.io", "Bobcats");
            // A new data folder makes the device a second, fresh install for the second player.
            Restart(Path.Combine(dataPath, "ann"));
            NewPlayerInMainMenu("annie", "ann@mail.io", "Annies");
            // Closes the daily login popup that appears on reaching the main menu.
            Play("tap CloseButton DailyLoginButtonEvent");
        }

        /// <summary>
        /// Two players who are friends already (Annies asked, Bobcats confirmed).
        /// </summary>
        private void Friends()
        {
            TwoPlayers();
            // The friendship is made over the API, so tests that only need friends skip the
            // request screens.
            Api("Annies", "/api/friend/add", new BsonDocument("UserID", Id("Bobcats")));
            Api("Bobcats", "/api/friend/confirm", new BsonDocument("UserID", Id("Annies")));
        }

        /// <summary>
        /// Annies on the device with two friends, Bobcats and Carla, both online.
        /// </summary>
        private void TwoFriends()
        {
            NewPlayerInMainMenu("bobby", "bob@mail.io", "Bobcats");
            Restart(Path.Combine(dataPath, "carla"));
            NewPlayerInMainMenu("carla", "carla@mail.io", "Carla");
            Restart(Path.Combine(dataPath, "ann"));
            NewPlayerInMainMenu("annie", "ann@mail.io", "Annies");
            Play("tap CloseButton DailyLoginButtonEvent");
            // Each friend confirms Annies's request in turn, so both friendships exist before any
            // test step.
            foreach (string friend in new[] { "Bobcats", "Carla" })
            {
                Api("Annies", "/api/friend/add", new BsonDocument("UserID", Id(friend)));
                Api(friend, "/api/friend/confirm", new BsonDocument("UserID", Id("Annies")));
            }
        }

        /// <summary>
        /// Signs in from the loading screen with the given email and closes the daily login popup.
        /// </summary>
        private void LogIn(string email)
        {
            Play("tap InstructionBox LoadingButtonEvent",
                "type EmailTextField LoginTextEvent " + email,
                "type PasswordTextField LoginTextEvent secret12",
                "tap SignInButton LoginButtonEvent",
                "tap CloseButton DailyLoginButtonEvent");
        }

        /// <summary>
        /// Returns the server's live player object, so changes made to it, like Rank, take effect
        /// on the server; callers must hold State.Sync.
        /// </summary>
        private Player Record(string username)
        {
            return server.State.FindPlayerByUsername(username);
        }

        /// <summary>
        /// Takes the lock itself, so it can be called outside a locked block.
        /// </summary>
        private string Id(string username)
        {
            lock (server.State.Sync)
            {
                return Record(username).UserID;
            }
        }

        /// <summary>
        /// What the other player's app sends: a game API call with that player's token.
        /// </summary>
        private BsonDocument Api(string username, string path, BsonDocument body)
        {
            // The token is found under the lock, but the HTTP call is made after releasing it,
            // since the server needs the lock to answer.
            string token;
            lock (server.State.Sync)
            {
                string userID = Record(username).UserID;
                // Tokens maps each token to a user ID; First throws if the player holds no token.
                token = server.State.Tokens.First(t => t.Value == userID).Key;
            }
            using (HttpClient http = new HttpClient())
            {
                // A null body sends a GET, and any other body a POST.
                HttpRequestMessage request = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, "http://127.0.0.1:" + server.Port + path);
                request.Headers.TryAddWithoutValidation("Authorization", token);
                if (body != null)
                    request.Content = new StringContent(body.ToJson(), Encoding.UTF8, "application/json");
                // Send and .Result block until the server replies, which keeps each API step in
                // order with the frames the test runs.
                BsonDocument reply = BsonSerializer.Deserialize<BsonDocument>(http.Send(request).Content.ReadAsStringAsync().Result);
                // On failure the assert message shows the whole reply.
                Assert.True(reply["Result"].AsBoolean, reply.ToString());
                return reply;
            }
        }

        /// <summary>
        /// Reads the private badgeSprite field by reflection; both FriendGroup and
        /// FriendProfilePopup are passed here, and each holds a SpriteRenderer in that field.
        /// </summary>
        private static string Badge(object owner)
        {
            FieldInfo field = owner.GetType().GetField("badgeSprite", BindingFlags.Instance | BindingFlags.NonPublic);
            return ((SpriteRenderer)field.GetValue(owner)).sprite.name;
        }
    }
}

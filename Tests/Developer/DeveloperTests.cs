using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CyroNix.Networking;
using JalnoVik.Data;
using MongoDB.Bson;
using UnityEngine;
using Xunit;

namespace JalnoVik.Tests.Developer
{
    /// <summary>
    /// The TCP network manager and developer scenes opened by name.
    /// </summary>
    public class DeveloperTests : GameTest
    {
        /// <summary>
        /// Finds the player by the name the tests pass (the team name), then the token mapped to
        /// that user ID. Single throws unless exactly one token maps to it, so an old token left
        /// beside a new one fails the lookup.
        /// </summary>
        private string PlayerToken(string username)
        {
            lock (server.State.Sync)
            {
                string userID = server.State.FindPlayerByUsername(username).UserID;
                return server.State.Tokens.Single(t => t.Value == userID).Key;
            }
        }

        /// <summary>The server pushes a message; the game runs on once it has arrived.</summary>
        private void Push(BsonDocument data)
        {
            Assert.True(server.Tcp.Push(PlayerData.UserID, data));
            // Waits up to 2000 ms for NetworkLink.Awaiting to report true. A timeout is not
            // checked, and the one-second wait after it gives the game frames to handle the
            // message.
            System.Threading.SpinWait.SpinUntil(JalnoVik.Host.NetworkLink.Awaiting, 2000);
            Play("wait 1");
        }

        [Fact]
        public void TcpLinkAnswersRequestsAndDeliversPushedMessages()
        {
            NewPlayerInMainMenu("tina", "tina@mail.io", "Tcp Team");
            BsonDocument reply = null;
            // The reply arrives through the callback, and RunUntil steps the engine for up to 10
            // seconds until it is set.
            QualetraNetworkManager.SendData(new BsonDocument { { "Action", "Login" }, { "Token", PlayerToken("Tcp Team") } }, data => reply = data);
            Engine.RunUntil(() => reply != null, 10f);

            Assert.True(reply["Result"].AsBoolean);
            Assert.Equal(PlayerData.UserID, reply["UserID"].AsString);
            // The server now lists this user among its TCP connections, so later pushes addressed
            // by user ID can reach it.
            Assert.Contains(PlayerData.UserID, server.Tcp.ConnectedPlayers);

            // A pushed challenge reaches the main menu's two-argument listener.
            Push(new BsonDocument { { "Action", "Challenge" }, { "ChallengeID", 7 }, { "SportID", 1 }, { "ChallengerName", "Rival" } });
            // Handling the challenge must not raise any exception inside the engine.
            Assert.Empty(Engine.Exceptions);

            Push(new BsonDocument { { "Action", "ForceDisconnect" } });
            Assert.Contains("popupTextMessage: Network Disconnected. Returning to Login Page", Shown);
        }

        [Fact]
        public void TcpLinkClosedByTheServerDisconnects()
        {
            NewPlayerInMainMenu("tina", "tina@mail.io", "Tcp Team");
            // Closes the link from the server's side, with no message sent first.
            server.Tcp.Dispose();
            Play("wait 1");
            Assert.Contains("popupTextMessage: Network Disconnected", Shown);
        }

        [Fact]
        public void ApplicationControllerLogsInWithTheTokenAndStartsItsGame()
        {
            NewPlayerInMainMenu("harn", "harn@mail.io", "Harness");

            Play("open ApplicationController");

            // HttpNetwork keeps the session token in a non-public static field named "token".
            string token = (string)typeof(HttpNetwork).GetField("token", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.Equal(PlayerToken("Harness"), token);
            Assert.Equal("Harness", PlayerData.Username);
            Assert.Equal(Sport.Archery, JalnoVik.Game.GameManager.SportType);
            Assert.Equal(JalnoVik.Game.GameType.Training, JalnoVik.Game.GameManager.GameType);
        }

        [Fact]
        public void OfflineApplicationControllerLogsInAsTheTestPlayerWithoutASession()
        {
            NewPlayerInMainMenu("testplayer", "test@mail.io", "Test Team");
            // The menu's token and the session count are taken before the offline controller runs,
            // to compare with afterwards.
            string menuToken = PlayerToken("Test Team");
            int sessions;
            lock (server.State.Sync)
                sessions = server.State.Sessions.Count;

            Play("open ApplicationControllerOffline");

            // A new token from the login, and no account-service session behind it.
            string token = (string)typeof(HttpNetwork).GetField("token", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.NotEqual(menuToken, token);
            // PlayerToken uses Single, so this also shows the menu token no longer maps to the
            // player.
            Assert.Equal(PlayerToken("Test Team"), token);
            Assert.Equal("testplayer#0001", PlayerData.DalvevanID);
            lock (server.State.Sync)
                Assert.Equal(sessions, server.State.Sessions.Count);
            Assert.Equal(Sport.Archery, JalnoVik.Game.GameManager.SportType);
        }

        [Fact]
        public void ReporterShowsTheLogOfItsScene()
        {
            // Printed captures console output only while these commands run.
            Assert.Contains("[Reporter] Connected True", Printed("open ReporterGUI", "key Space"));
        }

        [Fact]
        public void BoatPrototypeSpeedsUpOnWAndTheCameraFollows()
        {
            Play("open BoatPrototype", "key W", "wait 1");

            BoatController boat = UnityEngine.Object.FindObjectOfType<BoatController>();
            CameraFollow camera = UnityEngine.Object.FindObjectOfType<CameraFollow>();
            Assert.True(boat.BoatSpeed > 0f);
            // Pressing W moved the boat towards negative z.
            Assert.True(boat.transform.position.z < 0f);
            // The camera follows, a little behind the boat.
            Assert.True(camera.transform.position.z < 0f && camera.transform.position.z > boat.transform.position.z);
        }

        [Fact]
        public void HelpersSpinShowFramesAndDestroyThemselves()
        {
            Play("open Rotate");
            Transform spinning = UnityEngine.Object.FindObjectOfType<Rotate>().transform;
            float before = spinning.eulerAngles.y;
            Play("wait 1");
            // Adding 360 before the modulo handles wrap-around. For example, from 300 to 40
            // degrees gives (40 - 300 + 360) % 360 = 100, about 100 degrees in one second.
            Assert.InRange((spinning.eulerAngles.y - before + 360f) % 360f, 99f, 101f);

            Play("open FPSController", "wait 1");
            Assert.Matches("fpsText: [0-9]+ fps", Shown);

            Play("open SelfDestruct");
            // The object removed itself as soon as its scene opened.
            Assert.Null(UnityEngine.Object.FindObjectOfType<SelfDestruct>());
        }
    }
}

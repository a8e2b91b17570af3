/*
 * Walks the app from its loading screen through sign-up, team registration, email and Facebook
 * sign-in, password reset, and token and download failures, checking the popups shown, the scenes
 * loaded, saved preferences and the server's player records. StartTests begins each case at the
 * loading screen, and several cases restart on a new data path to act as another device. Three
 * more classes pass options to the GameTest constructor, so the app starts under a server
 * announcement, an out-of-date version or a missing phrase file. In each of those cases the
 * loading tap must not open login.
 */
using System;
using System.IO;
using CyroNix;
using CyroNix.Networking;
using CyroNix.Utility;
using JalnoVik.Data;
using MongoDB.Bson;
using UnityEngine;
using Xunit;

namespace JalnoVik.Tests.Start
{
    /// <summary>
    /// From the loading screen to a registered player in the main menu.
    /// </summary>
    public class StartTests : GameTest
    {
        [Fact]
        public void LoadingDownloadsDataAndBundlesThenOpensLogin()
        {
            // These checks come before any tap, so the static data and the flag bundle are already
            // downloaded when the test body starts. Tapping the instruction box is what moves on
            // to login.
            Assert.True(File.Exists(Path.Combine(dataPath, "StaticDataJSON", "GymData.json")));
            Assert.NotNull(AssetBundleManager.RequestAsset<Sprite>("ui/flag", "Indonesia"));
            Assert.False(IsLoaded("LoginScene"));

            Play("tap InstructionBox LoadingButtonEvent");

            Assert.True(IsLoaded("LoginScene"));
            // Login opens next to the loading scene; both stay loaded.
            Assert.True(IsLoaded("LoadingScene"));
        }

        [Fact]
        public void NewAccountRegistersATeamAndOpensTheMainMenu()
        {
            // A five-character password is refused with a popup. It has to be dismissed with
            // successButton before the password can be typed again.
            SignUp("annie", "ann@mail.io", "short");
            Assert.Contains("popupTextMessage: Password minimum 8 characters", Shown);

            // "secret12" has exactly the eight characters asked for, and it gets through to team
            // registration.
            Play("tap successButton",
                "type PasswordTextField LoginTextEvent secret12",
                "tap SignUpButton RegisterButtonEvent");
            Assert.True(IsLoaded("RegisterScene"));

            RegisterTeam("Team Ann");

            Assert.True(IsLoaded("MainMenuScene"));
            Assert.Equal("Team Ann", PlayerData.Username);
            Assert.Equal(28, PlayerData.Nationality);
            lock (server.State.Sync)
            {
                // On the server the team name is the player's Username, and the account's id joins
                // the sign-up name with a numbered suffix.
                Assert.Contains(server.State.Players.Values, p => p.Username == "Team Ann" && p.DalvevanID == "annie#0001");
            }
        }

        [Fact]
        public void AccountLogsInOnAnotherDeviceAndAgainByItself()
        {
            SignUp("bobby", "bob@mail.io", "secret12");
            RegisterTeam("Bobcats");

            // A separate data path starts with no saved login, so this device has to sign in by
            // email and password.
            Restart(Path.Combine(dataPath, "second-device"));
            Play("tap InstructionBox LoadingButtonEvent",
                "type EmailTextField LoginTextEvent bob@mail.io",
                "type PasswordTextField LoginTextEvent wrongpass1",
                "tap SignInButton LoginButtonEvent");
            Assert.Contains("popupTextMessage: Incorrect Password", Shown);

            Play("tap successButton",
                "type PasswordTextField LoginTextEvent secret12",
                "tap SignInButton LoginButtonEvent");
            Assert.True(IsLoaded("MainMenuScene"));
            Assert.Equal("Bobcats", PlayerData.Username);

            // The saved login signs in again by itself when the app opens.
            Restart(Path.Combine(dataPath, "second-device"));
            Play("tap InstructionBox LoadingButtonEvent");
            Assert.True(IsLoaded("MainMenuScene"));
        }

        [Fact]
        public void ForgotPasswordAnswersForKnownAndUnknownEmail()
        {
            SignUp("cara", "cara@mail.io", "secret12");
            // Only SignUp is needed for the email to count as registered; no team is made here.
            Restart(Path.Combine(dataPath, "other"));
            Play("tap InstructionBox LoadingButtonEvent",
                "tap ForgotPasswordButton LoginButtonEvent",
                "type EmailTextField LoginTextEvent nobody@mail.io",
                "tap ResetPasswordButton ForgotPasswordButtonEvent");
            Assert.Contains("popupTextMessage: Email not registered", Shown);

            Play("tap successButton",
                "type EmailTextField LoginTextEvent cara@mail.io",
                "tap ResetPasswordButton ForgotPasswordButtonEvent");
            Assert.Contains("Email to reset your password has been sent", Shown);
        }

        [Fact]
        public void FacebookUserRegistersATeam()
        {
            Play("tap InstructionBox LoadingButtonEvent", "tap FBButton LoginButtonEvent");
            Assert.True(IsLoaded("RegisterScene"));

            RegisterTeam("Facebookers");

            Assert.True(IsLoaded("MainMenuScene"));
            Assert.Equal("Facebookers", PlayerData.Username);
            // Facebook is remembered as the login method, so the next start tries Facebook by
            // itself.
            Assert.Equal("Facebook", PlayerPrefs.GetString("LoginMethod"));

            // A cancelled Facebook sign-in at the next start ends in an error, not in a wait.
            Environment.SetEnvironmentVariable("FB_CANCEL", "1");
            // Environment variables belong to the whole process, so finally clears FB_CANCEL even
            // if the restart throws; otherwise later tests would be cancelled too.
            try
            {
                Restart(dataPath);
                Play("tap InstructionBox LoadingButtonEvent");
            }
            finally
            {
                Environment.SetEnvironmentVariable("FB_CANCEL", null);
            }
            Assert.Contains("popupTextMessage: Login Error", Shown);
            // After the failed sign-in the saved login method is emptied.
            Assert.Equal(string.Empty, PlayerPrefs.GetString("LoginMethod"));
        }

        [Fact]
        public void StaleTokenDisconnectsWithoutAnswering()
        {
            Play("tap InstructionBox LoadingButtonEvent");
            bool answered = false;
            // A token the server never issued. The request's callback must not run; the client
            // shows the disconnect popup instead.
            HttpNetwork.SetToken("stale-token");

            HttpNetwork.Post(Assets.Script.JalnoVik.ServerUrls.GetUrl("/api/daily-login"), new BsonDocument(), data => answered = true);
            device.Settle();

            Assert.False(answered);
            Assert.Contains("popupTextMessage: Network Disconnected", Shown);
        }

        [Fact]
        public void DownloadErrorsCarryTheirCodes()
        {
            WWWHelper missing = new WWWHelper(ApplicationData.ApplicationConfigurationObject.applicationConfiguration.applicationDataServerAddress + "/StaticDataJSON/Nothing.json");
            // Nothing listens on port 1 of the loopback address, so this connection is refused,
            // and that maps to NoInternetConnection. The missing file on the data server is only
            // checked to be an error.
            WWWHelper refused = new WWWHelper("http://127.0.0.1:1/ApplicationInfo.json");
            CoroutineHelper.StartQualetraCoroutine(missing);
            CoroutineHelper.StartQualetraCoroutine(refused);
            // Waits at most 10 seconds for both downloads to finish.
            Engine.RunUntil(() => missing.IsDone && refused.IsDone, 10f);

            Assert.True(missing.IsError);
            Assert.True(refused.IsError);
            Assert.Equal(ApplicationErrorCode.NoInternetConnection, refused.ErrorCode);
        }
    }

    public class ServerAnnouncementTests : GameTest
    {
        /// <summary>
        /// Status 1 with a message puts the app into maintenance: the message shows with an EXIT
        /// button, loading goes no further, and cancel quits.
        /// </summary>
        public ServerAnnouncementTests() : base("--status", "1", "--message", "Closed for upkeep")
        {
        }

        [Fact]
        public void AnnouncementStopsLoading()
        {
            Assert.Equal(ApplicationErrorCode.ServerMaintenance, ApplicationData.ErrorCode);
            Assert.Contains("popupTextMessage: Closed for upkeep\nbuttonLabel: EXIT", Shown);

            Play("tap InstructionBox LoadingButtonEvent");
            Assert.False(IsLoaded("LoginScene"));

            Play("tap cancelButton");
            Assert.True(Engine.QuitRequested);
        }
    }

    public class OutOfDateTests : GameTest
    {
        /// <summary>
        /// With the version option set to 9.0 the app counts as out of date, and it stops at an
        /// update popup.
        /// </summary>
        public OutOfDateTests() : base("--app-version", "9.0")
        {
        }

        [Fact]
        public void OutOfDateAppStopsLoading()
        {
            Assert.Contains("popupTextMessage: Your application is currently out of date. Please update it through google play store\nbuttonLabel: UPDATE", Shown);

            Play("tap InstructionBox LoadingButtonEvent");
            Assert.False(IsLoaded("LoginScene"));

            // The update button opens the store page instead of going on to login.
            Assert.Contains("[device] Application.OpenURL(https://play.google.com/store/apps/details?id=YOUR_APP_ID)", Printed("tap cancelButton"));
        }
    }

    public class MissingPhraseFileTests : GameTest
    {
        /// <summary>
        /// Without the en-us phrase file, every retry shows the same popup again and login never
        /// opens.
        /// </summary>
        public MissingPhraseFileTests() : base("--no-phrase-file", "en-us")
        {
        }

        [Fact]
        public void LanguageWithoutPhraseFileKeepsFailingOnRetry()
        {
            Assert.Contains("popupTextMessage: File not found\nbuttonLabel: RETRY", Shown);

            Play("tap cancelButton");
            Assert.Contains("popupTextMessage: File not found\nbuttonLabel: RETRY", Shown);

            Play("tap InstructionBox LoadingButtonEvent");
            Assert.False(IsLoaded("LoginScene"));
        }
    }
}

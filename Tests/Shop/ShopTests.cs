/*
 * Tests for daily login, the energy, money and diamond stores, settings, account linking and
 * merging, news and QR card registration, each running the client against an in-process server.
 * Each test creates its own player with NewPlayerInMainMenu, and the server player is then found
 * by the team name kept in Username. Server state is read or edited only inside a lock on
 * server.State.Sync, and after each client action the client values are compared with the
 * server's. The QR test points the camera at an image file through an environment variable and
 * clears it again in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using GameServer;
using JalnoVik.Data;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace JalnoVik.Tests.Shop
{
    /// <summary>
    /// Daily login, the resource stores, settings, news and the QR card.
    /// </summary>
    public class ShopTests : GameTest
    {
        /// <summary>
        /// Single throws unless exactly one player has that team name as Username.
        /// </summary>
        private Player ServerPlayer(string team)
        {
            return server.State.Players.Values.Single(p => p.Username == team);
        }

        [Fact]
        public void DailyLoginClaimsTodaysRewardOnceADay()
        {
            NewPlayerInMainMenu("annie", "ann@mail.io", "Team Ann");

            // The reward table is indexed from zero by day of month, so on the 5th the row at
            // index 4 is checked; only item rewards are compared on the client.
            DailyRewardDetails reward = DailyLoginData.Instance.GetDailyLoginTable().GetRewardData(server.State.Now.Day - 1);
            if (reward.rewardType == "Item")
                Assert.Equal(reward.quantity, PlayerData.GetItem(reward.rewardID).quantity);
            lock (server.State.Sync)
            {
                // The server records exactly today's date as a login day and counts one DailyLogin
                // achievement.
                Assert.Equal(new[] { server.State.Now.Date }, ServerPlayer("Team Ann").DailyLoginDays);
                Assert.Equal(1, ServerPlayer("Team Ann").Achievement("DailyLogin"));
            }

            // Opened again the same day, the calendar claims nothing more and shows no error.
            Play("tap CloseButton DailyLoginButtonEvent", "tap DailyLoginButton HeaderButtonEvent");
            Assert.DoesNotContain("popupTextMessage:", Shown);
        }

        [Fact]
        public void EnergyRefillCostsTenDiamondsPerSixPointsAndNeedsMissingEnergy()
        {
            NewPlayerInMainMenu("annie", "ann@mail.io", "Team Ann");
            int diamond = PlayerData.Diamond;
            Play("tap CloseButton DailyLoginButtonEvent", "tap EnergyStoreButton HeaderButtonEvent");
            Assert.Contains("popupTextMessage: Energy is already full. Cannot refill.", Shown);

            // Ten energy spent elsewhere: two blocks of six are missing.
            lock (server.State.Sync)
                ServerPlayer("Team Ann").Energy -= 10;
            PlayerData.ExpendResources(ResourceType.Energy, 10);
            Play("tap cancelButton", "tap EnergyStoreButton HeaderButtonEvent");
            // Ten points are missing, and the store offers to recover exactly those ten.
            Assert.Contains("messageText: Would you like to recover 10 energy?", Shown);

            Play("tap BuyButton EnergyStoreMenuButtonEvent");
            Assert.Contains("popupTextMessage: Purchasing Success", Shown);
            Assert.Equal(20, PlayerData.Energy);
            // The 10 missing points round up to two blocks of six at ten diamonds each, 2 × 10 =
            // 20 diamonds, and energy goes back to 20.
            Assert.Equal(diamond - 20, PlayerData.Diamond);
            lock (server.State.Sync)
            {
                Assert.Equal(20, ServerPlayer("Team Ann").Energy);
                Assert.Equal(diamond - 20, ServerPlayer("Team Ann").Diamond);
            }
        }

        [Fact]
        public void MoneyPackIsPaidWithDiamondsUnlessThereAreTooFew()
        {
            NewPlayerInMainMenu("annie", "ann@mail.io", "Team Ann");
            int money = PlayerData.Money;
            int diamond = PlayerData.Diamond;
            Play("tap CloseButton DailyLoginButtonEvent",
                "tap MoneyStoreButton HeaderButtonEvent",
                "tap Money5500@5500 BuyMoneyButtonEvent MoneyBoxButtonHandler",
                "tap successButton");
            Assert.Contains("popupTextMessage: Purchase success", Shown);
            Assert.Equal(money + 5500, PlayerData.Money);
            // The 5500 pack costs 50 diamonds, and the client and server change by the same
            // amounts.
            Assert.Equal(diamond - 50, PlayerData.Diamond);
            lock (server.State.Sync)
            {
                Assert.Equal(money + 5500, ServerPlayer("Team Ann").Money);
                Assert.Equal(diamond - 50, ServerPlayer("Team Ann").Diamond);
            }

            // The 30000 pack is refused for lack of diamonds, and the server balance stays where
            // the first purchase left it.
            Play("tap cancelButton", "tap Money30000@30000 BuyMoneyButtonEvent MoneyBoxButtonHandler");
            Assert.Contains("popupTextMessage: Your Diamond is not enough to Buy <color=red>Money</color>.", Shown);
            lock (server.State.Sync)
                Assert.Equal(diamond - 50, ServerPlayer("Team Ann").Diamond);
        }

        [Fact]
        public void DiamondPackIsCreditedOnlyForAPaidStoreReceipt()
        {
            NewPlayerInMainMenu("annie", "ann@mail.io", "Team Ann");
            int diamond = PlayerData.Diamond;
            Play("tap CloseButton DailyLoginButtonEvent",
                "tap DiamondStoreButton HeaderButtonEvent",
                "tap Diamond60@60 BuyDiamondButtonEvent DiamondBoxButtonHandler",
                "tap successButton");
            // Without a paid receipt the purchase reports ErrorPurchase, starts no transaction and
            // credits nothing.
            Assert.Contains("popupTextMessage: ErrorPurchase", Shown);
            Assert.DoesNotContain("Doing Transaction", Shown);
            Assert.Equal(diamond, PlayerData.Diamond);

            // PayNextPurchase lets the next store purchase complete, so the 320 pack is credited
            // and becomes the server's only recorded transaction.
            StoreStandIn.PayNextPurchase();
            Play("tap cancelButton", "tap Diamond320@320 BuyDiamondButtonEvent DiamondBoxButtonHandler", "tap successButton");
            Assert.Contains("popupTextMessage: Transaction Success", Shown);
            Assert.Equal(diamond + 320, PlayerData.Diamond);
            lock (server.State.Sync)
            {
                Assert.Equal(diamond + 320, ServerPlayer("Team Ann").Diamond);
                Assert.Single(server.State.StoreTransactions);
            }
        }

        [Fact]
        public void SettingsStoreVolumeAndTutorialLinkFacebookAndLogOut()
        {
            NewPlayerInMainMenu("annie", "ann@mail.io", "Team Ann");
            // No volume saved yet: the music plays at full volume.
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), source => source.isPlaying && source.volume == 1f);
            Play("tap CloseButton DailyLoginButtonEvent",
                "tap SettingButton HeaderButtonEvent",
                "tap TutorialButton SettingsTutorialButtonEvent checkbox");
            // Clearing the tutorial checkbox saves 0 under ShowTutorial.
            Assert.Equal(0, PlayerPrefs.GetInt("ShowTutorial"));

            // Dragging the music slider to 0.6 must both save it under BGMVolume and set the
            // playing source to that volume, within 0.001.
            Play("tap BGM SettingsSoundButtonEvent slider", "drag BGM 0.6 0");
            Assert.Equal(0.6f, PlayerPrefs.GetFloat("BGMVolume"), 3);
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && Math.Abs(s.volume - 0.6f) < 0.001f);

            Play("tap FBSignButton SettingsMenuButtonEvent");
            Assert.Contains("popupTextMessage: Link Account Success!", Shown);
            lock (server.State.Sync)
                Assert.Equal("100000000000001", ServerPlayer("Team Ann").FacebookID);

            Play("tap cancelButton", "tap SettingButton HeaderButtonEvent", "tap FBSignButton SettingsMenuButtonEvent");
            // A second link attempt on the same account is refused.
            Assert.Contains("popupTextMessage: This account is already linked", Shown);

            Play("tap cancelButton", "tap SettingButton HeaderButtonEvent", "tap LogoutButton SettingsMenuButtonEvent");
            Assert.True(IsLoaded("LoginScene"));
            // Logging out returns to LoginScene and leaves the saved LoginID empty.
            Assert.Equal(string.Empty, PlayerPrefs.GetString("LoginID"));
        }

        [Fact]
        public void LinkingALoginOfAnotherPlayerMergesThemIntoTheChosenOne()
        {
            NewPlayerInMainMenu("annie", "ann@mail.io", "Team Ann");
            // Links Facebook to Team Ann, logs out, and registers a second player, bobby, who
            // becomes Bobcats.
            Play("tap CloseButton DailyLoginButtonEvent",
                "tap SettingButton HeaderButtonEvent",
                "tap FBSignButton SettingsMenuButtonEvent",
                "tap cancelButton",
                "tap SettingButton HeaderButtonEvent",
                "tap LogoutButton SettingsMenuButtonEvent",
                "tap CreateNewAccountButton LoginButtonEvent",
                "type UsernameTextField LoginTextEvent bobby",
                "type EmailTextField LoginTextEvent bob@mail.io",
                "type PasswordTextField LoginTextEvent secret12",
                "tap SignUpButton RegisterButtonEvent");
            RegisterTeam("Bobcats");

            // Linking the same Facebook login from Bobcats finds it already used by Team Ann and
            // offers a merge naming that team.
            Play("tap CloseButton DailyLoginButtonEvent", "tap SettingButton HeaderButtonEvent", "tap FBSignButton SettingsMenuButtonEvent");
            Assert.Contains("targetUsernameText: Team Ann", Shown);

            // Choosing the current account keeps Bobcats as the only server player, and both the
            // Facebook login and bobby's own login lead to it.
            Play("tap MergeAccountCurrentButton MergeAccountEvent");
            Assert.True(IsLoaded("LoginScene"));
            lock (server.State.Sync)
            {
                Player kept = server.State.Players.Values.Single();
                Assert.Equal("Bobcats", kept.Username);
                Assert.Same(kept, server.State.FindPlayerByLogin(ServerState.MethodFacebook, "100000000000001"));
                Assert.Same(kept, server.State.FindPlayerByLogin(ServerState.MethodDalvevan, "bobby#0001"));
            }
        }

        [Fact]
        public void NewsTabsOpenTheQRSceneThatRegistersACardOnce()
        {
            string root = JalnoVik.Host.Program.FindRepositoryRoot();
            // The camera reads this image, so the QR scene sees the card as long as the variable
            // is set.
            Environment.SetEnvironmentVariable("VUFORIA_CAMERA_IMAGE", Path.Combine(root, "Tests", "Data", "qrcard.png"));
            try
            {
                NewPlayerInMainMenu("annie", "ann@mail.io", "Team Ann");
                Play("tap CloseButton DailyLoginButtonEvent", "tap NewsButton HomeMenuButtonEvent", "tap NWS0002 NewsTabButtonEvent");
                // The NWS0002 tab must not show the scan button, which appears under NWS0001.
                Assert.DoesNotContain("newsButtonLabel: SCAN QR", Shown);

                // "until detected" keeps the client running until the camera has found the card.
                Play("tap NWS0001 NewsTabButtonEvent", "tap News/NewsButton NewsButtonEvent", "until detected");
                Assert.True(IsLoaded("QRScene"));
                Assert.Contains("buttonLabel: RE-SCAN", Shown);

                // RE-SCAN scans the card, still in view, again.
                Play("tap cancelButton", "until detected", "wait 1");
                Assert.Contains("popupTextMessage: QR Code detected. Would you like to register this code to this account?", Shown);
                Assert.Contains("buttonLabel: REGISTER", Shown);

                Play("tap successButton");
                Assert.Contains("popupTextMessage: Please claim your item through mail", Shown);
                lock (server.State.Sync)
                {
                    // Registering maps card QRC0001 to the player's user id and sends one mail
                    // carrying QRCardDiamond.
                    Assert.Equal("USR000001", server.State.QRCards["QRC0001"]);
                    Assert.Equal(GameApi.QRCardDiamond, ServerPlayer("Team Ann").Mail.Single().Attachments.Single().AttachmentValue);
                }

                // Closing the notice adds the mail and scans the card, still in view, again.
                Play("tap cancelButton", "until already", "wait 1");
                // The mail added on the client carries MailID -1.
                Assert.Contains(PlayerData.MailList, m => m.MailID == -1);
                Assert.Contains("popupTextMessage: This QR card is already registered", Shown);

                // The card leaves the camera: the scene can be left.
                Environment.SetEnvironmentVariable("VUFORIA_CAMERA_IMAGE", null);
                Play("tap cancelButton", "wait 2", "tap QRScene/BackButton QRSceneButtonEvent");
                Assert.False(IsLoaded("QRScene"));
            }
            finally
            {
                // Cleared again here so a failed assertion does not leave the card in view for
                // later tests.
                Environment.SetEnvironmentVariable("VUFORIA_CAMERA_IMAGE", null);
            }
        }
    }
}

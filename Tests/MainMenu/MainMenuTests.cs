using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyroNix.Utility;
using JalnoVik.UI.MainMenu;
using UnityEngine;
using Xunit;
using CharacterController = JalnoVik.Character.CharacterController;

namespace JalnoVik.Tests.MainMenu
{
    /// <summary>
    /// The main menu shell, from a fresh login to the disconnect that ends it.
    /// </summary>
    public class MainMenuTests : GameTest
    {
        private static readonly string[] Menus = { "Profile", "Conquest", "Challenge", "Tournament", "Training", "News", "Gym", "Store", "Team" };

        [Fact]
        public void MenusPopupsPoseAndDisconnect()
        {
            NewPlayerInMainMenu("annie", "ann@mail.io", "Team Ann");
            Play("tap CloseButton DailyLoginButtonEvent");

            foreach (string menu in Menus)
            {
                Play("tap " + (menu == "Profile" ? menu : menu + "Button") + " HomeMenuButtonEvent");
                Assert.Contains("headerText: " + menu.ToUpper(), Shown);
                Play("tap BackButton BackButtonEvent");
                Assert.DoesNotContain("headerText:", Shown);
            }

            Play("tap EnergyStoreButton HeaderButtonEvent");
            Assert.Contains("popupTextMessage: Energy is already full. Cannot refill.", Shown);
            Play("tap cancelButton",
                "tap MoneyStoreButton HeaderButtonEvent", "tap CloseButton MoneyStoreMenuButtonEvent",
                "tap DiamondStoreButton HeaderButtonEvent", "tap CloseButton DiamondStoreMenuButtonEvent",
                "tap SettingButton HeaderButtonEvent", "tap CloseButton SettingsMenuButtonEvent");
            // Home shows the header alone: nothing of a closed menu, store, calendar or popup.
            Assert.All(device.Screen(), line => Assert.Matches("^(usernameText|levelText|badgeText|starText|moneyText|diamondText|energyText): ", line));

            List<string> poses = new List<string>();
            UnityEngine.Object.FindObjectsOfType<CharacterController>()
                .First(c => c.transform.parent != null && c.transform.parent.name == "avatarHolder").OnAnimationStarted += poses.Add;
            Play("tap AvatarButton AvatarMenuButtonEvent", "wait 1");
            Assert.Equal(new[] { "CommonIdlePoseFemale", "CommonIdleStandard" }, poses.Take(2));

            // Logging in on another device ends this device's session: its next call is refused.
            lock (server.State.Sync)
                server.State.IssueToken(server.State.Players.Values.Single());
            Play("until Disconnected 10", "wait 1");
            Assert.Contains("popupTextMessage: Network Disconnected. Returning to Login Page", Shown);
            Play("tap cancelButton");

            Assert.True(IsLoaded("LoginScene"));
            Assert.False(IsLoaded("MainMenuScene"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void BackTwiceWithinASecondQuits()
        {
            NewPlayerInMainMenu("annie", "ann@mail.io", "Team Ann");
            Play("tap CloseButton DailyLoginButtonEvent");

            // Each key command settles for a second, so the second press comes after the window.
            Assert.Contains("[toast] Press back again to close", Printed("key Escape"));
            Assert.Contains("[toast] Press back again to close", Printed("key Escape"));
            Assert.False(Engine.QuitRequested);

            Play("keys 2 Escape");
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void LeavingWithoutCleanupDropsTheMenuListeners()
        {
            NewPlayerInMainMenu("annie", "ann@mail.io", "Team Ann");
            MainMenuSceneController menu = UnityEngine.Object.FindObjectOfType<MainMenuSceneController>();
            Assert.True(Listens(menu, "DisconnectEvent"));

            // What a failed resource store answer does: LoginScene replaces the main menu (and
            // the saved login opens a new one).
            Play("open LoginScene");

            Assert.NotSame(menu, UnityEngine.Object.FindObjectOfType<MainMenuSceneController>());
            // Today is claimed already, so the new menu does not open the daily login again.
            Assert.DoesNotContain("popupTextMessage:", Shown);
            Assert.False(Listens(menu, "DisconnectEvent"));
            Assert.False(Listens(menu, "ChangePlayerStatus"));
        }

        private static bool Listens(MainMenuSceneController menu, string eventName)
        {
            Delegate listeners;
            return Messenger.eventTable.TryGetValue(eventName, out listeners) && listeners != null
                && listeners.GetInvocationList().Any(l => ReferenceEquals(l.Target, menu));
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CyroNix.UI;
using JalnoVik.UI.MainMenu;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace JalnoVik.Host
{
    /// <summary>
    /// Scene parts named and nested as the game's code expects them, as the scene files hold
    /// them: the buttons the game shows, hides and tells apart by name (named as their handler
    /// compares them, on the event it listens to, hidden where the game shows them later), and
    /// the parts that hang under a holder the game hides apart from the rest of their panel (a
    /// result's level-up texts under its level-up holder).
    /// </summary>
    public static class SceneParts
    {
        private sealed class Button
        {
            public string Name;
            public string Event;
            public bool Hidden;
            public Type Type;
            public string[] Settings = new string[0];
        }

        /// <summary>"ComponentType.field" -> the button the scene file holds there.</summary>
        private static readonly Dictionary<string, Button> Buttons = new Dictionary<string, Button>
        {
            // Shown once the server has taken the score (GameManager.ShowResult).
            { "ResultPanel.okButton", new Button { Name = "OKButton", Event = "ResultOKButtonEvent", Hidden = true } },
            // The information popup of a book or ticket closes with it (PopupButtonEventHandler).
            { "UseItemPopupPanel.okButton", new Button { Name = "OKButton", Event = "PopupButtonEvent", Type = typeof(PopupButtonHandler) } },
            // Each book box's buttons send on the box's event (SetQuantityButton), down and up.
            { "TeamBookBox.minusButton", new Button { Name = "MinusButton", Settings = new[] { "broadcastDownEvent=True", "broadcastUpEvent=True" } } },
            { "TeamBookBox.plusButton", new Button { Name = "PlusButton", Settings = new[] { "broadcastDownEvent=True", "broadcastUpEvent=True" } } },
            { "GameTutorialManager.prevTutorialButton", new Button { Name = "PreviousButton", Event = "TutorialButtonEvent", Hidden = true } },
            { "GameTutorialManager.nextTutorialButton", new Button { Name = "NextButton", Event = "TutorialButtonEvent", Hidden = true } },
            { "GameTutorialManager.startTutorialButton", new Button { Name = "StartButton", Event = "TutorialButtonEvent", Hidden = true } },
            { "GachaSceneController.blowWhistleButton", new Button { Name = "BlowWhistleButton", Event = "GachaButtonEvent" } },
            { "GachaSceneController.revealAllButton", new Button { Name = "RevealAllButton", Event = "GachaButtonEvent" } },
            { "GachaSceneController.exitButton", new Button { Name = "ExitButton", Event = "GachaButtonEvent" } },
            { "ConquestMenuUIController.conquestMissionAutoButton", new Button { Name = "AutoButton", Event = "ConquestChallengeButtonEvent" } },
            { "ConquestRewardBox.claimButton", new Button { Name = "ClaimButton", Event = "ConquestRewardClaimButtonEvent" } },
            { "ClaimTrophyBox.claimButton", new Button { Name = "ClaimButton", Event = "ClaimTrophyButtonEvent", Settings = new[] { "trophyBoxType=Claim" } } },
            { "CommonTrophyBox.changeButton", new Button { Name = "ChangeButton", Event = "TrophyMenuButtonEvent" } },
            { "TeamMenuUIController.assignButton", new Button { Name = "AssignButton", Event = "TeamUnitDetailButtonEvent" } },
            { "AthleteTabUIController.freeRecruitButton", new Button { Name = "RecruitDailyButton", Event = "FreeRecruitButtonEvent" } },
            { "MailTabUIController.claimAllButton", new Button { Name = "ClaimAllButton", Event = "MailTabButtonEvent" } },
            { "SettingsMenuUIController.tutorialCheckbox", new Button { Name = "TutorialButton", Event = "SettingsTutorialButtonEvent" } },
            { "SettingsMenuUIController.fbSignButton", new Button { Name = "FBSignButton", Event = "SettingsMenuButtonEvent" } },
            { "SettingsMenuUIController.dalvevanSignButton", new Button { Name = "DalvevanSignButton", Event = "SettingsMenuButtonEvent" } },
            { "FriendProfilePopup.blockButton", new Button { Name = "BlockButton", Event = "FriendProfilePopupButtonEvent" } },
            { "FriendProfilePopup.unblockButton", new Button { Name = "UnblockButton", Event = "FriendProfilePopupButtonEvent" } },
            // Told apart by its panel's name (SmallTrainingAuto, see ElementNames).
            { "TrainingAutoPanel.trainingButton", new Button { Name = "AutoButton", Event = "TrainingAutoButtonEvent" } },
            { "TournamentSceneUIController.joinTournamentButton", new Button { Name = "JoinButton", Event = "TournamentButtonEvent" } },
            { "TournamentSceneUIController.playTournamentButton", new Button { Name = "PlayButton", Event = "TournamentButtonEvent" } },
            { "TournamentSceneUIController.resultTournamentButton", new Button { Name = "ResultButton", Event = "TournamentButtonEvent" } },
            { "HeaderUIController.backButton", new Button { Name = "BackButton", Event = "BackButtonEvent" } },
        };

        /// <summary>"ComponentType.part" -> the field of the same component holding the object
        /// the part hangs under, which the game hides.</summary>
        private static readonly Dictionary<string, string> Holders = new Dictionary<string, string>
        {
            { "PlayerResultPanel.previousLevel", "levelUpHolder" },
            { "PlayerResultPanel.currentLevel", "levelUpHolder" },
        };

        /// <summary>The names the scene file gives the elements of a list, by component type and
        /// the element's place.</summary>
        private static readonly Dictionary<string, string[]> ElementNames = new Dictionary<string, string[]>
        {
            { "TrainingAutoPanel", new[] { "SmallTrainingAuto", "MediumTrainingAuto", "LargeTrainingAuto" } },
        };

        /// <summary>What the scene file sets in a field of each element of a list
        /// ("ComponentType.field"), by the element's place: each book box its own event.</summary>
        private static readonly Dictionary<string, string[]> ElementValues = new Dictionary<string, string[]>
        {
            { "TeamBookBox.eventName", new[] { "SmallBookEvent", "MediumBookEvent", "LargeBookEvent" } },
        };

        public static void Register()
        {
            Func<string, FieldInfo, object> fieldValue = Engine.SceneFieldValue;
            Engine.SceneFieldValue = (scene, field) =>
            {
                string key = field.DeclaringType.Name + "." + field.Name;
                Button button;
                string holder;
                string[] values;
                bool named = Buttons.TryGetValue(key, out button);
                bool held = Holders.TryGetValue(key, out holder);
                bool element = ElementValues.TryGetValue(key, out values);
                Component owner = named || held || element ? Owner(scene, field) : null;
                if (owner == null)
                    return fieldValue(scene, field);
                int place = owner.name.Length > 0 && char.IsDigit(owner.name[owner.name.Length - 1]) ? owner.name[owner.name.Length - 1] - '0' : 0;
                string[] names;
                if (ElementNames.TryGetValue(owner.GetType().Name, out names))
                    owner.name = names[place];
                if (element)
                    return values[place];

                GameObject part = new GameObject(named ? button.Name : field.Name);
                part.transform.SetParent(holder != null ? Holder(owner, holder) : owner.transform, false);
                if (!named)
                {
                    TMP_Text text = (TMP_Text)part.AddComponent(field.FieldType);
                    text.text = string.Empty;
                    return text;
                }
                Component widget = part.AddComponent(field.FieldType == typeof(GameObject) ? button.Type ?? typeof(ButtonHandler) : field.FieldType);
                // A checkbox shows its state by its check mark.
                if (widget is CheckboxButton)
                    Device.AddCheckMark(widget);
                if (button.Event != null)
                    Device.SetSerialized(widget, "eventName", button.Event);
                foreach (string setting in button.Settings)
                    Device.SetSerialized(widget, setting.Substring(0, setting.IndexOf('=')), setting.Substring(setting.IndexOf('=') + 1));
                // The box a row's button belongs to (ConquestRewardButtonHandler.conquestRewardBox).
                foreach (FieldInfo row in widget.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (row.FieldType.IsInstanceOfType(owner))
                        row.SetValue(widget, owner);
                }
                part.SetActive(!button.Hidden);
                return field.FieldType == typeof(GameObject) ? part : (object)widget;
            };
        }

        /// <summary>The component of the scene whose field is being filled: the newest of its
        /// kind with that field still empty.</summary>
        private static Component Owner(string scene, FieldInfo field)
        {
            return SceneManager.GetSceneByName(scene).GetRootGameObjects()
                .SelectMany(root => root.GetComponentsInChildren<MonoBehaviour>(true))
                .LastOrDefault(c => field.DeclaringType.IsInstanceOfType(c) && IsNull(field.GetValue(c)));
        }

        /// <summary>The object a holder field of the component holds.</summary>
        private static Transform Holder(Component owner, string holderField)
        {
            FieldInfo info = null;
            for (Type type = owner.GetType(); info == null; type = type.BaseType)
                info = type.GetField(holderField, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            return ((GameObject)info.GetValue(owner)).transform;
        }

        private static bool IsNull(object value)
        {
            return value == null || (value is UnityEngine.Object && !(UnityEngine.Object)value);
        }
    }
}

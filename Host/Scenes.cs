using System;
using System.Collections.Generic;
using System.Reflection;
using CyroNix.UI;
using CyroNix.UI.Canvas;
using JalnoVik.Competition.Archery;
using JalnoVik.Competition.Badminton;
using JalnoVik.Competition.HighJump;
using JalnoVik.Competition.PencakSilat;
using JalnoVik.Competition.PoleVault;
using JalnoVik.Competition.Rowing;
using JalnoVik.Competition.Soccer;
using JalnoVik.Competition.SynchronizedSwimming;
using JalnoVik.Competition.Trampoline;
using JalnoVik.Gacha;
using JalnoVik.Game;
using JalnoVik.UI.Loading;
using JalnoVik.UI.Login;
using JalnoVik.UI.MainMenu;
using JalnoVik.UI.MainMenu.Challenge;
using JalnoVik.UI.Register;
using JalnoVik.Training.Archery;
using JalnoVik.Training.Badminton;
using JalnoVik.Training.PencakSilat;
using JalnoVik.Training.PoleVault;
using JalnoVik.Training.Rowing;
using JalnoVik.Training.Soccer;
using JalnoVik.Training.SynchronizeSwimming;
using JalnoVik.Training.Trampoline;
using UnityEngine;

namespace JalnoVik.Host
{
    /// <summary>
    /// What each scene file would hold: its root components, in build order (LoadingScene first).
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// The lists of widgets, rows and tabs that the scene files fill and the code reaches by
        /// position ("object.field" or "ComponentType.field", see Engine.SceneListLength).
        /// </summary>
        private static readonly Dictionary<string, int> ListLengths = new Dictionary<string, int>
        {
            { "profileTabGroup.tabList", 5 },
            { "tutorialManager.tutorialPages", 3 },
            { "storeTabGroup.tabList", 3 },
            { "TournamentSceneUIController.tournamentPanelList", 4 },
            { "MainTabUIController.goodsBoxes", 3 },
            { "TrainingSelectionPopupPanel.trainingAutoPanel", 3 },
            { "ConquestMenuUIController.conquestMissionDetailMedalSpriteList", 3 },
            { "ConquestMenuUIController.conquestMissionDetailMissionTextList", 3 },
            { "MissionPanel.medalSpriteList", 3 },
            { "TournamentSceneUIController.rewardObjectList", 4 },
            { "TournamentSceneUIController.eventRewardObjectList", 4 },
            { "TournamentSceneUIController.sportGroupList", 8 },
            { "TournamentResult.sportList", 8 },
            { "TournamentResult.resultList", 8 },
            { "TournamentEventResult.sportList", 8 },
            { "TournamentEventResult.resultList", 8 },
            { "ResultBar.scoreList", 8 },
            { "TournamentLeaderboard.leaderboardList", 7 },
            { "TournamentEventLeaderboard.leaderboardList", 7 },
            { "TournamentResultPopupPanel.starSprite", 6 },
            { "GachaSceneController.elevenGacha", 11 },
            { "BuyAvatarPopupPanel.avatarsBox", 3 },
            { "sortTabGroup.tabList", 3 },
            { "TrophyTabUIController.trophyBoxList", 3 },
            { "AttributesDescriptionPopupPanel.attributesName", 3 },
            { "AttributesDescriptionPopupPanel.attributesDescription", 3 },
            { "UseBookPopupPanel.bookBoxList", 3 },
            { "GymMenuUIController.attributeLabelText", 3 },
            { "GymMenuUIController.attributeValueText", 3 },
            { "GymMenuUIController.promoteProgressIcon", 2 },
            { "TeamMenuUIController.attributeLabelText", 3 },
            { "TeamMenuUIController.attributeValueText", 3 },
            { "TeamMenuUIController.promoteProgressIcon", 2 },
        };

        public static void Register()
        {
            Engine.RegisterScene("LoadingScene", typeof(LoadingSceneController));
            Engine.RegisterScene("LoginScene", typeof(LoginSceneController));
            Engine.RegisterScene("RegisterScene", typeof(RegisterSceneController));
            Engine.RegisterScene("MainMenuScene", typeof(MainMenuSceneController), typeof(GameManager), typeof(GachaManager));
            Engine.RegisterScene("Gacha", typeof(GachaSceneController));
            Engine.RegisterScene("QRScene", typeof(QRSceneScript), typeof(VuforiaQRScanner));

            // The mini-games, by the scene names of Sport's CustomDescription.
            Engine.RegisterScene("ArcheryCompetition", typeof(ArcheryCompetition));
            Engine.RegisterScene("ArcheryTraining", typeof(ArcheryTraining), typeof(CanvasTouchHandler));
            Engine.RegisterScene("BadmintonCompetition", typeof(BadmintonCompetitionGame));
            Engine.RegisterScene("BadmintonTraining", typeof(BadmintonTraining));
            // The football competition's ball, defenders' manager and UI camera are objects of
            // their own, not parts of the dribbler that would move with it.
            Engine.RegisterScene("FootballCompetition", typeof(FootballCompetition), typeof(FootballBallFollow), typeof(FootballLevelManager), typeof(CanvasTouchHandler));
            Engine.RegisterScene("FootballTraining", typeof(FootballTraining));
            Engine.RegisterScene("PencakSilatCompetition", typeof(PencakSilatTournament), typeof(SceneCamera));
            Engine.RegisterScene("PencakSilatTraining", typeof(PencakSilatTrainingManager));
            Engine.RegisterScene("PoleVaultCompetition", typeof(PoleVaultTournament), typeof(SceneCamera));
            Engine.RegisterScene("PoleVaultTraining", typeof(PoleVaultTrainingGame), typeof(PoleVaultTrainingInput));
            Engine.RegisterScene("RowingCompetition", typeof(RowingCompetition));
            Engine.RegisterScene("RowingTraining", typeof(RowingTrainingManager));
            Engine.RegisterScene("SynchronizeSwimmingCompetition", typeof(SyncSwimmingCompetition));
            Engine.RegisterScene("SynchronizeSwimmingTraining", typeof(SyncSwimmingTraining), typeof(PoolCamera));
            Engine.RegisterScene("TrampolineCompetition", typeof(TrampolineTournamentManager), typeof(ProtoLineDrawer));
            Engine.RegisterScene("TrampolineTraining", typeof(TrampolineTrainingManager));
            Engine.RegisterScene("HighJumpCompetition", typeof(HighJumpCompetition));

            // A scene holds one of each controller or panel, shared by every reference to it, but
            // its own object for each popup panel, widget, text, sprite and other engine part.
            // A controller's object holds its UI controller too (ProfileMenuController beside
            // ProfileMenuUIController), as the scene files lay them out.
            Engine.SceneCompanions = type =>
            {
                System.Type ui = type.Name.EndsWith("Controller") && !type.Name.EndsWith("UIController")
                    ? type.Assembly.GetType(type.FullName.Substring(0, type.FullName.Length - "Controller".Length) + "UIController")
                    : null;
                return ui != null ? new[] { ui } : System.Type.EmptyTypes;
            };

            Engine.SceneListLength = path =>
            {
                int length;
                return ListLengths.TryGetValue(path, out length) ? length : 0;
            };

            // A popup waits hidden in the scene until the code shows it (BasePopupPanel.ShowPopup),
            // and so do a menu's panel (BaseMenuUIController.ShowMenu) and the loading panel's
            // (LoadingPanel.ShowLoading), which hold their parts.
            Engine.SceneStartsHidden = type => typeof(BasePopupPanel).IsAssignableFrom(type);
            Engine.ScenePartHolder = type => typeof(BaseMenuUIController).IsAssignableFrom(type) ? "menuObject"
                : type == typeof(LoadingPanel) ? "loadingObject" : null;

            Engine.ShareInScene = type => type.Assembly != typeof(GameObject).Assembly
                && !typeof(TouchableObject).IsAssignableFrom(type)
                && !typeof(BasePopupPanel).IsAssignableFrom(type)
                && !(type.Namespace ?? string.Empty).StartsWith("CyroNix.UI");
            // A popup panel's fields of one name are the one panel (the stores show the main
            // menu's buyResourcePopupPanel, whose buttons the main menu labels).
            Engine.ShareInSceneByName = type => typeof(BasePopupPanel).IsAssignableFrom(type);

            DeveloperScenes.Register();

            // The challenge menu's three tabs (friends, requests, add friend) each hold their
            // list's rows in the tab's object, so a tab hides its rows with it (set after the
            // developer scenes, whose field values come first); the friends tab's rows lie in the
            // panel it shows while there are friends.
            GameObject[] friendTabs = null;
            GameObject hasFriendPanel = null;
            string[] friendTabLists = { "friendGroupParent", "friendRequestGroupParent", "addFriendGroupParent" };
            Func<string, FieldInfo, object> fieldValue = Engine.SceneFieldValue;
            Engine.SceneFieldValue = (scene, field) =>
            {
                if (field.DeclaringType != typeof(ChallengeMenuUIController))
                    return fieldValue(scene, field);
                if (field.Name == "friendTabGroup")
                {
                    TabGroup group = new GameObject("friendTabGroup").AddComponent<TabGroup>();
                    List<TabComponent> tabs = new List<TabComponent>();
                    friendTabs = new GameObject[friendTabLists.Length];
                    for (int i = 0; i < friendTabs.Length; i++)
                    {
                        tabs.Add(new GameObject("tabList" + i).AddComponent<TabComponent>());
                        tabs[i].SetTabObject(friendTabs[i] = new GameObject("tabObject" + i));
                    }
                    group.SetTabList(tabs);
                    return group;
                }
                if (field.Name == "hasFriendPanel" && hasFriendPanel != null)
                    return hasFriendPanel;
                int tab = Array.IndexOf(friendTabLists, field.Name);
                if (tab < 0)
                    return fieldValue(scene, field);
                GameObject list = new GameObject(field.Name);
                if (tab == 0)
                {
                    hasFriendPanel = new GameObject("hasFriendPanel");
                    hasFriendPanel.transform.SetParent(friendTabs[0].transform);
                    list.transform.SetParent(hasFriendPanel.transform);
                }
                else
                    list.transform.SetParent(friendTabs[tab].transform);
                return list;
            };

            // The buttons named as their handlers compare them, and the parts under the holders
            // the game hides.
            SceneParts.Register();

            SportScenes.Register();
        }
    }
}

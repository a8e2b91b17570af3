using System;
using CyroNix.UI;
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
            Engine.RegisterScene("ArcheryTraining", typeof(ArcheryTraining));
            Engine.RegisterScene("BadmintonCompetition", typeof(BadmintonCompetitionGame));
            Engine.RegisterScene("BadmintonTraining", typeof(BadmintonTraining));
            Engine.RegisterScene("FootballCompetition", typeof(FootballCompetition));
            Engine.RegisterScene("FootballTraining", typeof(FootballTraining));
            Engine.RegisterScene("PencakSilatCompetition", typeof(PencakSilatTournament));
            Engine.RegisterScene("PencakSilatTraining", typeof(PencakSilatTrainingManager));
            Engine.RegisterScene("PoleVaultCompetition", typeof(PoleVaultTournament));
            Engine.RegisterScene("PoleVaultTraining", typeof(PoleVaultTrainingGame));
            Engine.RegisterScene("RowingCompetition", typeof(RowingCompetition));
            Engine.RegisterScene("RowingTraining", typeof(RowingTrainingManager));
            Engine.RegisterScene("SynchronizeSwimmingCompetition", typeof(SyncSwimmingCompetition));
            Engine.RegisterScene("SynchronizeSwimmingTraining", typeof(SyncSwimmingTraining));
            Engine.RegisterScene("TrampolineCompetition", typeof(TrampolineTournamentManager), typeof(ProtoLineDrawer));
            Engine.RegisterScene("TrampolineTraining", typeof(TrampolineTrainingManager));
            Engine.RegisterScene("HighJumpCompetition", typeof(HighJumpCompetition));

            // A scene holds one of each controller or panel, shared by every reference to it, but
            // its own object for each widget, text, sprite and other engine part.
            // A controller's object holds its UI controller too (ProfileMenuController beside
            // ProfileMenuUIController), as the scene files lay them out.
            Engine.SceneCompanions = type =>
            {
                System.Type ui = type.Name.EndsWith("Controller") && !type.Name.EndsWith("UIController")
                    ? type.Assembly.GetType(type.FullName.Substring(0, type.FullName.Length - "Controller".Length) + "UIController")
                    : null;
                return ui != null ? new[] { ui } : System.Type.EmptyTypes;
            };

            Engine.ShareInScene = type => type.Assembly != typeof(GameObject).Assembly
                && !typeof(TouchableObject).IsAssignableFrom(type)
                && !(type.Namespace ?? string.Empty).StartsWith("CyroNix.UI");
        }
    }
}

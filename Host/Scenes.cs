using System;
using CyroNix.UI;
using JalnoVik.Gacha;
using JalnoVik.Game;
using JalnoVik.UI.Loading;
using JalnoVik.UI.Login;
using JalnoVik.UI.MainMenu;
using JalnoVik.UI.Register;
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

            // A scene holds one of each controller or panel, shared by every reference to it, but
            // its own object for each widget, text, sprite and other engine part.
            Engine.ShareInScene = type => type.Assembly != typeof(GameObject).Assembly
                && !typeof(TouchableObject).IsAssignableFrom(type)
                && !(type.Namespace ?? string.Empty).StartsWith("CyroNix.UI");
        }
    }
}

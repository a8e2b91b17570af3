using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JalnoVik.Competition.Trampoline;
using JalnoVik.Game;
using JalnoVik.Training.Archery;
using UnityEngine;

namespace JalnoVik.Host
{
    /// <summary>
    /// The developer scenes no menu opens (`open &lt;name&gt;`): what each scene file holds, and the
    /// values those scene files set where they differ from the usual filling.
    /// </summary>
    public static class DeveloperScenes
    {
        /// <summary>The harness logs in, then starts the game it holds (a training game here).</summary>
        private static readonly Type[] ApplicationControllerScene = { typeof(ApplicationController), typeof(GameManager), typeof(ArcheryTraining) };

        /// <summary>The same harness with isOffline set: it logs in as testplayer#0001 without the account service.</summary>
        private const string OfflineApplicationController = "ApplicationControllerOffline";

        /// <summary>The rowing prototype's boat settings, as its scene file sets them.</summary>
        private static readonly Dictionary<string, object> BoatSettings = new Dictionary<string, object>
        {
            { "boatInitialSpeed", 1f },
            { "boatMaximumSpeed", 10f },
            { "boatAcceleration", 20f },
            { "boatDecelerationPercentage", 0.1f },
            { "minAngle", 0f },
            { "maxAngle", 360f },
            { "sensorLength", 1f },
        };

        public static void Register()
        {
            Engine.RegisterScene("ApplicationController", ApplicationControllerScene);
            Engine.RegisterScene(OfflineApplicationController, ApplicationControllerScene);
            Engine.RegisterScene("NetworkTest", typeof(NetworkTest));
            Engine.RegisterScene("TestNetworkScript", typeof(TestNetworkScript));
            Engine.RegisterScene("TestHTTP", typeof(TestHTTP));
            Engine.RegisterScene("TestIAP", typeof(TestIAP));
            Engine.RegisterScene("TestComponents", typeof(Test), typeof(TestBuyAvatar), typeof(TestCharacter), typeof(TestDailyLogin),
                typeof(TestMail), typeof(TestRecharge), typeof(TestResult), typeof(TestUnit));
            Engine.RegisterScene("ReporterGUI", typeof(ReporterGUI), typeof(NetworkTest));
            Engine.RegisterScene("BoatPrototype", typeof(BoatController), typeof(CameraFollow));
            // The line drawer under the main camera, handing its strokes to the trampoline
            // competition it was made for, which waits (testing mode) and so ignores them.
            Engine.RegisterScene("ProtoLineDrawer", typeof(ProtoLineDrawer), typeof(SceneCamera), typeof(TrampolineTournamentManager));
            Engine.RegisterScene("FPSController", typeof(FPSController));
            Engine.RegisterScene("Rotate", typeof(Rotate));
            Engine.RegisterScene("ScrollUV", typeof(ScrollUV));
            Engine.RegisterScene("SelfDestruct", typeof(SelfDestruct));

            // ReporterGUI draws the Reporter on its own object (beside NetworkTest, which logs on
            // Space); the line drawer draws with the LineRenderer on its own object.
            Func<Type, IEnumerable<Type>> companions = Engine.SceneCompanions;
            Engine.SceneCompanions = type => type == typeof(ReporterGUI) ? new[] { typeof(Reporter) }
                : type == typeof(ProtoLineDrawer) ? new[] { typeof(LineRenderer) }
                : companions != null ? companions(type) : Type.EmptyTypes;

            Engine.SceneFieldValue = SceneFieldValue;
        }

        private static object SceneFieldValue(string scene, FieldInfo field)
        {
            if (scene == "ApplicationController" || scene == OfflineApplicationController)
            {
                // The harness tests its menu and game references for null: the scene sets only the
                // ones it holds, and its game waits for the harness (testing mode).
                if (field.DeclaringType == typeof(ApplicationController) && (typeof(BaseGameController).IsAssignableFrom(field.FieldType) || field.FieldType == typeof(JalnoVik.UI.MainMenu.MainMenuSceneController)))
                    return ApplicationControllerScene.Contains(field.FieldType) ? Engine.SceneFills : null;
                if (field.DeclaringType == typeof(BaseGameController) && field.Name == "isTesting")
                    return true;
                if (field.DeclaringType == typeof(ApplicationController) && field.Name == "isOffline")
                    return scene == OfflineApplicationController;
            }
            if (scene == "ProtoLineDrawer" && field.DeclaringType == typeof(BaseGameController) && field.Name == "isTesting")
                return true;
            if (scene == "BoatPrototype")
            {
                object value;
                if (field.DeclaringType == typeof(BoatController) && BoatSettings.TryGetValue(field.Name, out value))
                    return value;
                if (field.DeclaringType == typeof(CameraFollow) && field.Name == "target")
                    return UnityEngine.Object.FindObjectOfType<BoatController>().transform;
                // The camera closes an eighth of its distance to the boat each frame.
                if (field.DeclaringType == typeof(CameraFollow) && field.Name == "smoothSpeed")
                    return 0.125f;
            }
            return Engine.SceneFills;
        }
    }
}

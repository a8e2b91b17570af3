using System;
using System.Collections.Generic;
using System.Reflection;
using CyroNix.UI;
using CyroNix.UI.Canvas;
using JalnoVik.Competition.Soccer;
using JalnoVik.Game;
using JalnoVik.Training.Rowing;
using JalnoVik.Training.Soccer;
using JalnoVik.Training.SynchronizeSwimming;
using JalnoVik.Training.Trampoline;
using UnityEngine;
using RowingCompetition = JalnoVik.Competition.Rowing.RowingCompetition;

namespace JalnoVik.Host
{
    /// <summary>
    /// What the scene files of the Rowing, Football, Synchronized Swimming and Trampoline games (and
    /// the result, countdown and combo parts every game holds) set where it differs from the usual
    /// filling: their lists of prefabs and art.
    /// </summary>
    public static class MiniGameScenes
    {
        /// <summary>Prefab and part lists the code reaches by index ("ComponentType.field").</summary>
        private static readonly Dictionary<string, int> ListLengths = new Dictionary<string, int>
        {
            { "RowingArena.arenaPrefabs", 1 },
            { "TrampolineArena.arenaPrefabs", 1 },
            { "SyncSwimmingCompetition.swimmingStyleRenderers", 7 },
            { "GameMissionTracker.medallionIcon", 3 },
            { "PlayerResultPanel.levelUpObject", 2 },
        };

        /// <summary>Art lists the code reaches by index: digits 0-9 unless named here.</summary>
        private static readonly Dictionary<string, int> SpriteListLengths = new Dictionary<string, int>
        {
            { "GameCountdown.countdownSprite", 4 },
            { "RowingTrainingManager.accSprites", 5 },
            { "SyncSwimmingCompetition.symbolSprite", 5 },
            { "SyncSwimmingCompetition.symbolSpriteWrong", 5 },
            { "SyncSwimmingCompetition.accuracyTextSprite", 5 },
        };

        /// <summary>Numbers the scene files set in the games' fields ("ComponentType.field").</summary>
        private static readonly Dictionary<string, object> Settings = new Dictionary<string, object>
        {
            { "RowingTrainingManager.rangeThreshold", 1.5f },
            // Ten pieces of river (590 units) every 20 s, more than the boat rows in that time.
            { "RowingArena.spawnDelay", 20f },
            { "FootballTraining.spawnDelay", 1.5f },
            { "FootballTraining.playerRotationLimit", 15f },
            { "FootballCompetition.maxStage", 11 },
            // A batch of arena every 20 s, more than the jumper crosses in that time.
            { "TrampolineArena.spawnDelay", 20f },
            { "TrampolineTrainingManager.sensitivity", 0.02f },
            { "TrampolineTrainingManager.speedThreshold", 400f },
            { "TrampolineTrainingManager.maxJumpPower", 700f },
            // Lines, then More Than, Less Than and Check, then N, Z and D.
            { "TrampolineTournamentManager.initialGestureScore", new[] { 30, 30, 30, 50, 50, 50, 80, 80, 80 } },
        };

        private static Sprite BlankSprite(string name)
        {
            Texture2D blank = new Texture2D(1, 1);
            blank.name = name;
            return Sprite.Create(blank, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        }

        /// <summary>A prefab: an object under the scene's inactive holder of prefabs, holding
        /// these components, each of their empty references set as its prefab file sets them (a
        /// component of the prefab itself, or a part of its own).</summary>
        private static GameObject Prefab(string name, params Type[] components)
        {
            GameObject holder = GameObject.Find("Prefabs");
            if (holder == null)
            {
                holder = new GameObject("Prefabs");
                holder.SetActive(false);
            }
            GameObject prefab = new GameObject(name);
            prefab.transform.parent = holder.transform;
            foreach (Type type in components)
                prefab.AddComponent(type);
            foreach (MonoBehaviour script in prefab.GetComponents<MonoBehaviour>())
            {
                for (Type t = script.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) continue;
                        if (field.GetValue(script) != null && !field.GetValue(script).Equals(null)) continue;
                        object value = null;
                        if (field.FieldType == typeof(Sprite))
                            value = BlankSprite(field.Name);
                        else if (field.FieldType == typeof(GameObject))
                            value = Part(prefab, field.Name);
                        else if (typeof(Component).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract)
                            value = prefab.GetComponent(field.FieldType) ?? Part(prefab, field.Name).AddComponent(field.FieldType);
                        if (value != null)
                            field.SetValue(script, value);
                    }
                }
            }
            return prefab;
        }

        private static GameObject Part(GameObject owner, string name)
        {
            GameObject part = new GameObject(name);
            part.transform.parent = owner.transform;
            return part;
        }

        private static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }

        /// <summary>The rowing training's notes: normal, combination, hold and free-tap.</summary>
        private static GameObject[] RowingNotes()
        {
            return new[]
            {
                Prefab("NormalNode", typeof(SpriteRenderer), typeof(NodeScript), typeof(NormalNode)),
                Prefab("CombinationNode", typeof(SpriteRenderer), typeof(NodeScript), typeof(CombinationNode)),
                HoldNote(),
                Prefab("FreeTapNode", typeof(SpriteRenderer), typeof(NodeScript), typeof(FreeTapNode)),
            };
        }

        /// <summary>A hold note: head, tail and the line between them, drawn by the line's child.</summary>
        private static GameObject HoldNote()
        {
            GameObject note = Prefab("HoldNode", typeof(SpriteRenderer), typeof(NodeScript), typeof(HoldNode));
            Part(note.transform.Find("connectingLine").gameObject, "line").AddComponent<SpriteRenderer>();
            note.transform.Find("tail").gameObject.AddComponent<SpriteRenderer>();
            return note;
        }

        /// <summary>The rowing competition's boat: the competition's own object (it moves itself and
        /// holds the paddler), placed at the course's start facing down the river (yaw 180), where
        /// the distance score is measured from.</summary>
        private static Transform RowingBoat()
        {
            Transform boat = UnityEngine.Object.FindObjectOfType<RowingCompetition>().transform;
            boat.position = new Vector3(-86.67f, -0.2f, 1996f);
            boat.eulerAngles = new Vector3(0f, 180f, 0f);
            return boat;
        }

        /// <summary>The football training's thrown balls or hazards: the object with its trail as
        /// the first child.</summary>
        private static GameObject[] ThrownObjects(string name, int count)
        {
            GameObject[] thrown = new GameObject[count];
            for (int i = 0; i < count; i++)
            {
                GameObject trail = new GameObject("trail");
                thrown[i] = Prefab(name + i, typeof(Rigidbody), typeof(BoxCollider), typeof(MeshRenderer), typeof(ObjectController));
                trail.transform.parent = thrown[i].transform;
                trail.AddComponent<TrailRenderer>();
            }
            return thrown;
        }

        /// <summary>The football competition's layer of its UI camera and swipe pad.</summary>
        private const int FootballUiLayer = 5;

        /// <summary>The football competition's pitch: the dribbler ("MINIGAME MANAGER") on the
        /// kick-off spot with the spots its ball rolls to when tackled and comes back from, the goal
        /// spot, and the ball ("SoccerBall/Ball") on the object that follows the dribbler.</summary>
        private static FootballBallScript FootballPitch()
        {
            FootballCompetition dribbler = UnityEngine.Object.FindObjectOfType<FootballCompetition>();
            dribbler.gameObject.name = "MINIGAME MANAGER";
            dribbler.transform.position = new Vector3(22.5f, 0f, -148f);
            Part(dribbler.gameObject, "Moving Spot Dummy").transform.localPosition = new Vector3(3f, 0f, 4f);
            Part(dribbler.gameObject, "Return Spot Dummy").transform.localPosition = new Vector3(0f, 0f, 0.8f);
            Part(new GameObject("Game Component"), "Goal Spot Dummy").transform.position = new Vector3(22.5f, 0.6f, 34f);

            GameObject follower = UnityEngine.Object.FindObjectOfType<FootballBallFollow>().gameObject;
            follower.name = "SoccerBall";
            follower.transform.position = new Vector3(22.5f, 0.25f, -148.3f);
            GameObject ball = Part(follower, "Ball");
            ball.transform.localPosition = new Vector3(0f, 0f, 0.8f);
            ball.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.4f);
            return ball.AddComponent<FootballBallScript>();
        }

        /// <summary>The football competition's swipe pad: a button over the whole screen of the
        /// scene's UI camera, telling its press and release.</summary>
        private static GameObject FootballSwipePad()
        {
            GameObject camera = UnityEngine.Object.FindObjectOfType<CanvasTouchHandler>().gameObject;
            camera.layer = FootballUiLayer;
            GameObject pad = Part(camera, "swipeController");
            pad.layer = FootballUiLayer;
            pad.transform.localPosition = new Vector3(0f, 0f, 10f);
            pad.AddComponent<BoxCollider>().size = new Vector3(12f, 12f, 1f);
            ButtonHandler button = pad.AddComponent<ButtonHandler>();
            Set(button, "eventName", "SwipeControlEvent");
            Set(button, "broadcastDownEvent", true);
            Set(button, "broadcastUpEvent", true);
            Set(button, "isChangeSize", false);
            return pad;
        }

        /// <summary>The football competition's goal score: three digits.</summary>
        private static GameObject FootballScore()
        {
            GameObject score = Prefab("score");
            foreach (string digit in new[] { "hundreds", "tens", "ones" })
                Part(score, digit).AddComponent<SpriteRenderer>();
            return score;
        }

        /// <summary>The trampoline training's trampolines: a wide bed (collider) that scores the
        /// landing on it.</summary>
        private static GameObject[] Trampolines()
        {
            GameObject[] trampolines = new GameObject[3];
            for (int i = 0; i < trampolines.Length; i++)
            {
                trampolines[i] = Prefab("trampoline" + i, typeof(Animation), typeof(TrampolineBounce));
                trampolines[i].AddComponent<BoxCollider>().size = new Vector3(10f, 3f, 10f);
            }
            return trampolines;
        }

        /// <summary>The trampoline jumper: it stands above the beds with its collider and body.</summary>
        private static GameObject TrampolinePlayer()
        {
            GameObject player = new GameObject("playerObject");
            player.transform.position = new Vector3(0f, 0.5f, 0f);
            player.AddComponent<BoxCollider>();
            player.AddComponent<Rigidbody>().isKinematic = true;
            return player;
        }

        /// <summary>The trampolines' parent, which tells them the game they score in.</summary>
        private static Transform TrampolineContainer()
        {
            GameObject container = new GameObject("trampolineContainer");
            TrampolineContainer script = container.AddComponent<TrampolineContainer>();
            typeof(TrampolineContainer).GetField("gameManager", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, UnityEngine.Object.FindObjectOfType<TrampolineTrainingManager>());
            return container.transform;
        }

        /// <summary>The trampoline competition's list of the nine gestures, each with its hidden
        /// bonus marker as the first child.</summary>
        private static GameObject TrampolineGestureList()
        {
            GameObject list = new GameObject("gestureListParent");
            for (int i = 0; i < 9; i++)
                Part(Part(list, "gesture" + i), "bonus").SetActive(false);
            return list;
        }

        public static void Register()
        {
            Func<string, int> listLength = Engine.SceneListLength;
            Engine.SceneListLength = path =>
            {
                int length;
                if (ListLengths.TryGetValue(path, out length)) return length;
                return listLength != null ? listLength(path) : 0;
            };

            // The experience and money display is a part of the result panel (and of the auto
            // mission's popup), shown and hidden with it.
            Func<Type, bool> share = Engine.ShareInScene;
            Engine.ShareInScene = type => type != typeof(PlayerResultPanel) && (share == null || share(type));

            Func<string, FieldInfo, object> fieldValue = Engine.SceneFieldValue;
            Engine.SceneFieldValue = (scene, field) =>
            {
                string name = field.DeclaringType.Name + "." + field.Name;
                object setting;
                if (Settings.TryGetValue(name, out setting))
                    return setting;
                if (name == "RowingTrainingManager.nodeType")
                    return RowingNotes();
                if (name == "RowingScoreManager.target" || name == "RowingCamera.target")
                    return RowingBoat();
                // The course's obstacles lie in the scene, not on the boat that moves past them.
                if (name == "RowingLevelManager.levelContainer")
                    return new GameObject("levelContainer");
                if (name == "FootballTraining.thrownBall")
                    return ThrownObjects("ball", 3);
                if (name == "FootballTraining.thrownHazard")
                    return ThrownObjects("hazard", 3);
                if (name == "FootballTraining.laneColor")
                    return new[] { Color.red, Color.yellow, Color.green, new Color(0f, 1f, 1f), Color.blue };
                if (scene == "FootballCompetition" && name == "FootballCompetition.soccerBall")
                    return FootballPitch();
                if (scene == "FootballCompetition" && name == "FootballCompetition.swipeController")
                    return FootballSwipePad();
                if (scene == "FootballCompetition" && name == "FootballCompetition.scorePrefab")
                    return FootballScore();
                if (scene == "FootballCompetition" && name == "CanvasTouchHandler.layerMask")
                    return (LayerMask)(1 << FootballUiLayer);
                if (name == "SyncSwimmingTraining.swimmerPrefab")
                    return Prefab("Swimmer", typeof(BoxCollider), typeof(SwimmerScript));
                if (name == "TrampolineTrainingManager.trampolinePrefab")
                    return Trampolines();
                if (name == "TrampolineTrainingManager.playerObject")
                    return TrampolinePlayer();
                if (name == "TrampolineTrainingManager.trampolineContainer")
                    return TrampolineContainer();
                if (name == "TrampolineTournamentManager.gestureListParent")
                    return TrampolineGestureList();
                string area = field.DeclaringType.Namespace ?? string.Empty;
                if (field.FieldType == typeof(Sprite[]) && (area == "JalnoVik.Game" || area.StartsWith("JalnoVik.Training") || area.StartsWith("JalnoVik.Competition")))
                {
                    int length;
                    if (!SpriteListLengths.TryGetValue(field.DeclaringType.Name + "." + field.Name, out length)) length = 10;
                    Sprite[] sprites = new Sprite[length];
                    for (int i = 0; i < length; i++)
                        sprites[i] = BlankSprite(field.Name + i);
                    return sprites;
                }
                return fieldValue != null ? fieldValue(scene, field) : Engine.SceneFills;
            };
        }
    }
}

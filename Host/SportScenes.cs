using System.Collections.Generic;
using System.Reflection;
using System;
using CyroNix.UI.Canvas;
using CyroNix.UI;
using JalnoVik.Competition.Badminton;
using JalnoVik.Competition.HighJump;
using JalnoVik.Competition.PencakSilat;
using JalnoVik.Competition.Soccer;
using JalnoVik.Game;
using JalnoVik.Training.Archery;
using JalnoVik.Training.Badminton;
using JalnoVik.Training.PencakSilat;
using JalnoVik.Training.Rowing;
using JalnoVik.Training.Soccer;
using JalnoVik.Training.SynchronizeSwimming;
using JalnoVik.Training.Trampoline;
using UnityEngine;
using RowingCompetition = JalnoVik.Competition.Rowing.RowingCompetition;

namespace JalnoVik.Host
{
    /// <summary>
    /// What the scene files of the mini-games (and the result, countdown and combo parts every
    /// game holds) set where it differs from the usual filling: their lists of parts, prefabs and
    /// art, the numbers they set, the archery target's stand, the badminton patterns and court,
    /// the pencak silat input patterns and fighters, the high jump's run-up, the rowing notes and
    /// boat, the football pitch, the swimmers and the trampolines. Prefabs wait under an inactive
    /// holder, as assets that the code copies (their own scripts run only in the copies).
    /// </summary>
    public static class SportScenes
    {
        /// <summary>Prefab and part lists the code reaches by index ("ComponentType.field").</summary>
        private static readonly Dictionary<string, int> ListLengths = new Dictionary<string, int>
        {
            { "RowingArena.arenaPrefabs", 1 },
            { "TrampolineArena.arenaPrefabs", 1 },
            { "SyncSwimmingCompetition.swimmingStyleRenderers", 7 },
            { "GameMissionTracker.medallionIcon", 3 },
            { "PlayerResultPanel.levelUpObject", 2 },
            { "Blinking.blinkParticle", 2 },
            { "PoleVaultBoxManager.listOfBox", 4 },
            { "PoleVaultTrainingGame.environments", 2 },
            { "PoleVaultTournament.leftFootIndicator", 2 },
            { "PoleVaultTournament.rightFootIndicator", 2 },
            { "BadmintonCompetitionUI.playerAttackIndicator", 3 },
            { "BadmintonCompetitionUI.enemyAttackIndicator", 3 },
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
            // Training: an enemy every 2.5 to 3.75 s at first; every 15 s a stronger kind joins
            // and enemies come a fifth sooner.
            { "PencakSilatTrainingManager.enemySpawnDelay", 2.5f },
            { "PencakSilatTrainingManager.enemySpawnMultiplier", 0.8f },
            { "PencakSilatTrainingManager.difficultyDelay", 15f },
            { "PencakSilatTrainingManager.difficultyMultiplier", 1f },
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

        /// <summary>The layer of a game's UI camera and its touch pads (football, archery training).</summary>
        private const int UiLayer = 5;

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
            camera.layer = UiLayer;
            GameObject pad = ScreenPad(camera, "swipeController", "SwipeControlEvent", new Vector3(0f, 0f, 10f), new Vector3(12f, 12f, 1f));
            Device.SetSerialized(pad.GetComponent<ButtonHandler>(), "broadcastUpEvent", true);
            return pad;
        }

        /// <summary>A button on the UI layer covering the screen of the camera it hangs under,
        /// telling where the finger goes down.</summary>
        private static GameObject ScreenPad(GameObject camera, string name, string eventName, Vector3 position, Vector3 size)
        {
            GameObject pad = Part(camera, name);
            pad.layer = UiLayer;
            pad.transform.localPosition = position;
            pad.AddComponent<BoxCollider>().size = size;
            ButtonHandler button = pad.AddComponent<ButtonHandler>();
            Device.SetSerialized(button, "eventName", eventName);
            Device.SetSerialized(button, "broadcastDownEvent", true);
            Device.SetSerialized(button, "isChangeSize", false);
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

        /// <summary>Badminton training: three patterns of twelve seconds, each throwing more and
        /// faster shuttles.</summary>
        private static List<BadmintonPattern> BadmintonPatterns()
        {
            return new List<BadmintonPattern>
            {
                new BadmintonPattern { spawnNumber = 4, intervalTime = 2.5f, patternTime = 12f, ballSpeed = 1f },
                new BadmintonPattern { spawnNumber = 6, intervalTime = 1.8f, patternTime = 12f, ballSpeed = 1.2f },
                new BadmintonPattern { spawnNumber = 8, intervalTime = 1.3f, patternTime = 12f, ballSpeed = 1.4f },
            };
        }

        /// <summary>The high jump track: the run-up along +x to the curve at x 10, the take-off
        /// mark a quarter circle further on the curve (radius 4, turning towards -z as the
        /// athlete does), and the landing on the mat beyond the bar.</summary>
        private static readonly Dictionary<string, object> HighJumpTrack = new Dictionary<string, object>
        {
            { "targetPosition", new Vector3(10f, 0f, 0f) },
            { "jumpPos", new Vector3(14f, 0f, -4f) },
            { "endPosition", new Vector3(17f, 0f, -7f) },
            { "jumpSpeed", 1f },
            { "trajectoryHeight", 2f },
        };

        private static T Part<T>(GameObject owner, string name) where T : Component
        {
            GameObject part = new GameObject(name);
            part.transform.parent = owner.transform;
            return part.AddComponent<T>();
        }

        private static GameObject Child(Transform owner, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.parent = owner;
            return child;
        }

        /// <summary>A button of an input pattern that tells its event of the finger going down
        /// (and of its moves).</summary>
        private static ButtonHandler PatternButton(GameObject owner, string name, string eventName, bool moves)
        {
            ButtonHandler button = Part<ButtonHandler>(owner, name);
            Device.SetSerialized(button, "eventName", eventName);
            Device.SetSerialized(button, "broadcastDownEvent", true);
            Device.SetSerialized(button, "broadcastMoveEvent", moves);
            return button;
        }

        private static BoxCollider Box(GameObject owner, Vector3 center, Vector3 size, bool trigger)
        {
            BoxCollider box = owner.AddComponent<BoxCollider>();
            box.center = center;
            box.size = size;
            box.isTrigger = trigger;
            return box;
        }

        /// <summary>A camera looking from that place and angle, tagged MainCamera so clicks and
        /// touches go through it.</summary>
        private static Camera MainCamera(Transform owner, Vector3 position, Vector3 angles, float size)
        {
            GameObject view = Child(owner, "Main Camera");
            view.tag = "MainCamera";
            view.transform.localPosition = position;
            view.transform.localEulerAngles = angles;
            Camera camera = view.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = size;
            return camera;
        }

        /// <summary>The archery training target: the face (collider) with its stand as the first
        /// child and its two score digits, shown when hit.</summary>
        private static GameObject ArcheryTargetPrefab()
        {
            GameObject target = Prefab("target");
            new GameObject("stand").transform.parent = target.transform;
            target.AddComponent<BoxCollider>();
            ArcheryTarget face = target.AddComponent<ArcheryTarget>();
            GameObject score = Part(target, "scoreParent");
            score.SetActive(false);
            Device.SetSerialized(face, "scoreParent", score);
            Device.SetSerialized(face, "tens", Part<SpriteRenderer>(score, "tens"));
            Device.SetSerialized(face, "ones", Part<SpriteRenderer>(score, "ones"));
            Sprite[] digits = new Sprite[10];
            for (int i = 0; i < digits.Length; i++)
                digits[i] = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            Device.SetSerialized(face, "digitSprite", digits);
            return target;
        }

        /// <summary>The archery training arrow: it flies by itself, with its hit effect.</summary>
        private static GameObject ArcheryArrowPrefab()
        {
            GameObject arrow = Prefab("arrow", typeof(ArrowScript));
            Device.SetSerialized(arrow.GetComponent<ArrowScript>(), "speed", 30f);
            return arrow;
        }

        /// <summary>The archery training's shoot control: a button over the whole screen of the
        /// scene's UI camera, telling where the finger goes down. The camera, behind the arrows'
        /// flight, shows the range as the game aims (a touch at (x, y) aims 20 ahead of the bow at
        /// ((x / width - 0.5) * 62, (y / height - 0.5) * 35)), so a touch where a target shows
        /// aims at it.</summary>
        private static LayerMask ArcheryShootPad()
        {
            GameObject view = UnityEngine.Object.FindObjectOfType<CanvasTouchHandler>().gameObject;
            view.layer = UiLayer;
            view.tag = "MainCamera";
            view.transform.position = new Vector3(0f, -0.6f, -30f);
            Camera camera = view.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 7f;
            camera.aspect = 62f / 35f;
            ScreenPad(view, "ShootController", "ShootControllerEvent", new Vector3(0f, 0f, 1f), new Vector3(26f, 15f, 0.1f));
            return (LayerMask)(1 << UiLayer);
        }

        /// <summary>The badminton training shuttle: the ball object, its model with a renderer,
        /// and the trail.</summary>
        private static Ball ShuttlePrefab()
        {
            GameObject ball = Prefab("ball");
            GameObject shuttle = new GameObject("shuttle");
            shuttle.transform.parent = ball.transform;
            Part<MeshRenderer>(shuttle, "model");
            Ball script = ball.AddComponent<Ball>();
            script.trailRenderer = ball.AddComponent<TrailRenderer>();
            return script;
        }

        /// <summary>The pencak silat training fighters, weakest first: hit points, attack delay
        /// and cooldown, score, and the costume they wear. Each holds its body and, wider, its
        /// kicking reach as colliders of its own, which the player's lunge and its kick meet.</summary>
        private static GameObject[] PencakSilatEnemies()
        {
            GameObject[] enemies = new GameObject[3];
            for (int i = 0; i < enemies.Length; i++)
            {
                GameObject enemy = Prefab("enemyPrefab" + i);
                EnemyScript script = enemy.AddComponent<EnemyScript>();
                Device.SetSerialized(script, "collider1", Box(enemy, new Vector3(0f, 1f, 0f), new Vector3(1f, 2f, 1f), true));
                Device.SetSerialized(script, "collider2", Box(enemy, new Vector3(0f, 1f, 0.75f), new Vector3(1f, 2f, 2.5f), true));
                Device.SetSerialized(script, "hp", i + 1);
                Device.SetSerialized(script, "attackDelay", 0.5f);
                Device.SetSerialized(script, "attackCooldown", 1.5f - 0.25f * i);
                Device.SetSerialized(script, "score", 100f * (i + 1));
                Device.SetSerialized(script, "headCostumeID", "HEA000" + (i + 1));
                Device.SetSerialized(script, "bodyCostumeID", "BOD000" + (i + 1));
                Device.SetSerialized(script, "pantsCostumeID", "PAN000" + (i + 1));
                // The two stronger fighters dodge a hit that does not fell them: the second is
                // pushed back guarding, the third blinks past the player and turns.
                EnemyBehaviourBase behaviour = null;
                if (i == 1)
                    behaviour = enemy.AddComponent<Durable>();
                else if (i == 2)
                {
                    behaviour = enemy.AddComponent<Blinking>();
                    Device.SetSerialized(behaviour, "blinkParticle", new[] { Prefab("blinkAwayParticle"), Prefab("blinkTowardsParticle") });
                }
                if (behaviour != null)
                {
                    Device.SetSerialized(behaviour, "enemyScript", script);
                    Device.SetSerialized(script, "enemyBehaviour", behaviour);
                }
                enemies[i] = enemy;
            }
            return enemies;
        }

        /// <summary>The pencak silat training player: a body (collider, with a kinematic body)
        /// as deep as the lanes the enemies run in, that lunges at enemies up to 6 units away
        /// along the line, its hit effect and its miss text.</summary>
        private static PencakSilatPlayerController PencakSilatTrainee()
        {
            PencakSilatTrainingManager manager = UnityEngine.Object.FindObjectOfType<PencakSilatTrainingManager>();
            GameObject player = Child(manager.transform, "playerScript");
            Box(player, new Vector3(0f, 1f, 0f), new Vector3(1f, 2f, 5f), true);
            player.AddComponent<Rigidbody>().isKinematic = true;
            PencakSilatPlayerController script = player.AddComponent<PencakSilatPlayerController>();
            Device.SetSerialized(script, "gameManager", manager);
            script.particleEffectContainer = Child(player.transform, "particleEffectContainer");
            Device.SetSerialized(script, "hitEffect", Prefab("hitEffect"));
            Device.SetSerialized(script, "missText", Prefab("missText"));
            Device.SetSerialized(script, "attackRange", 6f);
            Device.SetSerialized(script, "skillDuration", 5f);
            return script;
        }

        /// <summary>The pencak silat training's own parts (texts, icon, tutorial, countdown, combo)
        /// hang under the player rather than under the manager, as the scene lays its screen out
        /// apart from the fight: the manager's children are its enemies and the player.</summary>
        private static void PencakSilatTrainingLayout()
        {
            PencakSilatTrainingManager manager = UnityEngine.Object.FindObjectOfType<PencakSilatTrainingManager>();
            Transform player = manager.playerScript.transform;
            foreach (Transform part in manager.transform)
            {
                if (part != player)
                    part.SetParent(player, false);
            }
        }

        /// <summary>The pencak silat competition's input patterns, by inputObject's slots (right
        /// trick, kick, punch, left trick, call, parry): ten alternate taps on the left and right
        /// buttons, three swipes along arrows, fourteen taps on a shrinking sphere, taps on 4 to
        /// 9 of 15 dots, the call (no pattern), and a parry node clicked when its ring reaches full
        /// size (it grows from a fifth of it). Their buttons tell their events of the finger going
        /// down.</summary>
        private static GameObject[] PencakSilatPatterns()
        {
            GameObject alternate = Prefab("AlternateTapInput");
            AlternateTapInput alternateScript = alternate.AddComponent<AlternateTapInput>();
            Device.SetSerialized(alternateScript, "leftSprite", new[] { Part<SpriteRenderer>(alternate, "leftSprite0"), Part<SpriteRenderer>(alternate, "leftSprite1") });
            Device.SetSerialized(alternateScript, "rightSprite", new[] { Part<SpriteRenderer>(alternate, "rightSprite0"), Part<SpriteRenderer>(alternate, "rightSprite1") });
            PatternButton(alternate, "Left Button Collider", "AlternateTapEvent", false);
            PatternButton(alternate, "Right Button Collider", "AlternateTapEvent", false);

            GameObject swipe = Prefab("SwipeInput");
            SwipeInput swipeScript = swipe.AddComponent<SwipeInput>();
            GameObject[] arrows = new GameObject[3];
            for (int i = 0; i < arrows.Length; i++)
            {
                arrows[i] = Part<SpriteRenderer>(swipe, "arrowParent" + i).gameObject;
                Part<SpriteRenderer>(arrows[i], "glow").gameObject.SetActive(i == 0);
            }
            Device.SetSerialized(swipeScript, "arrowParent", arrows);
            Device.SetSerialized(swipeScript, "tapEffect", Prefab("swipeEffect"));
            PatternButton(swipe, "SwipeArea", "SwipeInputEvent", true);

            GameObject repeated = Prefab("RepeatedTapInput");
            RepeatedTapInput repeatedScript = repeated.AddComponent<RepeatedTapInput>();
            Device.SetSerialized(repeatedScript, "scalingSphere", Part<SpriteRenderer>(repeated, "scalingSphere").gameObject);
            PatternButton(repeated, "Sphere", "RepeatedTapInputEvent", false);

            GameObject single = Prefab("SingleTapInput");
            SingleTapInput singleScript = single.AddComponent<SingleTapInput>();
            for (int i = 0; i < 15; i++)
            {
                GameObject dot = Part<SpriteRenderer>(single, "dot" + i).gameObject;
                PatternButton(dot, "Dot", "SingleTapEvent", false);
                dot.SetActive(false);
            }
            Device.SetSerialized(singleScript, "tapEffect", Prefab("tapEffect"));

            GameObject parry = Prefab("WaitingInput");
            Box(parry, Vector3.zero, new Vector3(1.5f, 1.5f, 1f), false);
            WaitingInput parryScript = parry.AddComponent<WaitingInput>();
            Device.SetSerialized(parryScript, "initialSphere", Part<SpriteRenderer>(parry, "initialSphere").gameObject);
            GameObject ring = Part<SpriteRenderer>(parry, "indicatorSphere").gameObject;
            ring.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
            Device.SetSerialized(parryScript, "indicatorSphere", ring);
            GameObject glow = Part<SpriteRenderer>(parry, "glowEffect").gameObject;
            glow.SetActive(false);
            Device.SetSerialized(parryScript, "glowEffect", glow);
            Device.SetSerialized(parryScript, "tapEffect", Prefab("parryEffect"));

            return new[] { alternate, swipe, repeated, single, Prefab("CallInput"), parry };
        }

        /// <summary>The pencak silat competition's finishing blow: three markers sliding across
        /// a bar, stopped by a click on the bar (a collider behind the parry nodes).</summary>
        private static FinishingBlow PencakSilatFinishingBlow()
        {
            PencakSilatTournament game = UnityEngine.Object.FindObjectOfType<PencakSilatTournament>();
            GameObject blow = Child(game.transform, "FinishingBlow");
            blow.transform.localPosition = new Vector3(0f, 0f, 1f);
            Box(blow, Vector3.zero, new Vector3(16f, 3f, 0.2f), false);
            FinishingBlow script = blow.AddComponent<FinishingBlow>();
            GameObject bar = Part<SpriteRenderer>(blow, "parentObject").gameObject;
            bar.SetActive(false);
            Device.SetSerialized(script, "gameManager", game);
            Device.SetSerialized(script, "parentObject", bar);
            Transform[] markers = new Transform[3];
            for (int i = 0; i < markers.Length; i++)
                markers[i] = Part<SpriteRenderer>(bar, "slidingMarker" + i).transform;
            Device.SetSerialized(script, "slidingMarker", markers);
            return script;
        }

        /// <summary>The pencak silat competition's screen: the scene's camera stands 10 in front
        /// of the fight, and the fight's own parts (bars, texts, fighters, tutorial, countdown,
        /// finishing blow) hang under it rather than under the game, whose children are the
        /// input patterns it clears after each.</summary>
        private static void PencakSilatScreen()
        {
            PencakSilatTournament game = UnityEngine.Object.FindObjectOfType<PencakSilatTournament>();
            Transform screen = UnityEngine.Object.FindObjectOfType<SceneCamera>().transform;
            screen.position = new Vector3(0f, 0f, -10f);
            foreach (Transform part in game.transform)
                part.SetParent(screen, true);
        }

        private static BadmintonBall badmintonBall;
        private static BadmintonPlayer badmintonPlayer;
        private static BadmintonEnemy badmintonEnemy;

        /// <summary>The badminton competition's court, under the game (its court space): the
        /// shuttle "BBall" (a small trigger with a kinematic body), the lines it is judged by (13.4
        /// by 6.1), the player (actor 0) on the -x half and the rival (actor 1) on the +x half,
        /// each reaching 1.5 around and 3.4 up (a shuttle 2.5 above them can be smashed); the
        /// shuttle waits above the net until the first serve. Then the tap area over the court
        /// with its camera looking down (screen up is +x, towards the rival), and the player's
        /// joystick, on PlayerMoveEvent.</summary>
        private static void BadmintonCourt()
        {
            if (badmintonBall)
                return;
            Transform court = UnityEngine.Object.FindObjectOfType<BadmintonCompetitionGame>().transform;

            GameObject ball = Child(court, "BBall");
            ball.transform.localPosition = new Vector3(0f, 10f, 0f);
            Box(ball, Vector3.zero, new Vector3(0.3f, 0.3f, 0.3f), true);
            ball.AddComponent<Rigidbody>().isKinematic = true;
            badmintonBall = ball.AddComponent<BadmintonBall>();
            badmintonBall.targetPointer = Part<SpriteRenderer>(court.gameObject, "targetPointer").gameObject;
            string[] lines = { "leftBoundary", "rightBoundary", "botBoundary", "topBoundary" };
            Vector3[] places = { new Vector3(-6.7f, 0f, 0f), new Vector3(6.7f, 0f, 0f), new Vector3(0f, 0f, -3.05f), new Vector3(0f, 0f, 3.05f) };
            for (int i = 0; i < lines.Length; i++)
            {
                Transform line = Child(court, lines[i]).transform;
                line.localPosition = places[i];
                Device.SetSerialized(badmintonBall, lines[i], line);
            }
            badmintonBall.hitEffect = Prefab("hitEffect").AddComponent<ParticleSystem>();
            badmintonBall.hitEffectParent = Child(court, "hitEffects");

            GameObject player = Child(court, "player");
            player.transform.localPosition = new Vector3(-3.4f, 0f, 0f);
            Box(player, new Vector3(0f, 1.7f, 0f), new Vector3(3f, 3.4f, 3f), true);
            badmintonPlayer = player.AddComponent<BadmintonPlayer>();
            badmintonPlayer.actorId = 0;
            Device.SetSerialized(badmintonPlayer, "badmintonBall", badmintonBall);
            Device.SetSerialized(badmintonPlayer, "playerTarget", Part<SpriteRenderer>(player, "playerTarget"));

            GameObject enemy = Child(court, "enemy");
            enemy.transform.localPosition = new Vector3(3.4f, 0f, 0f);
            Box(enemy, new Vector3(0f, 1.7f, 0f), new Vector3(3f, 3.4f, 3f), true);
            badmintonEnemy = enemy.AddComponent<BadmintonEnemy>();
            badmintonEnemy.actorId = 1;
            Device.SetSerialized(badmintonEnemy, "badmintonBall", badmintonBall);

            GameObject area = Child(court, "HitArea");
            Box(area, Vector3.zero, new Vector3(16f, 0.02f, 9f), false);
            BadmintonHitDetector detector = area.AddComponent<BadmintonHitDetector>();
            Device.SetSerialized(detector, "cam", MainCamera(court, new Vector3(0f, 20f, 0f), new Vector3(90f, 90f, 0f), 8f));
            Device.SetSerialized(detector, "layerMask", (LayerMask)(1 << area.layer));
            BadmintonPlayerJoystick joystick = Child(court, "Joystick").AddComponent<BadmintonPlayerJoystick>();
            Device.SetSerialized(joystick, "eventName", "PlayerMoveEvent");
            joystick.simulateObject = Child(joystick.transform, "knob").transform;
            Device.SetSerialized(detector, "playerJoystick", joystick);
        }
    

        /// <summary>The parts of the Archery, Badminton, Pencak Silat and high jump scenes that a
        /// field of theirs holds; null for any other field.</summary>
        private static object SportFieldValue(FieldInfo field)
        {
            object value;
            if (field.DeclaringType == typeof(HighJumpPlayer) && HighJumpTrack.TryGetValue(field.Name, out value))
                return value;
            if (field.DeclaringType == typeof(BadmintonTraining) && field.Name == "patternList")
                return BadmintonPatterns();
            if (field.DeclaringType == typeof(ArcheryTraining) && field.Name == "target")
                return ArcheryTargetPrefab();
            if (field.DeclaringType == typeof(ArcheryTraining) && field.Name == "arrow")
                return ArcheryArrowPrefab();
            if (field.DeclaringType == typeof(BadmintonTraining) && field.Name == "ball")
                return ShuttlePrefab();
            if (field.DeclaringType == typeof(PencakSilatTrainingManager) && field.Name == "enemyPrefab")
                return PencakSilatEnemies();
            if (field.DeclaringType == typeof(PencakSilatTrainingManager) && field.Name == "playerScript")
                return PencakSilatTrainee();
            if (field.DeclaringType == typeof(PencakSilatTrainingManager) && field.Name == "gameTimer")
                PencakSilatTrainingLayout();
            if (field.DeclaringType == typeof(PencakSilatTournament) && field.Name == "inputObject")
                return PencakSilatPatterns();
            if (field.DeclaringType == typeof(PencakSilatTournament) && field.Name == "finishingScript")
                return PencakSilatFinishingBlow();
            if (field.DeclaringType == typeof(PencakSilatTournament) && field.Name == "gameTimer")
                PencakSilatScreen();
            if (field.DeclaringType == typeof(BadmintonCompetitionGame) && (field.Name == "player" || field.Name == "enemy" || field.Name == "badmintonBall"))
            {
                BadmintonCourt();
                return field.Name == "player" ? badmintonPlayer : field.Name == "enemy" ? (object)badmintonEnemy : badmintonBall;
            }
            return null;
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
                object setting = SportFieldValue(field);
                if (setting != null || Settings.TryGetValue(name, out setting))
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
                if (scene == "ArcheryTraining" && name == "CanvasTouchHandler.layerMask")
                    return ArcheryShootPad();
                if (scene == "FootballCompetition" && name == "CanvasTouchHandler.layerMask")
                    return (LayerMask)(1 << UiLayer);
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

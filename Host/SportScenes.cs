using System;
using System.Collections.Generic;
using System.Reflection;
using JalnoVik.Competition.HighJump;
using JalnoVik.Competition.PencakSilat;
using JalnoVik.Training.Archery;
using JalnoVik.Training.Badminton;
using JalnoVik.Training.PencakSilat;
using UnityEngine;

namespace JalnoVik.Host
{
    /// <summary>
    /// What the scene files of the Archery, Badminton, Pencak Silat and Pole Vault games set where
    /// it differs from the usual filling: their lists of parts and prefabs, the archery target's
    /// stand, the badminton training's patterns and the high jump's run-up. Prefabs wait under an
    /// inactive holder, as assets that the code copies (their own scripts run only in the copies).
    /// </summary>
    public static class SportScenes
    {
        /// <summary>Part and prefab lists the code reaches by index ("ComponentType.field").</summary>
        private static readonly Dictionary<string, int> ListLengths = new Dictionary<string, int>
        {
            { "AlternateTapInput.leftSprite", 10 },
            { "AlternateTapInput.rightSprite", 10 },
            { "FinishingBlow.slidingMarker", 3 },
            { "SwipeInput.arrowParent", 3 },
            { "Blinking.blinkParticle", 2 },
            { "PoleVaultBoxManager.listOfBox", 4 },
            { "PoleVaultTrainingGame.environments", 2 },
            { "PoleVaultTournament.leftFootIndicator", 2 },
            { "PoleVaultTournament.rightFootIndicator", 2 },
            { "BadmintonCompetitionUI.playerAttackIndicator", 3 },
            { "BadmintonCompetitionUI.enemyAttackIndicator", 3 },
        };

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
        /// mark a quarter circle further, and the landing on the mat beyond the bar.</summary>
        private static readonly Dictionary<string, object> HighJumpTrack = new Dictionary<string, object>
        {
            { "targetPosition", new Vector3(10f, 0f, 0f) },
            { "jumpPos", new Vector3(14f, 0f, 4f) },
            { "endPosition", new Vector3(17f, 0f, 7f) },
            { "jumpSpeed", 1f },
            { "trajectoryHeight", 2f },
        };

        /// <summary>A prefab: an object under the scene's inactive holder of prefabs.</summary>
        private static GameObject Prefab(string name)
        {
            GameObject holder = GameObject.Find("Prefabs");
            if (holder == null)
            {
                holder = new GameObject("Prefabs");
                holder.SetActive(false);
            }
            GameObject prefab = new GameObject(name);
            prefab.transform.parent = holder.transform;
            return prefab;
        }

        private static T Part<T>(GameObject owner, string name) where T : Component
        {
            GameObject part = new GameObject(name);
            part.transform.parent = owner.transform;
            return part.AddComponent<T>();
        }

        private static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }

        /// <summary>The archery training target: the face (collider) with its stand as the first
        /// child and its two score digits.</summary>
        private static GameObject ArcheryTargetPrefab()
        {
            GameObject target = Prefab("target");
            new GameObject("stand").transform.parent = target.transform;
            target.AddComponent<BoxCollider>();
            ArcheryTarget face = target.AddComponent<ArcheryTarget>();
            Set(face, "tens", Part<SpriteRenderer>(target, "tens"));
            Set(face, "ones", Part<SpriteRenderer>(target, "ones"));
            Sprite[] digits = new Sprite[10];
            for (int i = 0; i < digits.Length; i++)
                digits[i] = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            Set(face, "digitSprite", digits);
            return target;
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
        /// and cooldown, score, and the costume they wear.</summary>
        private static GameObject[] PencakSilatEnemies()
        {
            GameObject[] enemies = new GameObject[3];
            for (int i = 0; i < enemies.Length; i++)
            {
                GameObject enemy = Prefab("enemyPrefab" + i);
                EnemyScript script = enemy.AddComponent<EnemyScript>();
                Set(script, "collider1", Part<BoxCollider>(enemy, "body"));
                Set(script, "collider2", Part<BoxCollider>(enemy, "reach"));
                Set(script, "hp", i + 1);
                Set(script, "attackDelay", 0.5f);
                Set(script, "attackCooldown", 1.5f - 0.25f * i);
                Set(script, "score", 100f * (i + 1));
                Set(script, "headCostumeID", "HEA000" + (i + 1));
                Set(script, "bodyCostumeID", "BOD000" + (i + 1));
                Set(script, "pantsCostumeID", "PAN000" + (i + 1));
                enemies[i] = enemy;
            }
            return enemies;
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

            Func<string, FieldInfo, object> fieldValue = Engine.SceneFieldValue;
            Engine.SceneFieldValue = (scene, field) =>
            {
                object value;
                if (field.DeclaringType == typeof(HighJumpPlayer) && HighJumpTrack.TryGetValue(field.Name, out value))
                    return value;
                if (field.DeclaringType == typeof(BadmintonTraining) && field.Name == "patternList")
                    return BadmintonPatterns();
                if (field.DeclaringType == typeof(ArcheryTraining) && field.Name == "target")
                    return ArcheryTargetPrefab();
                if (field.DeclaringType == typeof(BadmintonTraining) && field.Name == "ball")
                    return ShuttlePrefab();
                if (field.DeclaringType == typeof(PencakSilatTrainingManager) && field.Name == "enemyPrefab")
                    return PencakSilatEnemies();
                if (field.DeclaringType == typeof(PencakSilatTournament) && field.Name == "inputObject")
                {
                    // Right, kick, punch, left, call and parry patterns.
                    GameObject[] inputs = new GameObject[6];
                    for (int i = 0; i < inputs.Length; i++)
                        inputs[i] = Prefab("inputObject" + i);
                    return inputs;
                }
                return fieldValue != null ? fieldValue(scene, field) : Engine.SceneFills;
            };
        }
    }
}

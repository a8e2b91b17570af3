/*
 * Runs one round of the pencak silat training: it wires the attack buttons to the player, counts a
 * timer down, spawns enemies on either side of the player at a rate that speeds up, keeps score
 * and combo, and shows the result panel when time runs out or an enemy's kick lands.
 * InitializeGame must run first, registering the button listener and end-game callback and
 * creating the player's character; StartGame then sets finishLoad and gameStart and starts the
 * spawn and difficulty coroutines. Update ticks the timer only while gameStart is true, and
 * panelShown makes sure the result panel is shown once, whichever way gameStart became false.
 * Enemies are parented to this transform, which the player uses to find targets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CyroNix.Utility;
using CyroNix.UI;
using JalnoVik.Character;
using JalnoVik.Data;
using JalnoVik.Game;
using TMPro;

namespace JalnoVik.Training.PencakSilat
{
    public class PencakSilatTrainingManager : BaseGameController
    {
        /// <summary>
        /// Only the first difficulty entries can spawn, so later entries appear as difficulty
        /// rises.
        /// </summary>
        [Header("")]
        [SerializeField]
        private GameObject[] enemyPrefab;
        [SerializeField]
        private GameObject targetedIcon;

        public PencakSilatPlayerController playerScript;

        [Header("")]
        [SerializeField]
        private TextMeshPro scoreText;
        [SerializeField]
        private TextMeshPro timerText;

        /// <summary>
        /// Each difficulty step multiplies the spawn delay by enemySpawnMultiplier and the next
        /// step's wait by difficultyMultiplier; a spawn delay of 2 with multiplier 0.9 becomes 1.8,
        /// then 1.62.
        /// </summary>
        [Header("")]
        [SerializeField]
        private float difficultyDelay;
        [SerializeField]
        private float difficultyMultiplier;
        [SerializeField]
        private float enemySpawnDelay;
        [SerializeField]
        private float enemySpawnMultiplier;

        /// <summary>
        /// Seconds left in the round; set to exactly 0 once it runs out.
        /// </summary>
        [Header("")]
        [SerializeField]
        private float gameTimer = 60.0f;

        private float score;
        private int difficulty;
        private int enemyIndex;
        private bool gameStart;
        private bool finishLoad;
        private bool panelShown;

        /// <summary>
        /// 10% per combo step, clamped to 1–2: comboCount 4 gives 1.4, 15 gives 2, and -1 gives
        /// 0.9, raised to 1.
        /// </summary>
        private float scoreMultiplier
        {
            get
            {
                return Mathf.Clamp(1f + (comboCount * 0.1f), 1f, 2f);
            }
        }

        private List<GameObject> lockedOnTargets = new List<GameObject>();

        //COMBO
        private int comboCount = -1;

        /// <summary>
        /// Once gameStart turns false, for example from GameOver, the else branch shows the result
        /// panel on the next frame.
        /// </summary>
        void Update()
        {
            if (finishLoad)
            {
                if (gameStart)
                    StartTimer();
                else
                {
                    if (!panelShown)
                    {
                        panelShown = true;
                        ShowResultPanel();
                    }
                }
            }
        }

        void OnDestroy()
        {
            Messenger.RemoveListener<ButtonHandler, ButtonState>("PencakSilatAttackEvent", PencakSilatAttackEventHandler);
        }

        void PencakSilatAttackEventHandler(ButtonHandler buttonHandler, ButtonState buttonState)
        {
            // Only button-down events act; the button object's name picks the direction.
            if (buttonState == ButtonState.Down)
            {
                Debug.Log(buttonHandler.name);

                if (buttonHandler.name == "LeftButton")
                    playerScript.Attack("left");
                else if (buttonHandler.name == "RightButton")
                    playerScript.Attack("right");
                else if (buttonHandler.name == "SkillButton")
                    playerScript.Attack("skill");
            }
        }

        void StartTimer()
        {
            gameTimer -= Time.deltaTime;

            if (gameTimer <= 0f)
            {
                if (!panelShown)
                {
                    panelShown = true;
                    gameTimer = 0f;
                    gameStart = false;

                    // Deactivates every child, including enemies still on the field, so they stop
                    // moving and attacking.
                    for (int i = 0; i < this.transform.childCount; i++)
                    {
                        this.transform.GetChild(i).gameObject.SetActive(false);
                    }

                    ShowResultPanel();
                }
            }

            timerText.text = TimeConverter.ConvertSeconds(gameTimer).ToString();
        }

        /// <summary>
        /// Must run before StartGame, since the attack listener and the player's character are set
        /// up here.
        /// </summary>
        public override void InitializeGame()
        {
            Messenger.AddListener<ButtonHandler, ButtonState>("PencakSilatAttackEvent", PencakSilatAttackEventHandler);

            GameManager.SetEndGameCallback(EndGame);

            gameCombo.SetComboSettings(120f);
            playerScript.InitializeCharacter();
            AudioManager.PlayBGM("Archer", true);
            base.InitializeGame();
        }

        public override void StartGame()
        {
            InitializePencakSilatGame();
        }

        void ShowResultPanel()
        {
            AudioManager.StopBGM();
            GameManager.ShowResult((int)score);
        }

        /// <summary>
        /// Reached through the callback set in InitializeGame; returns to the main menu and unloads
        /// this scene.
        /// </summary>
        void EndGame()
        {
            Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenu");
            SceneController.UnloadScene(this.gameObject.scene);
        }

        void InitializePencakSilatGame()
        {
            // timeScale goes back to 1 because the WaitForSeconds delays in both coroutines run on
            // scaled time.
            Time.timeScale = 1.0f;
            finishLoad = true;
            gameStart = true;
            difficulty = 1;
            StartCoroutine(SpawnControl());
            StartCoroutine(IncreaseDifficulty());
        }

        void InstantiateEnemy(Vector3 enemyPosition, Quaternion enemyRotation)
        {
            // The upper bound is exclusive: difficulty 1 always picks prefab 0, and difficulty 3
            // picks 0, 1 or 2.
            enemyIndex = Random.Range(0, difficulty);

            GameObject newEnemy = Instantiate(enemyPrefab[enemyIndex]);
            newEnemy.GetComponent<EnemyScript>().enemyID = enemyIndex;
            newEnemy.transform.position = enemyPosition;
            newEnemy.transform.rotation = enemyRotation;
            // This parenting lets EnemyScript.Start find the manager and the player's Attack find
            // the enemy.
            newEnemy.transform.parent = this.transform;
        }

        public void IncreaseScore(float amount)
        {
            // Example: amount 100 at comboCount 10 adds 100 × (0.01 + 0.02) = 3; from comboCount
            // 100 on, each step adds 0.001 instead of 0.002.
            if (comboCount < 100)
                score += amount * (0.01f + (comboCount * 0.002f));
            else
                score += amount * (0.01f + (comboCount * 0.001f));
            
            scoreText.text = Mathf.Round(score).ToString();
        }

        /// <summary>
        /// amount == -1f <<< MISS >>>
        /// </summary>
        public void ScoreCallback(float scoreAmount)
        {
            // A success raises comboCount before scoring, so 10 points with comboCount going from
            // 3 to 4 add 10 × 1.4 = 14; a miss resets it to -1, so the counter is shown only from
            // the second success in a row.
            if (scoreAmount != -1f)
            {
                comboCount++;
                score += scoreAmount * scoreMultiplier;

                if (comboCount > 0)
                    gameCombo.ShowCombo(comboCount);

                scoreText.text = "" + (int)score;
            }
            else
            {
                comboCount = -1;
                gameCombo.HideCombo();
            }
        }

        /// <summary>
        /// Clearing gameStart stops the timer and lets Update show the result panel; each
        /// EnemyScript found is told to Stop.
        /// </summary>
        public void GameOver()
        {
            gameStart = false;
            playerScript.Dead();

            StartCoroutine(WaitCinematic());

            EnemyScript[] allEnemies = GameObject.FindObjectsOfType<EnemyScript>();
            foreach (EnemyScript eachEnemy in allEnemies)
            {
                eachEnemy.Stop();
            }
        }

        IEnumerator WaitCinematic()
        {
            yield return new WaitForSeconds(3.75f);
        }

        IEnumerator SpawnControl()
        {
            while (playerScript.Alive)
            {
                // Waits a random time between the spawn delay and 1.5 times it.
                yield return new WaitForSeconds(UnityEngine.Random.Range(enemySpawnDelay, enemySpawnDelay * 1.5f));

                if (!playerScript.Alive || !gameStart)
                    yield break;

                // With the player at x < -8 enemies come from the right, facing -x (270°); at x >
                // 8 from the left, facing +x (90°); otherwise a coin flip picks the side, 23–25
                // units away with z within ±2.
                if (playerScript.transform.position.x < -8f)
                    InstantiateEnemy(new Vector3(playerScript.transform.position.x + UnityEngine.Random.Range(23f, 25f), 0f, UnityEngine.Random.Range(-2f, 2f)), Quaternion.Euler(0f, 270f, 0f));
                else if (playerScript.transform.position.x > 8f)
                    InstantiateEnemy(new Vector3(playerScript.transform.position.x - UnityEngine.Random.Range(23f, 25f), 0f, UnityEngine.Random.Range(-2f, 2f)), Quaternion.Euler(0f, 90f, 0f));
                else if (UnityEngine.Random.Range(0f, 100f) > 50f)
                    InstantiateEnemy(new Vector3(playerScript.transform.position.x - UnityEngine.Random.Range(23f, 25f), 0f, UnityEngine.Random.Range(-2f, 2f)), Quaternion.Euler(0f, 90f, 0f));
                else
                    InstantiateEnemy(new Vector3(playerScript.transform.position.x + UnityEngine.Random.Range(23f, 25f), 0f, UnityEngine.Random.Range(-2f, 2f)), Quaternion.Euler(0f, 270f, 0f));
            }
        }

        IEnumerator IncreaseDifficulty()
        {
            // Stops once difficulty reaches enemyPrefab.Length. Since Random.Range's upper bound
            // is exclusive, the last prefab can then spawn.
            while (difficulty < enemyPrefab.Length)
            {
                yield return new WaitForSeconds(difficultyDelay);
                difficulty++;
                // The spawn delay shrinks at each step only if enemySpawnMultiplier is below 1.
                enemySpawnDelay *= enemySpawnMultiplier;
                difficultyDelay *= difficultyMultiplier;

                yield return new WaitForSeconds(1.5f);
            }
        }
    }
}

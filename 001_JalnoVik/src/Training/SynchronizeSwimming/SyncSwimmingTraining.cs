/*
 * Runs a pair-matching minigame in which swimmers spawn on a grid in pairs sharing a style, and
 * the player taps two at a time to score on a match. InitializeGame registers EndGame and sets up
 * the combo display; StartGame resets the level and spawns level 1. SelectSwimmer keeps the
 * pending pick in swimmer1, and RemoveSwimmer counts swimmers out and advances the level. Update
 * ticks the countdown and drives the camera legs that MoveCamera sets up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CyroNix.Utility;

namespace JalnoVik.Training.SynchronizeSwimming
{
    public class SyncSwimmingTraining : Game.BaseGameController
    {
        [Header("")]
        [SerializeField] private GameObject swimmerPrefab;
        [SerializeField] private GameObject selectionCircle;
        [SerializeField] private TextMeshPro scoreText;
        [SerializeField] private TextMeshPro timerText;
        private GameObject tempSwimmer;
        /// <summary>
        /// This is the style pool for the level being spawned, with each style in it twice.
        /// SpawnSwimmers clears it when done, so the next level starts from an empty list.
        /// </summary>
        private List<int> styleList = new List<int>();
        private SwimmerScript swimmer1;
        private SwimmerScript swimmer2;

        // camera movement
        private Vector3 startPoint;
        private Vector3 targetPoint;

        private Vector3 initialSpawnPosition;
        private Vector3 currentSpawnPosition;

        private float startTime;
        private float length;
        private float distanceCovered;
        private float traveledRate;
        private float rowDistance = 3.5f;
        private float columnDistance = 3.5f;
        private int prevStyle;
        private bool camMoving;

        /// <summary>
        /// Holds the number of swimmers still in play this level. SpawnSwimmers sets it and
        /// RemoveSwimmer counts it down.
        /// </summary>
        private int swimmerAmount;
        private int row;
        private int column;
        private int maxColumn;
        private int currentDifficulty;

        private float score;
        [SerializeField] private float gameTimer = 90;
        private float timer;

        /// <summary>
        /// A value of -1 means no streak. The first match raises it to 0, so the multiplier starts
        /// at 1 and grows 0.2 per further straight match: comboCount 3 gives 1.6, and 5 reaches the
        /// cap of 2.
        /// </summary>
        private float comboCount = -1;
        private float scoreMultiplier
        {
            get
            {
                return Mathf.Clamp(1 + (comboCount * 0.2f), 1, 2);
            }
        }

        private void Awake()
        {
            // The 90 s clock waits through the tutorial and countdown: StartGame clears the flag.
            isGameOver = true;
        }

        public override void InitializeGame()
        {
            AudioManager.PlayBGM("Archer", true);
            Game.GameManager.SetEndGameCallback(EndGame);

            gameCombo.SetComboSettings();

            base.InitializeGame();
        }

        public override void StartGame()
        {
            InitializeSyncSwimmingGame();
        }

        private void InitializeSyncSwimmingGame()
        {
            prevStyle = -1;
            currentDifficulty = 1;
            timer = 94;
            isGameOver = false;

            SpawnSwimmers(currentDifficulty);
        }

        private void Update()
        {
            // Timer Game
            if (!isGameOver)
            {
                StartTimer();
            }

            // Camera movement on start
            if (camMoving)
            {
                // traveledRate reduces to the seconds since startTime, so each camera leg takes
                // one second whatever its length. Vector3.Lerp clamps past 1, and since camMoving
                // stays true, the camera is held at targetPoint afterwards.
                distanceCovered = (Time.time - startTime) * length;
                traveledRate = distanceCovered / length;
                Camera.main.transform.position = Vector3.Lerp(startPoint, targetPoint, traveledRate);
            }

        }

        private void StartTimer()
        {
            // Counts down by frame time. At zero it clamps to 0 and sets isGameOver, so Update
            // stops calling this, and it reports the score truncated to an int.
            gameTimer -= Time.deltaTime;
            if (gameTimer <= 0)
            {
                // game over (show result)
                gameTimer = 0;
                isGameOver = true;
                Game.GameManager.ShowResult((int)score);
            }
            timerText.text = TimeConverter.ConvertSeconds(gameTimer);
        }

        public void SelectSwimmer(SwimmerScript selectedSwimmer)
        {
            if (!isGameOver)
            {
                // On the first pick, remember it and put the selection circle under it at y -0.28,
                // nudged 0.3 toward -z.
                if (swimmer1 == null)
                {
                    swimmer1 = selectedSwimmer;

                    // set selection circle
                    selectionCircle.transform.position = new Vector3(swimmer1.transform.position.x, -0.28f, swimmer1.transform.position.z - 0.3f);
                }
                else
                {
                    if (selectedSwimmer != swimmer1)
                    {
                        swimmer2 = selectedSwimmer;

                        // play animation
                        swimmer1.PlayAnimation();
                        swimmer2.PlayAnimation();

                        // A matching pair leaves play and scores 100 + 20 per level, e.g. 140 on
                        // level 2. A mismatch passes -1, which ScoreCallback treats as a miss.
                        if (swimmer1.style == swimmer2.style)
                        {
                            // hide selected swimmers
                            swimmer1.OutFromPlay();
                            swimmer2.OutFromPlay();

                            ScoreCallback(100 + (currentDifficulty * 20));
                        }
                        else
                        {
                            ScoreCallback(-1);
                        }

                        swimmer1 = null;
                        swimmer2 = null;

                        // hide circle
                        selectionCircle.transform.Translate(Vector3.down * 10);
                    }
                    else if (selectedSwimmer == swimmer1)
                    {
                        // Tapping the pending swimmer again cancels the pick without scoring.
                        swimmer1 = null;

                        // hide circle
                        selectionCircle.transform.Translate(Vector3.down * 10);
                    }
                }
            }
        }

        public void RemoveSwimmer()
        {
            swimmerAmount--;
            CheckRemainingSwimmer();
        }

        private void CheckRemainingSwimmer()
        {
            // Clearing levels 1 and 2 spawns the next level; clearing level 3 ends the game.
            if (swimmerAmount == 0)
            {
                if (currentDifficulty < 3)
                {
                    // level up
                    currentDifficulty++;

                    // respawn next level swimmers
                    SpawnSwimmers(currentDifficulty);
                }
                else
                {
                    // game over
                    isGameOver = true;
                    Game.GameManager.ShowResult((int)score);
                }
            }
        }

        private void ScoreCallback(float scoreAmount)
        {
            // -1 is the miss sentinel, and any other amount counts as a hit. Example: the third
            // straight match on level 2 has comboCount 2, so 140 * 1.4 = 196 is added. The combo
            // popup appears only from the second straight hit.
            if (scoreAmount != -1)
            {
				AudioManager.PlaySFX("CommonScore");
                comboCount++;
                score += scoreAmount * scoreMultiplier;
                if(comboCount > 0)
                {
                    gameCombo.ShowCombo((int)comboCount);
                }
                scoreText.text = string.Empty + (int)score;
            }
            else
            {
				AudioManager.PlaySFX("CommonFail");
                comboCount = -1;
                gameCombo.HideCombo();
            }

        }

        private IEnumerator MoveCamera()
        {
            // The first leg pulls the camera to (0, 9, -15). After 2.5 s, a second leg starts from
            // wherever the camera is and goes to a closer view picked by currentDifficulty. A
            // difficulty outside 1 to 3 keeps the first target.
            startPoint = Camera.main.transform.position;
            targetPoint = new Vector3(0, 9, -15);

            length = Vector3.Distance(startPoint, targetPoint);
            startTime = Time.time;
            camMoving = true;

            yield return new WaitForSeconds(2.5f);

            startPoint = Camera.main.transform.position;
            if (currentDifficulty == 1)
            {
                targetPoint = new Vector3(0, 4, -6);
            }
            else if (currentDifficulty == 2)
            {
                targetPoint = new Vector3(0, 5, -7);
            }
            else if (currentDifficulty == 3)
            {
                targetPoint = new Vector3(0, 6.5f, -11);
            }

            length = Vector3.Distance(startPoint, targetPoint);
            startTime = Time.time;
            camMoving = true;
        }

        private void SpawnSwimmers(int difficulty)
        {
            // cam move
            StartCoroutine(MoveCamera());

            // Per level: 6 swimmers in 3 columns, 8 in 4, then 12 in 4, giving 2, 2 and 3 rows.
            switch (difficulty)
            {
                case 1:
                    swimmerAmount = 6;
                    maxColumn = 3;
                    initialSpawnPosition = new Vector3(-7, 0, 5);
                    break;
                case 2:
                    swimmerAmount = 8;
                    maxColumn = 4;
                    initialSpawnPosition = new Vector3(-8.75f, 0, 5);
                    break;
                case 3:
                    swimmerAmount = 12;
                    maxColumn = 4;
                    initialSpawnPosition = new Vector3(-9, 0, 7.5f);
                    break;
            }

            row = 1;
            column = 1;

            AudioManager.PlaySFX("SyncSwimmingSwim", 0.8f);

            // Each style from 0 to swimmerAmount / 2 - 1 goes in twice, so every style has exactly
            // one partner; level 1 adds 0, 0, 1, 1, 2, 2.
            for (int i = 0; i < (swimmerAmount / 2); i++)
            {
                styleList.Add(i);
                styleList.Add(i);
            }

            // This is an in-place Fisher–Yates shuffle done while spawning. Slot i swaps with a
            // random slot from i to the end (the int Random.Range excludes its maximum), so
            // styleList[i] is final before its swimmer is created.
            for (int i = 0; i < styleList.Count; i++)
            {
                int temp = styleList[i];
                int randomIndex = Random.Range(i, styleList.Count);
                styleList[i] = styleList[randomIndex];

                styleList[randomIndex] = temp;

                // Columns and rows count from 1. On level 1 the base (-7, 0, 5) gives x = -3.5, 0,
                // 3.5 and z = 1.5, then -2.
                currentSpawnPosition = new Vector3((float)(initialSpawnPosition.x + (column * columnDistance)), initialSpawnPosition.y, initialSpawnPosition.z - (float)(row * rowDistance));
                tempSwimmer = Instantiate(swimmerPrefab, currentSpawnPosition, Quaternion.identity);
                tempSwimmer.transform.parent = this.transform;
                tempSwimmer.GetComponent<SwimmerScript>().InitialSetting(styleList[i]);

                if (column >= maxColumn)
                {
                    row++;
                    column = 1;
                }
                else
                {
                    column++;
                }
            }
            styleList.Clear();
        }

        /// <summary>
        /// Registered with GameManager in InitializeGame. It stops the music, broadcasts
        /// "MainMenuEvent" with "ActivateMainMenu", and unloads the scene this object belongs to.
        /// </summary>
        private void EndGame()
		{
			AudioManager.StopBGM();
            Messenger.Broadcast("MainMenuEvent", "ActivateMainMenu");
			SceneController.UnloadScene(gameObject.scene);
		}
    }
}

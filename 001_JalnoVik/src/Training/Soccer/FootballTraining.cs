/*
 * Runs a timed heading drill: balls and hazards are launched from z 22.5 down five lanes, and the
 * player drags a control to slide and tilt a character into them. InitializeGame wires input, the
 * end-game callback and the character. StartGame then launches two self-restarting coroutines: one
 * spawns a wave every spawnDelay seconds, the other raises difficulty and shortens that delay.
 * Update runs the countdown and moves the player. At zero, gameOver stops both coroutines from
 * restarting and the result panel appears two seconds later. Scores arrive through ScoreCallback,
 * from the player's collider and from this object's own trigger.
 */
using CyroNix.UI;
using CyroNix.Utility;
using JalnoVik.Character;
using JalnoVik.Data;
using JalnoVik.Game;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace JalnoVik.Training.Soccer
{
    public class FootballTraining : BaseGameController
    {
        public JalnoVik.Character.CharacterController character;

        [Header("")]
        [SerializeField]
        private GameObject[] thrownBall;
        [SerializeField]
        private GameObject[] thrownHazard;

        [Header("")]
        [SerializeField]
        private GameObject playerObject;
        [SerializeField]
        private GameObject desktopControlButton;
        [SerializeField]
        private Transform playerParentObject;
        [SerializeField]
        private Transform objectContainer;

        [Header("")]
        [SerializeField]
        private float playerRotationLimit;

        [Header("")]
        [SerializeField]
        private TextMeshPro scoreText;
        [SerializeField]
        private TextMeshPro timerText;
        [SerializeField]
        private float gameTimer = 60f;
        [SerializeField]
        private Color[] laneColor;

        [Header("")]
        [SerializeField]
        private float spawnDelay;
        [SerializeField]
        private float sensitivity;

        private GameObject createdObject;
        private Rigidbody rbody;
        private ButtonHandler firstHandler;

        private List<int> availableArea = new List<int>();
        private List<GameObject> objectList = new List<GameObject>();

        /// <summary>
        /// Yaw per lane, filled in InitializeFootballGame; lane 2 flies straight along -z and the
        /// others fan out in 1.5° steps.
        /// </summary>
        private float[] objectFacingAngle = new float[5];
        private float rotationZ;
        private float controllerXPos;
        /// <summary>
        /// -1 means no combo. The first scoring hit brings it to 0, so the multiplier starts at 1
        /// and the combo display first shows on the second consecutive hit.
        /// </summary>
        private float comboCount = -1f;
        private bool gameOver;
        private bool countdownBegin;
        private bool isTouching;
        private int spawnRNG;
        private int objectArea;
        private float score;
        private int difficulty;
        private int missCount;
        /// <summary>
        /// Counts consecutive waves that led with a hazard. Any ball spawn resets it, and the tiers
        /// from difficulty 5 up skip their hazard branch once it reaches 2.
        /// </summary>
        private int prevHazard;

        [SerializeField]
        private int testArea;
        [SerializeField]
        private float yForce;
        [SerializeField]
        private float zForce;

        /// <summary>
        /// Adds 10% per combo step, clamped to 1..2: combo 5 gives 1.5, and combo 10 or more gives
        /// the cap of 2.
        /// </summary>
        private float scoreMultiplier
        {
            get
            {
                return Mathf.Clamp(1f + (comboCount * 0.1f), 1f, 2f);
            }
        }
        #region Public Methods
        public override void InitializeGame()
        {
            Messenger.AddListener<ButtonHandler, ButtonState>("SoccerControllerEvent", SoccerControllerHandler);

            GameManager.SetEndGameCallback(EndGame);

            gameCombo.SetComboSettings(120f);
            
            InitializePlayer();
            AudioManager.PlayBGM("Archer", true);

            base.InitializeGame();
        }

        private void InitializePlayer()
        {
            Gender gender = PlayerData.GetUnit(PlayerData.GetEquippedUnit((int)GameManager.SportType), (int)GameManager.SportType).Gender;
            character = UnityEngine.Object.Instantiate(CharacterFactory.GetCharacter(gender).GetComponent<JalnoVik.Character.CharacterController>());
            character.InitializeCharacter(PlayerData.PlayerAvatar);

            character.transform.parent = playerParentObject;
            character.transform.localPosition = new Vector3(0f, 1f, 0f);
            character.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
        }

        public override void StartGame()
        {
            InitializeFootballGame();
        }

        private void InitializeFootballGame()
        {
            desktopControlButton.GetComponent<SpriteRenderer>().enabled = false;

            objectFacingAngle[0] = 183f;
            objectFacingAngle[1] = 181.5f;
            objectFacingAngle[2] = 180;
            objectFacingAngle[3] = 178.5f;
            objectFacingAngle[4] = 177f;


            missCount = 0;
            // Input handling and the countdown in Update both wait on this flag.
            countdownBegin = true;

            StartCoroutine(GenerateObject());
            StartCoroutine(IncreaseDifficulty());
        }

        public void ShowResultPanel()
        {
            AudioManager.StopBGM();
            GameManager.ShowResult((int)score);
        }
        #endregion

        void EndGame()
        {
            Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenu");
            SceneController.UnloadScene(gameObject.scene);
        }

        private void OnDestroy()
        {
            Messenger.RemoveListener<ButtonHandler, ButtonState>("SoccerControllerEvent", SoccerControllerHandler);
        }

        #region Events
        private void SoccerControllerHandler(ButtonHandler eventObject, ButtonState buttonState)
        {
            // Input is only read while the timer runs; isTouching is set on Down and cleared on Up.
            if (countdownBegin)
            {
                if (buttonState == ButtonState.Down)
                {
                    isTouching = true;
                }

                if (buttonState == ButtonState.Moved)
                {
                    // Drag deltas are divided by 100 and added to the control's x. The control
                    // itself is clamped to ±4, but rotationZ takes the sum before clamping.
                    controllerXPos = (desktopControlButton.transform.localPosition.x + (eventObject.deltaPos.x / 100));
                    desktopControlButton.transform.localPosition = new Vector3(Mathf.Clamp(controllerXPos, -4f, 4f), -4f, 0f);
                    rotationZ = controllerXPos;
                }

                else if (buttonState == ButtonState.Up)
                {
                    // Release clears controllerXPos but leaves rotationZ and the control where
                    // they were, so the player keeps its last pose.
                    isTouching = false;
                    controllerXPos = 0;
                }
            }
        }
        #endregion

        #region BehaviourEvents
        void Update()
        {
            if (countdownBegin)
            {
                StartTimer();
            }

            // Position and tilt both come from rotationZ. For rotationZ 2 the player sits at x
            // 0.04 and tilts -20°, with the tilt limited to ±playerRotationLimit.
            playerObject.transform.position = new Vector3(Mathf.Clamp((rotationZ / 50), -4f, 4f), -1f, 1.25f);
            playerObject.transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Clamp(-rotationZ * 10, -playerRotationLimit, playerRotationLimit));
        }

        private void StartTimer()
        {
            gameTimer -= Time.deltaTime;

            // Once the timer reaches zero, countdownBegin goes false, so this block runs once and
            // the result panel is invoked a single time.
            if (gameTimer <= 0)
            {
                gameTimer = 0;
                gameOver = true;
                countdownBegin = false;

                Invoke("ShowResultPanel", 2f);
            }

            timerText.text = "" + TimeConverter.ConvertSeconds(gameTimer, false);
        }
        #endregion

        #region IEnumerators
        IEnumerator GenerateObject()
        {
            yield return new WaitForSeconds(spawnDelay);

            // After gameOver the coroutine ends without restarting, which is what stops spawning.
            if (!gameOver)
            {
                // Every wave starts with all five lanes free, and SpawnObject removes each lane it
                // uses, so objects in one wave never share a lane.
                for (int i = 0; i < 5; i++)
                {
                    availableArea.Add(i);
                }

                // One roll from 0 to 99 picks the wave's mix; the tier is chosen by difficulty,
                // which rises by one every 5.02 s.
                spawnRNG = UnityEngine.Random.Range(0, 100);

                if (difficulty < 1)
                {
                    SpawnObject("ball", 0);
                }

                else if (difficulty < 3)
                {
                    // Difficulty 1–2: 20% straight hazard, 60% straight ball, 20% curving ball.
                    if (spawnRNG < 20)
                    {
                        SpawnObject("hazard", 0);
                    }

                    else if (spawnRNG < 80)
                    {
                        SpawnObject("ball", 0);
                    }

                    else if (spawnRNG < 100)
                    {
                        SpawnObject("ball", 1);
                    }
                }

                else if (difficulty < 5)
                {
                    // Difficulty 3–4: rolls below 10 give a straight hazard, 10–29 a curving
                    // hazard, 30–79 a straight ball and 80–99 a curving ball.
                    if (spawnRNG < 30)
                    {
                        if (spawnRNG < 10)
                        {
                            SpawnObject("hazard", 0);
                        }

                        else if (spawnRNG < 30)
                        {
                            SpawnObject("hazard", 1);
                        }
                    }

                    else if (spawnRNG < 80)
                    {
                        SpawnObject("ball", 0);
                    }

                    else if (spawnRNG < 100)
                    {
                        SpawnObject("ball", 1);
                    }
                }

                else if (difficulty < 7)
                {
                    // Difficulty 5–6: after two hazard waves in a row, a roll below 30 falls
                    // through to the next branch and yields a straight ball, which resets
                    // prevHazard.
                    if (spawnRNG < 30 && prevHazard < 2)
                    {
                        SpawnObject("hazard", 0);

                        if (spawnRNG < 10)
                        {
                            SpawnObject("hazard", 1);
                        }
                        prevHazard++;
                    }

                    else if (spawnRNG < 75)
                    {
                        SpawnObject("ball", 0);
                    }

                    else if (spawnRNG < 100)
                    {
                        SpawnObject("ball", 1);
                    }
                }

                else if (difficulty < 9)
                {
                    if (spawnRNG < 35 && prevHazard < 2)
                    {
                        SpawnObject("hazard", 0);

                        if (spawnRNG < 15)
                        {
                            SpawnObject("hazard", 1);
                        }

                        prevHazard++;
                    }

                    else if (spawnRNG < 70)
                    {
                        SpawnObject("ball", 0);

                        // From here on a ball wave can also carry a hazard in another lane, so one
                        // wave may hold two objects.
                        if (spawnRNG < 40)
                        {
                            SpawnObject("hazard", 1);
                        }
                    }

                    else if (spawnRNG < 100)
                    {
                        SpawnObject("ball", 1);

                        if (spawnRNG < 75)
                        {
                            SpawnObject("hazard", 0);
                        }
                    }
                }

                else
                {
                    // Difficulty 9 and up: a hazard wave always has two hazards. A roll below 10
                    // on the first hazard wave after a ball adds a third.
                    if (spawnRNG < 35 && prevHazard < 2)
                    {
                        SpawnObject("hazard", 0);

                        if (spawnRNG < 20)
                        {
                            SpawnObject("hazard", 1);
                        }

                        else
                        {
                            SpawnObject("hazard", 0);
                        }

                        if (spawnRNG < 10 && prevHazard < 1)
                        {
                            SpawnObject("hazard", 0);
                        }

                        prevHazard++;
                    }

                    else if (spawnRNG < 65)
                    {
                        SpawnObject("ball", 0);

                        if (spawnRNG < 40)
                        {
                            SpawnObject("hazard", 1);
                        }
                    }

                    else if (spawnRNG < 100)
                    {
                        SpawnObject("ball", 1);

                        if (spawnRNG < 70)
                        {
                            SpawnObject("hazard", 0);
                        }
                    }
                }

                // The lane list is rebuilt each wave, and the coroutine restarts itself instead of
                // looping, so each wave reads the current spawnDelay.
                availableArea.Clear();
                StartCoroutine(GenerateObject());
            }
        }

        IEnumerator IncreaseDifficulty()
        {
            // Each step multiplies spawnDelay by 0.92 while difficulty is below 7, then by 0.95.
            // After six steps the delay is about 0.61 of its start value (0.92^6 ≈ 0.606).
            yield return new WaitForSeconds(5.02f);
            difficulty++;
            if (difficulty < 7)
            {
                spawnDelay *= 0.92f;
            }
            else
            {
                spawnDelay *= 0.95f;
            }
            if (!gameOver)
                StartCoroutine(IncreaseDifficulty());
        }

        IEnumerator WaitOver()
        {
            yield return new WaitForSeconds(2f);
            ShowResultPanel();
        }
        #endregion

        #region Utility Functions
        private void SpawnObject(string type, int objectIndex)
        {
            // Needs at least one free lane. A wave spawns at most three objects, so two of the
            // five lanes are always left.
            objectArea = availableArea[UnityEngine.Random.Range(0, availableArea.Count)];

            if (type == "ball")
            {
                // Only the first prefab of the chosen array is instantiated below, and the list is
                // cleared at the end of every call.
                for (int i = 0; i < thrownBall.Length; i++)
                {
                    objectList.Add(thrownBall[i]);
                }

                // From difficulty 2, a ball in lane 1 or 3 may switch to a sine-wave path in place
                // of its requested behaviour, with a chance of 25 + difficulty percent (29% at
                // difficulty 4).
                if (objectArea == 1 || objectArea == 3)
                {
                    if (difficulty >= 2 && UnityEngine.Random.Range(0, 100) < (25 + (difficulty)))
                    {
                        objectIndex = 2;
                    }
                }

                // Any ball resets the hazard streak that GenerateObject checks.
                prevHazard = 0;
            }

            else
            {
                for (int i = 0; i < thrownHazard.Length; i++)
                {
                    objectList.Add(thrownHazard[i]);
                }
            }

            // Objects start at z 22.5, turned to their lane's yaw. The force below is relative, so
            // that yaw decides where they travel.
            createdObject = Instantiate(objectList[0], new Vector3(0f, 0f, 22.5f), Quaternion.Euler(0f, objectFacingAngle[objectArea], 0f));
            if (objectIndex == 1)
                createdObject.AddComponent<CurveBehaviour>();
            else if (objectIndex == 2)
                createdObject.AddComponent<SineWaveBehaviour>();

            createdObject.transform.parent = objectContainer;
            createdObject.GetComponent<ObjectController>().SetArea(objectArea);

            rbody = createdObject.GetComponent<Rigidbody>();
            // Lifting the angular velocity cap lets the random torque spin the object without
            // being limited.
            rbody.maxAngularVelocity = Mathf.Infinity;

            rbody.AddRelativeForce(new Vector3(0f, yForce, zForce));

            if (type == "ball")
            {
                rbody.AddRelativeTorque(new Vector3(UnityEngine.Random.Range(-45f, 45f), UnityEngine.Random.Range(-45f, 45f), UnityEngine.Random.Range(-45f, 45f)));
                // Ball and trail colours come from the lane, so laneColor needs an entry for each
                // of the five lanes.
                createdObject.GetComponent<Renderer>().materials[0].color = laneColor[objectArea];
                createdObject.transform.GetChild(0).GetComponent<TrailRenderer>().startColor = laneColor[objectArea];
            }

            else
            {
                rbody.AddRelativeTorque(new Vector3(UnityEngine.Random.Range(-250f, 250f), UnityEngine.Random.Range(-250f, 250f), UnityEngine.Random.Range(-250f, 250f)));
            }
            
            availableArea.Remove(objectArea);
            objectList.Clear();
        }

        public void ScoreCallback(float scoreAmount)
        {
            if (scoreAmount > 0)
            {
                // The combo is incremented before the multiplier is read. At combo 3, a hit worth
                // 10 moves the combo to 4 and adds 10 × 1.4 = 14.
                comboCount++;
                score += (scoreAmount * scoreMultiplier);

                if (comboCount > 0)
                {
                    gameCombo.ShowCombo((int)comboCount);
                }
            }

            else
            {
                // Zero or negative amounts are added as they are, the score is floored at 0, and
                // the combo returns to its -1 start.
                score += scoreAmount;

                if (score < 0)
                {
                    score = 0;
                }

                comboCount = -1f;
                gameCombo.HideCombo();
            }

            scoreText.text = "" + (int)score;
        }
        #endregion

        private void OnTriggerEnter(Collider other)
        {
            Debug.LogError("MISSED!");
            // An object with a positive value reaching this trigger counts as a miss:
            // ScoreCallback(0) leaves the score unchanged but breaks the combo.
            if (other.GetComponent<ObjectController>().Value > 0)
            {
                ScoreCallback(0);
            }
        }
    }
}

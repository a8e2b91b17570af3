/*
 * Runs a football dribbling minigame in which each swipe arriving through the "SwipeControlEvent"
 * message aims an arrow (projectileObject) and, when released after a long enough drag, turns this
 * body and pushes it forward along z, while its speed decays between swipes. InitializeGame must
 * run before StartGame: it turns the equipped unit's attributes into top speed, deceleration and
 * swipe cooldown, spawns the player and an enemy template for levelController, and leaves the
 * state at None so neither the timer nor movement runs. After StartGame, Update checks for game
 * over, handles controls, runs the countdown and updates the score each frame, while FixedUpdate
 * moves the body. Enemy foot triggers cost health and IncreaseScore adds goal points. The run ends
 * when health, time or stages run out, which shows the result panel; EndGame later unloads the
 * scene.
 */
using CyroNix.UI;
using CyroNix.Utility;
using JalnoVik.Character;
using JalnoVik.Data;
using JalnoVik.Game;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using CharacterController = JalnoVik.Character.CharacterController;

namespace JalnoVik.Competition.Soccer
{
    /// <summary>
    /// Moved switches the Rigidbody to non-kinematic before translating, and the BoxCollider
    /// receives the side-wall collisions and enemy foot triggers handled at the end of the class.
    /// </summary>
    [RequireComponent(typeof(BoxCollider))]
    [RequireComponent(typeof(Rigidbody))]
    public class FootballCompetition : BaseGameController
    {
        /// <summary>
        /// Digit renderers of the most recently spawned score popup; InstantiateScore reassigns
        /// them on every spawn.
        /// </summary>
        private SpriteRenderer hundreds, tens, ones;
        private Vector3 defaultPosition;
        private Vector3 defaultRotation;
        /// <summary>
        /// Reference point for distancePoint; Awake sets it to the same spot where
        /// InitializeCharacter places the character.
        /// </summary>
        private Vector3 playerStartPosition;
        private Vector3 mousePos;

        /// <summary>
        /// InitializeGame overwrites these three values with the equipped unit's attributes plus
        /// avatar percentage bonuses, so any inspector values are replaced.
        /// </summary>
        [Header("Attributes")]
        public float attributeDribbleSpeed;
        public float attributeStamina;
        public float attributeMoveCooldown;

        [Header("Status")]
        private float baseSpeed = 15f;
        private float baseDeceleration = 0.5f;
        [SerializeField] private float speed;
        [SerializeField] private float topSpeed;
        [SerializeField] private float deceleration;
        /// <summary>
        /// Seconds left before another swipe is accepted; CheckPlayer counts it down to 0, and
        /// TouchUp resets it to initialSwipeCooldown.
        /// </summary>
        [SerializeField] private float cooldown;

        private float tempPosX;
        private float tempPosY;
        private float distance;
        private float scaleZ;
        private float tempSpeed;
        private float direction;
        /// <summary>
        /// SlowMotion drains timer at double rate, so a press must be held 0.25 s before slow
        /// motion starts; slowTimer then limits the slow phase to 2 s.
        /// </summary>
        private float timer = 0.5f;
        private float slowTimer = 2f;
        private float rotatePower = 45f;
        private float rotateLimit = 3f;
        /// <summary>
        /// Scales only this body's translation in Moved; Time.timeScale is left alone.
        /// </summary>
        private float slowMotionRate = 1f;
        /// <summary>
        /// Holds the distance points banked by ResetPlayer, while distancePoint holds the distance
        /// covered since the last reset in steps of 8.5 units.
        /// </summary>
        [SerializeField] private float lastDistanceScore = 0.0f;
        [SerializeField] private float distancePoint = 0.0f;
        private float minimumRotation = -25f;
        private float maximumRotation = 25f;
        private float pushPlayerZ;
        [Header("")]
        [SerializeField] private float gameTimer = 60;

        /// <summary>
        /// Fraction of topSpeed that each accepted run swipe adds to speed.
        /// </summary>
        private float speedIncreaseRate = 0.75f;

        //Game
        private float finalScore;
        private float currentDistanceScore;
        /// <summary>
        /// Each goal i (counting from 0) is worth 10 + 35 + 5i, and the distance term pays
        /// (distancePoint / 20) times the value of the next goal. With goalCount 2 and
        /// distancePoint 10, that gives 20 + 35 + 40 + 0.5 * 45 = 117.5.
        /// </summary>
        private float currentScore
        {
            get
            {
                float score = goalCount * 10;
                for (int i = 0; i < goalCount; i++)
                {
                    score += 35f + i * 5;
                }
                score += (distancePoint / 20) * (35 + (goalCount * 5));
                return score;
            }
        }

        private float tempScore;
        private float initialSwipeCooldown;

        /// <summary>
        /// CheckHealth ends the game on the tackle that finds health at 1 or less, so a start of 3
        /// allows three tackles.
        /// </summary>
        private int health = 3;
        private int totalSwipe;
        private int goalCount;
        private int stageLevel;

        public int Health
        {
            get { return health; }
            set { health = value; }
        }

        #region Variables

        [Header("")]
        public FootballLevelManager levelController;

        public FootballBallFollow soccerBallFollow;
        public FootballBallScript soccerBall;

        [Header("")]
        [SerializeField] private int maxStage;

        [Header("")]
        public CharacterController character;
        public CharacterController enemy;

        public GameObject scoreContainer;

        [Header("")]
        public GameObject swipeController;
        public GameObject projectileObject;
        public GameObject scorePrefab;

        [Header("")]
        public Sprite[] scoreNumberList;
        public Sprite plusIcon;

        [Header("")]
        public TextMeshPro distanceScoreText;
        public TextMeshPro finalScoreText;
        public TextMeshPro healthText;
        public TextMeshPro timeText;

        [Header("")]
        [SerializeField] private bool controlLocked;

        [SerializeField] private bool enableMove;
        [SerializeField] private bool moveLocked;
        [SerializeField] private bool beingHit;

        /// <summary>
        /// While true, holding a press never triggers slow motion; TouchDown clears it, and TouchUp
        /// or the end of the slow phase sets it again.
        /// </summary>
        private bool slowMotionOff = true;
        private bool clickedOn;
        private bool positionSaved;
        private bool rotationSaved;
        private bool alreadyRotate;
        /// <summary>
        /// Gates every per-frame check in Update; StartFootballGame sets it and CheckGameOver
        /// clears it once the result is shown.
        /// </summary>
        private bool finishLoad;
        /// <summary>
        /// Counts run swipes since the last reset; Moved zeroes it when the body drops to a crawl,
        /// and TouchDown reads it to decide whether movement continues during a press.
        /// </summary>
        private int clickNumber;
        private bool isRunning;

        public GameState currentState { get; set; }
        public HitSide currentHit { get; set; }
        public Motion currentMotion { get; set; }

        public float Speed
        {
            get { return speed; }
            set { speed = value; }
        }

        public float SlowMotionRate
        {
            get { return slowMotionRate; }
            set { slowMotionRate = value; }
        }

        public bool ControlLocked
        {
            get { return controlLocked; }
            set { controlLocked = value; }
        }

        public bool BeingHit
        {
            get { return beingHit; }
            set { beingHit = value; }
        }

        #endregion Variables

        #region Monobehaviour

        private void Awake()
        {
            // This is the same point where InitializeCharacter places the character, so
            // distancePoint starts at 0.
            playerStartPosition = new Vector3(22.5f, 0f, -148f);
            stageLevel = 1;
        }

        private void FixedUpdate()
        {
            //Game Running & Controls are Enabled
            if (enableMove && !moveLocked && currentState != GameState.Finish && currentState != GameState.None)
            {
                Moved();
            }
        }

        private void Update()
        {
            // CheckGameOver runs first, so a game over raised later in the frame by the timer or
            // by health is handled on the next frame.
            if (finishLoad == true)
            {
                CheckGameOver();
                CheckPlayer();
                CheckTimer();
                CheckDistance();
            }
        }

        private void OnDestroy()
        {
            // Balances the AddListener in InitializeGame so a destroyed instance receives no more
            // swipe events.
            Messenger.RemoveListener<ButtonHandler, ButtonState>("SwipeControlEvent", SwipeControlHandler);
        }

        #endregion Monobehaviour

        #region Public Methods

        public override void InitializeGame()
        {
            Messenger.AddListener<ButtonHandler, ButtonState>("SwipeControlEvent", SwipeControlHandler);
            // EndGame is handed to GameManager, which calls it after the result.
            GameManager.SetEndGameCallback(EndGame);

            UnitData unitData = PlayerData.GetUnit(PlayerData.GetEquippedUnit((int)Sport.Football), (int)Sport.Football);

            attributeDribbleSpeed = unitData.CalculatedUnitStatus((int)AttributeType.DRIBBLE_SPEED);
            attributeStamina = unitData.CalculatedUnitStatus((int)AttributeType.STAMINA);
            attributeMoveCooldown = unitData.CalculatedUnitStatus((int)AttributeType.MOVE_SPEED);

            // Each avatar status is a percentage bonus; for example, a dribble speed of 50 with a
            // status of 20 becomes 60.
            attributeDribbleSpeed += (attributeDribbleSpeed * PlayerData.GetAvatarStatus("DribbleSpeed") / 100);
            attributeStamina += (attributeStamina * PlayerData.GetAvatarStatus("Stamina") / 100);
            attributeMoveCooldown += (attributeMoveCooldown * PlayerData.GetAvatarStatus("MoveCooldown") / 100);

            InitializeLevel();
            // None keeps FixedUpdate from moving the body and CheckTimer from counting until
            // StartGame sets Start.
            currentState = GameState.None;

            InitializeCharacter();
            AudioManager.PlayBGM("Archer", true);

            if (listOfTrackingType.Contains(MissionType.AthleteLevel))
            {
                gameMissionTracker.UpdateMissionValue(MissionType.AthleteLevel, unitData.Level);
            }

            base.InitializeGame();
        }

        public override void StartGame()
        {
            StartFootballGame();
        }

        private void InitializeCharacter()
        {
            // Keeps the serialized starting speed; CheckPlayer also stores speed here before
            // zeroing it on a tackle.
            tempSpeed = speed;

            // ResetPlayer returns the body to this position after each attempt.
            defaultPosition = transform.position;
            defaultRotation = transform.localEulerAngles;

            // topSpeed rises from 15 toward 30 as the attribute grows; with an attribute of 100,
            // the ratio is 10 / 20, giving 22.5.
            topSpeed = baseSpeed + (baseSpeed * ((0.1f * attributeDribbleSpeed) / (10f + (0.1f * attributeDribbleSpeed))));
            // Higher stamina lowers deceleration from 0.5 toward 0; a stamina of 100 halves it to
            // 0.25.
            deceleration = baseDeceleration - (baseDeceleration * ((0.1f * attributeStamina) / (10f + (0.1f * attributeStamina))));

            // The cooldown falls from 0.8 s toward 0.05 s; with an attribute of 100, it is 0.05 +
            // 0.75 - 0.375 = 0.425 s.
            initialSwipeCooldown = 0.05f + (0.75f - (0.75f) * ((0.1f * attributeMoveCooldown)) / (10f + (0.1f * attributeMoveCooldown)));
            cooldown = initialSwipeCooldown;

            Gender gender = PlayerData.GetUnit(PlayerData.GetEquippedUnit((int)GameManager.SportType), (int)GameManager.SportType).Gender;
            // The player model becomes a child of this object, so it follows the moves and turns
            // made in Moved.
            character = Instantiate(CharacterFactory.GetCharacter(gender).GetComponent<CharacterController>());
            character.InitializeCharacter(PlayerData.GetEquippedUnit((int)GameManager.SportType));

            if (PlayerData.CurrentTournament.tournamentID == "TUR401")
            {
                character.OverrideAvatar("Hair", 4000);
            }

            character.transform.parent = this.transform;
            character.transform.position = new Vector3(22.5f, 0f, -148f);
            character.transform.eulerAngles = Vector3.zero;

            // Builds a random enemy model that acts as the template levelController uses for its
            // enemies.
            enemy = Instantiate(CharacterFactory.GetRandomCharacter().GetComponent<CharacterController>());
            enemy.InitializeRandomCharacter();

            enemy.transform.parent = this.transform;

            enemy.gameObject.name = "EnemyPrefab";
            // Moves the template far from the field so the template itself cannot tackle the
            // player.
            enemy.transform.position = new Vector3(1000, 1000, 1000);

            enemy.SetAnimationSpeed("SoccerRun", 2f);
            enemy.SetAnimationSpeed("SoccerMoveLeft", 2f);

            levelController.enemyPrefab = enemy.gameObject;
            // The "Foot Collider" name given to the first child here is the name that
            // OnTriggerEnter matches to register a tackle.
            levelController.enemyPrefab.AddComponent<FootballEnemy>();

            levelController.enemyPrefab.transform.GetChild(0).gameObject.AddComponent<BoxCollider>();
            levelController.enemyPrefab.transform.GetChild(0).GetComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
            levelController.enemyPrefab.transform.GetChild(0).GetComponent<BoxCollider>().isTrigger = true;
            levelController.enemyPrefab.transform.GetChild(0).gameObject.name = "Foot Collider";

            // The integer overload of Random.Range excludes its upper bound, so the second
            // argument is 1, 2 or 3.
            levelController.GenerateLevel(1, Random.Range(1, 4));
        }

        private void StartFootballGame()
        {
            currentState = GameState.Start;
            // From here on, Update runs its checks each frame.
            finishLoad = true;

            // Both objects must exist in the loaded scene by now, or GetComponent is called on a
            // null result.
            soccerBall = GameObject.Find("SoccerBall/Ball").GetComponent<FootballBallScript>();
            soccerBallFollow = GameObject.Find("SoccerBall").GetComponent<FootballBallFollow>();

            if (listOfTrackingType.Contains(MissionType.Time))
            {
                gameMissionTracker.SetTimeTracker("Start");
            }
        }

        private void InitializeLevel()
        {
            levelController.enabled = true;
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Stops all audio before the result screen and truncates currentScore to an int.
        /// </summary>
        public void ShowResultPanel()
        {
            AudioManager.StopSFX();
            AudioManager.StopBGM();

            GameManager.MissionResult = gameMissionTracker.GetMissionStatus();
            GameManager.ShowResult((int)currentScore);
        }
        /// <summary>
        /// Unloading this object's scene destroys it, which triggers OnDestroy and its listener
        /// removal.
        /// </summary>
        private void EndGame()
        {
            Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenu");
            SceneController.UnloadScene(gameObject.scene);
        }

        public void IncreaseScore()
        {
            // AddScore is invoked by name after 0.35 s, so renaming that method breaks this call
            // silently.
            Invoke("AddScore", 0.35f);
        }

        public void GenerateNextLevel()
        {
            levelController.GenerateLevels();
        }

        /// <summary>
        /// Called between attempts: it restores the start pose, zeroes the press and run state, and
        /// returns the state to Start.
        /// </summary>
        public void ResetPlayer()
        {
            transform.position = defaultPosition;
            transform.localEulerAngles = Vector3.zero;

            // Banks the current distance before distancePoint is zeroed, so the distance display
            // keeps adding up across attempts.
            lastDistanceScore += distancePoint;
            // A speed of exactly 1 falls through every branch of Moved, so the body holds 1 until
            // the next swipe.
            speed = 1f;

            clickNumber = 0;
            distancePoint = 0;

            character.transform.eulerAngles = Vector3.zero;
            character.PlayAnimation("CommonIdleStandard", 0);

            enableMove = false;
            moveLocked = false;
            isRunning = false;

            currentState = GameState.Start;
            currentHit = HitSide.None;
            controlLocked = false;

            // The delay gives the player a second before AddScore's lock on the swipe control is
            // lifted.
            Invoke("EnableSwipeController", 1f);
        }

        private void AddScore()
        {
            // Blocks swipes until ResetPlayer re-enables them.
            swipeController.GetComponent<ButtonHandler>().isActive = false;

            // The goal bonus grows with each stage: the first goal adds 40, the second 42, and so
            // on.
            finalScore += (38 + (2 * (stageLevel)));
            // The popup always shows 10, whatever bonus was added to finalScore.
            InstantiateScore(10f);

            stageLevel++;

            if (listOfTrackingType.Contains(MissionType.Score))
            {
                gameMissionTracker.UpdateMissionValue(MissionType.Score, finalScore);
            }

            goalCount++;
            if ((goalCount == 1) && listOfTrackingType.Contains(MissionType.FirstGoal))
            {
                gameMissionTracker.UpdateMissionValue(MissionType.FirstGoal, 1);
            }

            if (listOfTrackingType.Contains(MissionType.GoalCount))
            {
                gameMissionTracker.UpdateMissionValue(MissionType.GoalCount, goalCount);
            }
        }

        private void DoGameOver()
        {
            // (z + 148) is the distance run from the start line. At stage 1, the divisor is 174 /
            // 30 = 5.8, so reaching z = 26 adds 30 points, and shorter runs add proportionally
            // fewer.
            finalScore += Mathf.Round(((transform.position.z + 148f) / ((174f / (28 + 2 * (stageLevel))))));
            if (listOfTrackingType.Contains(MissionType.Score))
            {
                gameMissionTracker.UpdateMissionValue(MissionType.Score, finalScore);
            }
            // Stop halts the timer through CheckTimer and sets the isGameOver flag that
            // CheckGameOver consumes.
            currentState = GameState.Stop;
            levelController.StopEnemy();

            isGameOver = true;
            speed = 0f;
        }

        private void CheckGameOver()
        {
            // Reaching the last stage counts as game over.
            if (levelController.LevelIndex == maxStage)
            {
                DoGameOver();
            }

            if (isGameOver)
            {
                // Clearing finishLoad stops every Update check, so the result panel is shown once.
                finishLoad = false;
                isGameOver = false;
                ShowResultPanel();
            }
        }

        private void CheckHealth()
        {
            // The tackle that finds health at 1 or less ends the game; any other tackle costs one
            // point.
            if (health <= 1)
            {
                health = 0;
                healthText.text = 0.ToString();
                DoGameOver();
            }
            else
            {
                health--;
            }
        }

        private void CheckDistance()
        {
            // At the kick spot, the ball handles the shot, and the score display and Score mission
            // stop updating.
            if (transform.position.z >= 26.0f)
            {
                soccerBall.ReachKickSpot();
                return;
            }

            // Recomputed every frame, so the display follows both goals and distance.
            tempScore = currentScore;
            Debug.Log(tempScore);
            finalScoreText.text = tempScore.ToString("0");

            if (listOfTrackingType.Contains(MissionType.Score))
            {
                gameMissionTracker.UpdateMissionValue(MissionType.Score, tempScore);
            }
        }

        private void CheckTimer()
        {
            // Stop is game over: the timer halts, so a run out of time ends only once.
            if (currentState != GameState.None && currentState != GameState.Stop)
            {
                StartTimer();
            }
        }

        private void CheckPlayer()
        {
            if (currentState != GameState.Finish)
            {
                if (!controlLocked)
                {
                    // The cooldown only counts down while controls are unlocked, and it is clamped
                    // so it never goes negative.
                    if (cooldown > 0)
                    {
                        cooldown -= Time.deltaTime;
                        if (cooldown <= 0)
                        {
                            cooldown = 0;
                        }
                    }

                    if (!beingHit)
                    {
                        // Keeps the ball following the player while it is not tackled.
                        PlayerDown(false);

                        if (clickedOn)
                        {
                            Dragging();
                            // A held press triggers slow motion until its phase ends, after which
                            // normal speed is forced each frame.
                            if (!slowMotionOff)
                            {
                                SlowMotion();
                            }
                            else
                            {
                                UpdateTimer(Motion.Normal);
                            }
                        }
                        else
                        {
                            UpdateTimer(Motion.Normal);
                        }
                    }
                    else if (beingHit)
                    {
                        // The class never clears beingHit itself; it is only reachable again
                        // through the public BeingHit setter.
                        tempSpeed = speed;
                        speed = 0f;

                        PlayerDown(true);

                        SetDefaultScale();
                    }
                }
            }

            // While controls are locked, the aiming arrow stays collapsed.
            if (controlLocked)
            {
                SetDefaultScale();
            }
        }

        private void InstantiateScore(float amount)
        {
            GameObject scoreObject = Instantiate<GameObject>(scorePrefab);
            scoreObject.transform.parent = scoreContainer.transform;
            scoreObject.transform.localPosition = Vector3.zero;
            hundreds = scoreObject.transform.GetChild(0).GetComponent<SpriteRenderer>();
            tens = scoreObject.transform.GetChild(1).GetComponent<SpriteRenderer>();
            ones = scoreObject.transform.GetChild(2).GetComponent<SpriteRenderer>();

            // Digits are filled from the leftmost slot, so a one- or two-digit number leaves the
            // trailing renderers empty. For example, 10 puts 1 in the hundreds slot and 0 in the
            // tens slot. scoreNumberList must hold sprites for digits 0 to 9.
            if (amount < 10)
            {
                hundreds.sprite = scoreNumberList[(int)(amount % 10)];
                tens.sprite = null;
                ones.sprite = null;
            }
            else if (amount < 100)
            {
                hundreds.sprite = scoreNumberList[(int)((amount % 100 - amount % 10) / 10)];
                tens.sprite = scoreNumberList[(int)(amount % 10)];
                ones.sprite = null;

            }
            else
            {
                hundreds.sprite = scoreNumberList[(int)((amount % 1000 - amount % 100) / 100)];
                tens.sprite = scoreNumberList[(int)((amount % 100 - amount % 10) / 10)];
                ones.sprite = scoreNumberList[(int)(amount % 10)];
            }

            scoreObject.SetActive(true);
        }

        private void StartTimer()
        {
            // Besides the countdown, this refreshes the health, time and distance displays.
            gameTimer -= Time.deltaTime;
            if (gameTimer <= 0)
            {
                gameTimer = 0;
                DoGameOver();
            }

            healthText.text = health.ToString();
            timeText.text = TimeConverter.ConvertSeconds(gameTimer);

            // Straight-line distance from the start, in steps of 8.5 units; being 85 units away
            // gives 10 points.
            distancePoint = Mathf.Round(Vector3.Distance(playerStartPosition, transform.position) / 8.5f);

            // Each value is truncated separately before adding, so the display is the banked total
            // plus the current attempt.
            distanceScoreText.text = ((int)lastDistanceScore + (int)distancePoint).ToString();
        }

        private void SwipeControlHandler(ButtonHandler eventObject, ButtonState buttonState)
        {
            // Swipes are ignored after the finish line, while locked, while tackled or during the
            // cooldown, so a release during the cooldown never reaches TouchUp.
            if (currentState != GameState.Finish && !controlLocked && !beingHit)
            {
                if (cooldown <= 0f)
                {
                    if (buttonState == ButtonState.Down)
                    {
                        TouchDown();
                    }
                    if (buttonState == ButtonState.Up)
                    {
                        TouchUp();
                    }
                }
            }
        }

        private void EnableSwipeController()
        {
            // Collapses and shows the arrow, then reopens the swipe control.
            SetDefaultScale();
            projectileObject.SetActive(true);
            swipeController.GetComponent<ButtonHandler>().isActive = true;
        }

        private void TouchDown()
        {
            // Holding arms the slow-motion countdown and shows the aiming arrow.
            slowMotionOff = false;
            projectileObject.SetActive(true);

            clickedOn = true;

            // Stores the facing at the start of a press so a short drag can restore it.
            if (rotationSaved == false)
            {
                defaultRotation = transform.localEulerAngles;
                rotationSaved = true;
            }

            // Movement continues during a press only once a run has started; otherwise the body
            // stays still while aiming.
            if (clickNumber > 0)
            {
                enableMove = true;
            }
            else
            {
                enableMove = false;
            }
        }

        private void TouchUp()
        {
            if (clickedOn)
            {
                // Any release restarts the cooldown, even a short drag that starts no run.
                cooldown = initialSwipeCooldown;
                Debug.Log(cooldown);

                // distance is in screen pixels, taken from Dragging; drags of 25 px or less only
                // re-aim.
                if (distance > 25)
                {
                    character.SetAnimationSpeed("SoccerRun", 1);
                    character.PlayAnimation("SoccerRun");

                    if (isRunning == false)
                    {
                        isRunning = true;
                        AudioManager.PlaySFX("FootballRunning");
                    }

                    soccerBall.currentStatus = Status.Rotate;
                    SetDefaultScale();

                    // With topSpeed 22.5, a swipe from speed 1 gives 17.875, and a second swipe
                    // would give 34.75, which is clamped to 22.5.
                    speed = speed + (speedIncreaseRate * topSpeed);
                    if (speed > topSpeed)
                    {
                        speed = topSpeed;
                    }

                    // Lets movement continue through later presses and keeps Moved turning once
                    // per run.
                    clickNumber++;

                    totalSwipe++;

                    if (listOfTrackingType.Contains(MissionType.RunCount))
                    {
                        gameMissionTracker.UpdateMissionValue(MissionType.RunCount, totalSwipe);
                    }

                    enableMove = true;

                    currentState = GameState.Start;
                }
                else
                {
                    // A short drag undoes the aim, keeping any run already in progress.
                    SetDefaultRotation();
                    SetDefaultScale();

                    if (clickNumber > 0)
                    {
                        enableMove = true;
                    }
                }

                // Resets all per-press state so the next press starts fresh: drag anchor, one turn
                // per press, and both slow-motion timers.
                clickedOn = false;

                alreadyRotate = false;
                positionSaved = false;
                slowMotionOff = true;
                rotationSaved = false;

                timer = 0.5f;
                slowTimer = 2f;
            }
        }

        private void Dragging()
        {
            // The first frame of each press stores the drag anchor.
            if (positionSaved == false)
            {
                mousePos = Input.mousePosition;
                tempPosX = Input.mousePosition.x;
                tempPosY = Input.mousePosition.y;
                positionSaved = true;
            }

            // TouchUp compares this distance with 25 px to decide whether the swipe was a run.
            distance = Vector3.Distance(mousePos, Input.mousePosition);

            float currScaleX = projectileObject.transform.localScale.x;
            float currScaleZ = projectileObject.transform.localScale.z;

            // While growing, the arrow also steers.
            if (currScaleX != 1.5f)
            {
                // Dragging left of the anchor gives a positive angle; 80 px left gives 40, clamped
                // to 25 degrees.
                float scale = ((tempPosX - Input.mousePosition.x) * 0.5f);
                projectileObject.transform.rotation = Quaternion.AngleAxis(Mathf.Clamp(scale, minimumRotation, maximumRotation), Vector3.up);

                // scaleZ grows each frame and is added to the current scale, so the arrow grows
                // faster over time until it reaches 1.5.
                scaleZ += Time.deltaTime * 2;
                projectileObject.transform.localScale = new Vector3(currScaleX + scaleZ, 1.0f, currScaleZ + scaleZ);

                // Tests the scale from before this frame's growth, so the arrow can exceed 1.5 for
                // one frame before it is clamped.
                if (currScaleX >= 1.5f)
                {
                    projectileObject.transform.localScale = new Vector3(1.5f, 1.0f, 1.5f);
                }
            }
            else
            {
                // Once the arrow is full size, only steering continues.
                Vector3 mousePosition = new Vector3(Mathf.Clamp(Input.mousePosition.x, tempPosX - 150f, tempPosX + 150f),
                                                    Input.mousePosition.y,
                                                    Input.mousePosition.z);
                mousePosition.y = 0.0f;
                mousePosition.z = 0.0f;

                float scale = ((tempPosX - Input.mousePosition.x) * 0.5f);
                projectileObject.transform.rotation = Quaternion.AngleAxis(Mathf.Clamp(scale, minimumRotation, maximumRotation), Vector3.up);
            }
        }

        private void Moved()
        {
            // Movement is driven by Translate, and the body becomes physical only once movement
            // has started.
            GetComponent<Rigidbody>().isKinematic = false;

            // The turn happens once per press; TouchUp clears alreadyRotate.
            if (alreadyRotate == false)
            {
                // The sign of the arrow quaternion's y component gives the side it points to. A
                // value of exactly 0 keeps the previous direction.
                if (projectileObject.transform.rotation.y < 0)
                {
                    direction = -1f;
                }
                else if (projectileObject.transform.rotation.y > 0)
                {
                    direction = 1f;
                }

                Quaternion target = Quaternion.Euler(0, Mathf.Clamp(transform.localRotation.y + (rotatePower * direction), -45f, 45f), 0);
                // The slerp is applied once per press, so with a 0.02 s fixed step, t is 0.4 and
                // the body turns 40% of the way toward the target.
                transform.rotation = Quaternion.Slerp(transform.rotation, target, 20f * Time.fixedDeltaTime);

                alreadyRotate = true;
            }

            // Inside FixedUpdate, Time.deltaTime returns the fixed step, so this advances the body
            // by speed times slowMotionRate units per second.
            transform.Translate(Vector3.forward * Time.deltaTime * speed * slowMotionRate);

            // A speed below 1 becomes a steady crawl at 0.9. It resets clickNumber, so the next
            // press halts movement until another run swipe.
            if (speed < 1.0f && speed > 0f)
            {
                enableMove = true;
                clickNumber = 0;

                speed = 0.9f;

                character.SetAnimationSpeed("SoccerRun", 0.4f);
            }
            else if (speed > 1.0f)
            {
                // Speeds above 1 decay; a speed of exactly 1 is left unchanged.
                DecreaseSpeed();
            }
            else if (speed <= 0)
            {
                speed = 0f;
            }
        }

        private void UpdateTimer(Motion _motion)
        {
            // Motion.Slow quarters the body's translation; Motion.Normal restores it.
            switch (_motion)
            {
                case Motion.Slow:
                    slowMotionRate = 0.25f;
                    break;
                case Motion.Normal:
                    slowMotionRate = 1f;
                    break;
            }
        }

        private void PlayerDown(bool isDown = false)
        {
            if (isDown == false)
            {
                // false means running normally, so the ball follows the player.
                soccerBallFollow.isFollow = true;
            }
            else if (isDown == true)
            {
                // On a tackle, the ball is released, the facing is straightened and the arrow is
                // hidden.
                soccerBall.currentStatus = Status.Moving;
                soccerBallFollow.isFollow = false;

                transform.localEulerAngles = Vector3.zero;
                projectileObject.SetActive(false);
            }
        }

        private void DecreaseSpeed()
        {
            if (speed > 1f)
            {
                // Decays by deceleration times topSpeed per second. With 0.25 and 22.5, that is
                // 5.625 units per second each second, so about 3.8 s from top speed to 1.
                speed = speed - (deceleration * topSpeed * Time.deltaTime);
            }
        }

        private void SlowMotion()
        {
            // After 0.25 s of holding, the slow phase lasts 2 s and then ends on its own, even if
            // the press continues.
            timer -= Time.deltaTime * 2;
            if (timer <= 0)
            {
                timer = 0;
                slowTimer -= Time.deltaTime;

                UpdateTimer(Motion.Slow);

                // The animation slows with the body; only the next run swipe restores it to 1.
                character.SetAnimationSpeed("SoccerRun", 0.25f);

                if (slowTimer <= 0)
                {
                    slowTimer = 2f;
                    timer = 0.5f;
                    slowMotionOff = true;
                }
            }
        }

        private void SetDefaultScale()
        {
            // A near-zero scale makes the arrow invisible without deactivating it; zeroing scaleZ
            // restarts its growth.
            projectileObject.transform.localScale = new Vector3(0.003f, 1.0f, 0.003f);
            scaleZ = 0;
        }

        private void SetDefaultRotation()
        {
            float angle;

            // Before the first swipe, the body faces straight ahead; after that, it returns to the
            // facing saved at the start of the press.
            if (totalSwipe > 0)
            {
                angle = defaultRotation.y;
            }
            else
            {
                angle = 0;
            }

            transform.rotation = Quaternion.Euler(0, angle, 0);
        }

        private void OnCollisionEnter(Collision other)
        {
            // Touching a side wall removes one frame's worth of deceleration.
            if (other.gameObject.name == "ColliderLeft" || other.gameObject.name == "ColliderRight")
            {
                DecreaseSpeed();
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            switch (other.name)
            {
                // Each contact with an enemy foot collider counts as one tackle and costs one
                // health point.
                case "Foot Collider":
                    {
                        beingHit = true;
                        isRunning = false;

                        character.PlayAnimation("SoccerTackled");

                        AudioManager.StopSFX();
                        AudioManager.PlaySFX("FootballHitGround", 0, 1, false);
                        AudioManager.PlaySFX("FootballPlayerTackled", 0, 1, false);
                        CheckHealth();
                    }
                    break;
                case "Out of Range Line":
                    {
                        // Finish stops movement, controls and swipe handling.
                        currentState = GameState.Finish;
                    }
                    break;
            }
        }

        #endregion Private Methods
    }
}

/*
 * Runs one timed rowing race. InitializeGame turns the equipped unit's stats into boat handling
 * values. Each physics step then moves the boat forward, and the race ends when the timer runs out
 * or the boat touches the finish. RowingController feeds input through IncreaseSpeed, RotateTo and
 * the TouchLeft/TouchRight flags. Update turns those flags into paddle animations, and the
 * animations set isLeft/isRight so a later frame starts a small rotation coroutine. Collisions and
 * triggers change the local score, the obstacle and gate counts, the whirlpool drift and the stuck
 * state that BoatMovement reads. InitializeGame must run before StartGame, because StartGame uses
 * the character it creates and sets the isInitialize flag and the Start state that gate the
 * per-frame logic.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CyroNix.UI;
using CyroNix.Utility;
using JalnoVik.Character;
using JalnoVik.Data;
using JalnoVik.Game;
using TMPro;
using UnityEngine;

namespace JalnoVik.Competition.Rowing
{
    public class RowingCompetition : BaseGameController
    {
        /// <summary>
        /// Filled in InitializeGame from the unit's calculated stats, each then raised by the
        /// matching avatar status taken as a percentage.
        /// </summary>
        [Header("Attributes")]
        public float attributePaddlingSpeed = 0.0f;

        public float attributeHydrodynamics = 0.0f;

        public float attributePaddlingStrength = 0.0f;

        [Header("Missions")]
        [SerializeField] float firstMissionScore = 0.0f;

        [SerializeField] float secondMissionScore = 0.0f;

        [SerializeField] float thirdMissionScore = 0.0f;

        /// <summary>
        /// Derived from the attributes in InitializeGame. RowingController copies swipeCooldown
        /// through SwipeCooldown.
        /// </summary>
        [Header("Status")]
        [SerializeField]
        float boatAcceleration = 0;

        [SerializeField] float boatDeceleration = 0;

        [SerializeField] float swipeCooldown = 0;

        [Header("")] public RowingScoreManager rowingScoreManager;

        public RowingLevelManager rowingLevelManager;
        public RowingController rowingController;

        public RowingCamera rowingCamera;

        public CharacterController character;

        /// <summary>
        /// Forward speed in units per second, applied in FixedUpdate. Strokes raise it, drag lowers
        /// it back toward boatInitialSpeed, and whirlpools and wall contact also lower it.
        /// </summary>
        [SerializeField] float boatSpeed = 0f;

        public GameState currentState { get; set; }

        /// <summary>
        /// Offset of the front ray origin from the boat; Sensors uses only its y and z.
        /// </summary>
        private Vector3 frontSensorPosition = new Vector3(0, 0.2f, 0.5f);

        private float boatTurningSpeed = 5f;
        private float boatForceSensitivity = 5f;
        /// <summary>
        /// Heading that TurningBoat steers back toward: each side turns only while the yaw is on
        /// the far side of 180.
        /// </summary>
        private float boatInitialRotation = 180f;

        public float boatInitialSpeed = 5f;
        public float boatMaximumSpeed = 25f;

        /// <summary>
        /// StartRotate clamps yaw to 120–240, which is 60 degrees either side of the 180 start
        /// heading.
        /// </summary>
        private float minAngle = 120f;
        private float maxAngle = 240f;

        private float frontSideSensorPosition = 0.2f;
        /// <summary>
        /// Sensors casts rays at 10 through 24 degrees, so 15 angles on each side.
        /// </summary>
        private float totalSensors = 25f;
        private float sensorLength = 3f;

        /// <summary>
        /// Seconds left in the race; StartTimer counts it down only while the state is Start.
        /// </summary>
        private float gameTimer = 60f;

        /// <summary>
        /// Sideways drift, in units per second, while inside a whirlpool trigger.
        /// </summary>
        private float wavePower = 4f;

        [Header("")] public GameObject waterEffect;

        public TextMeshPro timerText;

        [SerializeField] private bool isWhirlpool = false;

        [SerializeField] bool boatStucked = false;

        /// <summary>
        /// additionalTurningSpeed comes from paddling speed. Update rebuilds totalTurningSpeed from
        /// it and the current speed, and RowingController passes that total to RotateTo while a
        /// paddle is held.
        /// </summary>
        public float additionalTurningSpeed;
        public float totalTurningSpeed;

        private float rotatePoint;
        /// <summary>
        /// Yaw step built up by TurningBoat. Overlapping coroutines share it, and each one zeroes
        /// it when it finishes.
        /// </summary>
        private float forcePoint;

        /// <summary>
        /// Yaw change applied by one StartRotate call; always set back to 0 afterwards.
        /// </summary>
        private float point;

        /// <summary>
        /// Local tally of gate bonuses and obstacle penalties, sent only to the mission tracker;
        /// the result panel uses rowingScoreManager totals instead.
        /// </summary>
        private float score;

        /// <summary>
        /// Side of the previous StartRotate. While it is None the first rotation adds nothing and
        /// only records its side.
        /// </summary>
        private LastRotate lastRotate;
        private StuckSide stuckSide;

        /// <summary>
        /// Last paddle side played by playerAnimation (-1 left, 1 right), used to tell a repeated
        /// stroke from a switch.
        /// </summary>
        private int prevDirection;
        /// <summary>
        /// 0 drifts the boat left, 1 drifts it right; set when entering a whirlpool trigger.
        /// </summary>
        private int whirlpoolIndex;
        private int hitObstacleCount;
        private int enterGateCount;

        /// <summary>
        /// Set by RowingController after a downward swipe stroke and cleared by playerAnimation
        /// once the stroke animation starts.
        /// </summary>
        public bool TouchLeft
        {
            get => touchLeft;
            set => touchLeft = value;
        }

        public bool TouchRight
        {
            get => touchRight;
            set => touchRight = value;
        }

        public float BoatSpeed
        {
            get => boatSpeed;
            set => boatSpeed = value;
        }

        public float SwipeCooldown
        {
            get => swipeCooldown;
            set => swipeCooldown = value;
        }

        /// <summary>
        /// Set by playerAnimation and consumed by Initialize on a later frame, which turns the
        /// stroke into a StartRotate call.
        /// </summary>
        private bool isLeft = false;
        private bool isRight = false;

        private bool touchLeft = false;
        private bool touchRight = false;
        /// <summary>
        /// Set by the Finish collision so StartTimer ends the race on its next run.
        /// </summary>
        private bool isFinish = false;

        /// <summary>
        /// Gates forward motion, turning and RowingController's timers; ShowResultPanel clears it.
        /// </summary>
        [HideInInspector] public bool isInitialize = false;

        private enum StuckSide
        {
            None,
            Left,
            Right
        }

        private enum LastRotate
        {
            None,
            Left,
            Right
        }

        /// <summary>
        /// Time.deltaTime here equals the fixed timestep, so forward movement advances boatSpeed
        /// units per second of game time.
        /// </summary>
        private void FixedUpdate()
        {
            if (isInitialize)
            {
                transform.Translate(Vector3.forward * Time.deltaTime * boatSpeed);
            }

            if (currentState == GameState.Start)
            {
                StartTimer();
                CheckWhirlpool();
            }
        }

        private void Update()
        {
            if (isInitialize)
            {
                // Speed adds up to 0.2 on top of 1 plus the attribute bonus. At speed 15 with the
                // maximum at 25: (15−5)/(25−5)×0.2 = 0.1, so an additional 0.5 gives 1.6. At speed
                // 5 the speed term is 0.
                totalTurningSpeed =
                    1.0f + additionalTurningSpeed + (BoatSpeed - 5.0f) / (boatMaximumSpeed - 5.0f) * 0.2f;

                if (currentState == GameState.Start)
                {
                    Initialize();
                }
            }
        }

        // Implementation
        public override void InitializeGame()
        {
            // Registers EndGame so the game manager can call it after the result screen.
            GameManager.SetEndGameCallback(EndGame);

            currentState = GameState.None;

            AudioManager.PlayBGM("Archer");

            rowingLevelManager.enabled = true;
            rowingController.enabled = true;

            UnitData unit = PlayerData.GetUnit(PlayerData.GetEquippedUnit((int)Sport.Rowing), (int)Sport.Rowing);

            // Set attributes from unit status
            attributePaddlingSpeed = unit.CalculatedUnitStatus((int)RowingStatus.PaddlingSpeed);
            attributeHydrodynamics = unit.CalculatedUnitStatus((int)RowingStatus.Hydrodynamics);
            attributePaddlingStrength = unit.CalculatedUnitStatus((int)RowingStatus.PaddlingStrength);

            // Avatar status acts as a percentage bonus: a paddling speed of 200 with avatar status
            // 10 becomes 200 + 200×10/100 = 220.
            attributePaddlingSpeed += attributePaddlingSpeed * PlayerData.GetAvatarStatus("PaddlingSpeed") / 100f;
            attributeHydrodynamics += attributeHydrodynamics * PlayerData.GetAvatarStatus("Hydrodynamics") / 100f;
            attributePaddlingStrength +=
                attributePaddlingStrength * PlayerData.GetAvatarStatus("PaddlingStrength") / 100f;

            // Shrinks linearly from 0.04 s at attribute 0 to 0 at 1200. For example, 600 gives
            // 0.04 − 0.5×0.04 = 0.02. Values above 1200 would go negative, so the result is
            // floored at 0.
            swipeCooldown = 0.04f - (attributePaddlingSpeed / 1200f) * 0.04f;
            if (swipeCooldown < 0)
            {
                swipeCooldown = 0.0f;
            }

            // Adds 0.0025 per point; the 1.6 cap is reached at 640 points.
            additionalTurningSpeed = attributePaddlingSpeed * 0.0025f;
            if (additionalTurningSpeed > 1.6f)
            {
                additionalTurningSpeed = 1.6f;
            }

            // With hydrodynamics 201: |1−201|×0.015 = 3, so (25−3)/100 = 0.22 of the current speed
            // is lost per second. Once |1−h| exceeds about 1667 the value would turn negative, so
            // it is replaced with 0.01.
            boatDeceleration = (25f - Mathf.Abs(1 - attributeHydrodynamics) * 0.015f) / 100f;
            if (boatDeceleration < 0)
            {
                boatDeceleration = 0.01f;
            }

            // With paddling strength 501: 500×0.012 + 25 = 31 speed per second for a
            // full-multiplier stroke.
            boatAcceleration = Mathf.Abs(1 - attributePaddlingStrength) * 0.012f + 25f;

            // The character prefab is chosen by the unit's gender, then loaded with the equipped
            // unit's look.
            character = Instantiate(CharacterFactory.GetCharacter(unit.Gender)
                .GetComponent<CharacterController>());

            // Load unit character
            character.InitializeCharacter(PlayerData.GetEquippedUnit((int)GameManager.SportType));

            if (PlayerData.CurrentTournament.tournamentID == "TUR401")
            {
                character.OverrideAvatar("Hair", 4000);
            }
            
            // Parenting makes the character ride along with the boat's Translate calls.
            character.transform.parent = gameObject.transform;
            character.transform.position = new Vector3(-86.67f, -0.2f, 1996);
            character.transform.eulerAngles = new Vector3(0, 180, 0);
            character.PlayAnimation("KayakIdle");

            // Mission values are sent only for types this game is tracking.
            if (listOfTrackingType.Contains(MissionType.AthleteLevel))
            {
                gameMissionTracker.UpdateMissionValue(MissionType.AthleteLevel, unit.Level);
            }

            if (listOfTrackingType.Contains(MissionType.Time))
            {
                gameMissionTracker.SetTimeTracker("Start");
            }


            // The base call runs after the character and handling values are ready.
            base.InitializeGame();
        }

        public override void StartGame()
        {
            InitializeRowing();
        }

        private void InitializeRowing()
        {
            // isInitialize and the Start state must both be set for Update to run the turning and
            // stroke logic.
            isInitialize = true;
            waterEffect.SetActive(true);
            AudioManager.PlaySFX("CommonWater", 0.0f, 1.0f, isLooped: true);

            // Speed up left & right animation
            character.SetAnimationSpeed("KayakPedalLeft", 2.0f);
            character.SetAnimationSpeed("KayakPedalRight", 2.0f);

            currentState = GameState.Start;
        }

        // State functions
        private void GameOver()
        {
            // The obstacle count is reported only at the end, unlike gate counts, which are
            // reported as they happen.
            if (listOfTrackingType.Contains(MissionType.HitObstacleCount))
            {
                gameMissionTracker.UpdateMissionValue(MissionType.HitObstacleCount, hitObstacleCount);
            }

            ShowResultPanel();
        }

        public void ShowResultPanel()
        {
            // Clearing isInitialize stops forward motion, turning and the controller's timers.
            isInitialize = false;

            AudioManager.StopBGM();
            AudioManager.StopSFX();

            GameManager.MissionResult = gameMissionTracker.GetMissionStatus();

            // Final score is the score manager's total plus distance score, not the local score
            // field.
            GameManager.ShowResult(rowingScoreManager.TotalScore + rowingScoreManager.DistanceScore);
        }

        private void EndGame()
        {
            Messenger.Broadcast("MainMenuEvent", "ActivateMainMenu");

            SceneController.UnloadScene(gameObject.scene);
        }

        void StartTimer()
        {
            // Runs every FixedUpdate while the state is Start. Setting Finish stops further calls,
            // so GameOver runs once from here.
            gameTimer -= Time.deltaTime;

            if (gameTimer <= 0f || isFinish)
            {
                gameTimer = 0f;
                isFinish = false;

                currentState = GameState.Finish;

                rowingLevelManager.enabled = false;
                rowingController.enabled = false;
                GameOver();
            }

            // Updated after the timeout check, so the last frame shows zero.
            timerText.text = $"{TimeConverter.ConvertSeconds(gameTimer, false)}";
        }

        void Initialize()
        {
            // Strokes turn the boat with a fixed multiplier of 1.5, separate from the held-paddle
            // turns that use totalTurningSpeed.
            BoatMovement();

            #region Turning Boat

            if (isLeft)
            {
                isLeft = false;
                StartCoroutine(StartRotate("Left", 1.5f));
            }
            else if (isRight)
            {
                isRight = false;
                StartCoroutine(StartRotate("Right", 1.5f));
            }

            #endregion
        }

        void BoatMovement()
        {
            bool condition = true;
            CheckInput();
            Sensors();

            // Drag applies only above boatInitialSpeed. At speed 20 with deceleration 0.22 the
            // boat loses 4.4 per second until it falls to the initial speed.
            if (!boatStucked)
            {
                if (boatSpeed > boatInitialSpeed)
                {
                    boatSpeed -= Time.deltaTime * (boatSpeed * boatDeceleration);
                }
            }
            else
            {
                // While stuck, every frame replays the hit animation and starts another
                // TurningBoat. With no side detected, nothing turns.
                if (boatStucked == condition)
                {
                    PlayOnHitObstacle();
                    switch (stuckSide)
                    {
                        case StuckSide.Left:
                            StartCoroutine(TurningBoat("Right"));
                            break;
                        case StuckSide.Right:
                            StartCoroutine(TurningBoat("Left"));
                            break;
                    }
                }
            }
        }

        void Sensors()
        {
            RaycastHit hit;
            // All rays start at a point just ahead of and above the boat's origin.
            Vector3 pos = transform.position;
            pos += transform.forward * frontSensorPosition.z;
            pos += transform.up * frontSensorPosition.y;

            for (int i = 10; i < totalSensors; i++)
            {
                // The two offsets cancel, so every ray uses the same origin.
                pos += transform.right * frontSideSensorPosition;
                pos -= transform.right * frontSideSensorPosition;

                // Right-leaning rays only react to ColliderRight and left-leaning rays only to
                // ColliderLeft, each within 3 units. The last hit in the loop wins, and Sensors
                // never clears stuckSide; TurningBoat and OnCollisionExit do.
                if (Physics.Raycast(pos, Quaternion.AngleAxis(i, transform.up) * transform.forward, out hit,
                    sensorLength) && hit.collider.name == "ColliderRight")
                {
                    stuckSide = StuckSide.Right;
                }

                if (Physics.Raycast(pos, Quaternion.AngleAxis(-i, transform.up) * transform.forward, out hit,
                    sensorLength) && hit.collider.name == "ColliderLeft")
                {
                    stuckSide = StuckSide.Left;
                }
            }
        }

        void CheckInput()
        {
            // Each set flag starts one animation coroutine, which clears the flag itself.
            if (touchLeft)
            {
                StartCoroutine(playerAnimation(-1));
            }

            if (touchRight)
            {
                StartCoroutine(playerAnimation(1));
            }
        }

        void PlayOnHitObstacle()
        {
            // 9 is the code playerAnimation treats as a hit rather than a stroke.
            StartCoroutine(playerAnimation(9));
        }

        void CheckWhirlpool()
        {
            if (isWhirlpool)
            {
                switch (whirlpoolIndex)
                {
                    case 0:
                        // Drifts 4 units per second toward the boat's local left.
                        transform.Translate(Vector3.left * Time.deltaTime * wavePower);
                        // The whirlpool drags speed down by 1 per second. Speed is not allowed
                        // below zero.
                        boatSpeed = Mathf.Max(0f, boatSpeed - Time.deltaTime);
                        break;
                    case 1:
                        transform.Translate(Vector3.right * Time.deltaTime * wavePower);
                        boatSpeed = Mathf.Max(0f, boatSpeed - Time.deltaTime);
                        break;
                }
            }
        }

        // Callback Events
        public void IncreaseSpeed(float speedMultiplier)
        {
            // The cap is checked before adding, so one call can leave speed slightly above
            // boatMaximumSpeed. With acceleration 31, multiplier 1 and a 0.016 s frame, one call
            // adds about 0.5.
            if (boatSpeed < boatMaximumSpeed)
            {
                boatSpeed += Time.deltaTime * boatAcceleration * speedMultiplier;
            }
        }

        public void RotateTo(string rotateSide, float speedMultiplier)
        {
            // Strings other than "Left" and "Right" are ignored.
            switch (rotateSide)
            {
                case "Left":
                    StartCoroutine(StartRotate("Left", speedMultiplier));
                    break;
                case "Right":
                    StartCoroutine(StartRotate("Right", speedMultiplier));
                    break;
            }
        }

        /// <summary>
        /// Yields once, then applies a single yaw change. A repeat of the same side turns by
        /// fixedDeltaTime×40×multiplier: 1.2 degrees at 0.02 s and 1.5. Switching sides turns by
        /// only fixedDeltaTime×0.01, and the first call after None turns nothing.
        /// </summary>
        IEnumerator StartRotate(string rotateSide, float speedMultiplier)
        {
            switch (rotateSide)
            {
                case ("Left"):
                {
                    yield return new WaitForSeconds(0.0f);
                    switch (lastRotate)
                    {
                        case LastRotate.Left:
                            point -= Time.fixedDeltaTime * 40f * speedMultiplier;
                            break;
                        case LastRotate.Right:
                            point -= Time.fixedDeltaTime * 0.01f;
                            break;
                    }

                    isLeft = false;
                    // eulerAngles.y is reported in 0–360, so the 120–240 clamp keeps the heading
                    // in a band around 180.
                    transform.eulerAngles = new Vector3(transform.eulerAngles.x,
                        Mathf.Clamp(transform.eulerAngles.y + point, minAngle, maxAngle),
                        transform.eulerAngles.z);
                    lastRotate = LastRotate.Left;
                    point = 0f;
                    yield break;
                }
                case ("Right"):
                {
                    yield return new WaitForSeconds(0.0f);
                    switch (lastRotate)
                    {
                        case LastRotate.Right:
                            point += Time.fixedDeltaTime * 40f * speedMultiplier;
                            break;
                        case LastRotate.Left:
                            point += Time.fixedDeltaTime * 0.01f;
                            break;
                    }

                    isRight = false;
                    transform.eulerAngles = new Vector3(transform.eulerAngles.x,
                        Mathf.Clamp(transform.eulerAngles.y + point, minAngle, maxAngle),
                        transform.eulerAngles.z);
                    lastRotate = LastRotate.Right;
                    point = 0f;
                    break;
                }
            }
        }

        /// <summary>
        /// Each call cuts speed by speed²×deceleration×1.8 per second. At speed 10 with
        /// deceleration 0.22 that is 39.6 per second, about 0.63 in a 0.016 s frame. It also nudges
        /// the yaw toward 180. Because BoatMovement starts one per stuck frame, forcePoint keeps
        /// growing by 25×deltaTime each time until a coroutine finishes after 0.2 s and clears the
        /// stuck state.
        /// </summary>
        IEnumerator TurningBoat(string angleDirection)
        {
            switch (angleDirection)
            {
                case "Left":
                {
                    boatSpeed -= Time.deltaTime * (boatSpeed * boatSpeed * boatDeceleration * 1.8f);
                    if (transform.eulerAngles.y >= boatInitialRotation)
                    {
                        forcePoint -= Time.deltaTime * boatTurningSpeed * (boatForceSensitivity);
                        transform.eulerAngles = new Vector3(transform.eulerAngles.x,
                            transform.eulerAngles.y + forcePoint,
                            transform.eulerAngles.z);
                    }

                    yield return new WaitForSeconds(0.2f);
                    stuckSide = StuckSide.None;
                    boatStucked = false;
                    forcePoint = 0f;
                    yield break;
                }

                case "Right":
                {
                    boatSpeed -= Time.deltaTime * (boatSpeed * boatSpeed * boatDeceleration * 1.8f);
                    if (transform.eulerAngles.y <= boatInitialRotation)
                    {
                        forcePoint += Time.deltaTime * boatTurningSpeed * (boatForceSensitivity);
                        transform.eulerAngles = new Vector3(transform.eulerAngles.x,
                            transform.eulerAngles.y + forcePoint,
                            transform.eulerAngles.z);
                    }

                    yield return new WaitForSeconds(0.2f);
                    stuckSide = StuckSide.None;
                    boatStucked = false;
                    forcePoint = 0f;
                    break;
                }
            }
        }

        /// <summary>
        /// direction -1 is a left stroke, 1 is a right stroke and 9 is an obstacle hit.
        /// </summary>
        IEnumerator playerAnimation(int direction)
        {
            if (direction != 9)
            {
                if (prevDirection != direction)
                {
                    if (direction == 1)
                    {
                        character.PlayAnimation("KayakPedalRight");
                    }
                    else if (direction == -1)
                    {
                        character.PlayAnimation("KayakPedalLeft");
                    }
                }
                else
                {
                    // Repeating the same side waits 0.01 s so the same clip can restart. Meanwhile
                    // the touch flag is still set, so CheckInput may start more of these
                    // coroutines.
                    yield return new WaitForSeconds(0.01f);
                    if (direction == 1)
                    {
                        character.PlayAnimation("KayakPedalRight");
                    }
                    else if (direction == -1)
                    {
                        character.PlayAnimation("KayakPedalLeft");
                    }
                }

                // Idle is queued so the character returns to it after the stroke clip.
                character.QueueAnimation("KayakIdle");

                prevDirection = direction;

                // Setting isLeft/isRight is what lets Initialize turn the stroke into a rotation.
                if (direction == -1)
                {
                    isLeft = true;
                    touchLeft = false;
                }
                else if (direction == 1)
                {
                    isRight = true;
                    touchRight = false;
                }
            }
            else
            {
                character.PlayAnimation("KayakHit");
            }
        }

        void OnCollisionEnter(Collision other)
        {
            // Objects are told apart by name only: wood and stone are penalties (−2 each), side
            // colliders mark the boat stuck, and Finish ends the race.
            if (other.gameObject.name == "KayakWood" || other.gameObject.name == "KayakStone")
            {
                PlayOnHitObstacle();
                AudioManager.PlaySFX("RowingHitObstacle", 0.0f, 1.0f);
                rowingScoreManager.PopupScore(other.gameObject, "minus");
                hitObstacleCount++;
                score -= 2;
            }
            else if (other.gameObject.name == "ColliderLeft" || other.gameObject.name == "ColliderRight")
            {
                boatStucked = true;
                AudioManager.PlaySFX("RowingHitObstacle", 0.0f, 1.0f);
            }
            else if (other.gameObject.name == "Finish")
            {
                // GameOver is called directly here. The Finish state also keeps StartTimer from
                // running again.
                currentState = GameState.Finish;
                isFinish = true;
                GameOver();
            }
        }

        void OnCollisionExit(Collision other)
        {
            // Leaving a side collider clears the stuck state even if a TurningBoat coroutine is
            // still waiting.
            if (other.gameObject.name == "ColliderLeft" || other.gameObject.name == "ColliderRight")
            {
                boatStucked = false;
                stuckSide = StuckSide.None;
            }
        }

        void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.name == "GatePointBig" || other.gameObject.name == "GatePointNormal" ||
                other.gameObject.name == "GatePointSmall")
            {
                AudioManager.PlaySFX("RowingPassedGate", 0.0f, 1.0f);
                rowingScoreManager.PopupScore(other.gameObject, "plus");
                // Disabling the gate's collider makes each gate score only once.
                other.GetComponent<BoxCollider>().enabled = false;
                enterGateCount++;

                // Smaller gates are worth more: big 15, normal 20, small 25.
                if (other.gameObject.name == "GatePointBig")
                {
                    score += 15;
                }
                else if (other.gameObject.name == "GatePointNormal")
                {
                    score += 20;
                }
                else if (other.gameObject.name == "GatePointSmall")
                {
                    score += 25;
                }

                if (listOfTrackingType.Contains(MissionType.Score))
                {
                    gameMissionTracker.UpdateMissionValue(MissionType.Score, score);
                }

                if (listOfTrackingType.Contains(MissionType.EnterGateCount))
                {
                    gameMissionTracker.UpdateMissionValue(MissionType.EnterGateCount, enterGateCount);
                }
            }

            // Checked separately from the gates; entering a whirlpool starts drift in
            // CheckWhirlpool until OnTriggerExit.
            if (other.gameObject.name == "WhirlpoolLeft")
            {
                isWhirlpool = true;
                whirlpoolIndex = 0;
            }
            else if (other.gameObject.name == "WhirlpoolRight")
            {
                isWhirlpool = true;
                whirlpoolIndex = 1;
            }
        }

        void OnTriggerExit(Collider other)
        {
            if (other.gameObject.name == "WhirlpoolLeft" || other.gameObject.name == "WhirlpoolRight")
            {
                isWhirlpool = false;
            }
        }
    }
}

/*
 * Runs the trampoline minigame: the character bounces along a parabolic arc, the player tilts it
 * with left and right buttons, and gestures drawn mid-air trigger style spins that award score
 * when the spin ends. InitializeGame loads the equipped unit's attributes with avatar percentage
 * boosts, StartGame resets the bounce state, and Update drives each frame: bonus gesture
 * selection, per-gesture score regeneration, the arc, spin payout, landing judgement, the floating
 * score popup and tilt auto-correction. Two warm-up bounces count down before the 60-second timer
 * runs, and mission values are reported as gestures and scores happen.
 */
using CyroNix.Utility;
using JalnoVik.Character;
using JalnoVik.Data;
using JalnoVik.Game;
using MongoDB.Bson;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using CharacterController = JalnoVik.Character.CharacterController;

namespace JalnoVik.Competition.Trampoline
{
    public class TrampolineTournamentManager : BaseGameController
    {
        /// <summary>
        /// These three fields are filled in InitializeGame from the equipped unit, then scaled by
        /// avatar bonuses.
        /// </summary>
        [Header("Attributes")]
        public float attributeAcrobatic;
        public float attributeJumpingPower;
        public float attributeRotateSkill;

        [Header("")]
        public CharacterController character;

        [Header("")]
        [SerializeField] private float timeLeft = 60;
        /// <summary>
        /// Tilt speed in degrees per second, from 100 rising toward 250 with RotateSkill; the
        /// formula is in InitializeTrampolineGame.
        /// </summary>
        [SerializeField] private float sensitivity;

        [Header("Balancing")]
        [SerializeField] private float jumpingMultiplier = 0.5f;
        [SerializeField] private float rotateMultiplier = 0.5f;
        /// <summary>
        /// Base seconds before a used gesture's score returns to its initial value, shortened by
        /// Acrobatic in GestureDetails.
        /// </summary>
        [SerializeField] private float initCooldown = 5f;
        /// <summary>
        /// Starting score for each gesture index 0 to 8; the regeneration and reset paths index it
        /// per gesture, so it needs one entry per gesture.
        /// </summary>
        [SerializeField] private int[] initialGestureScore;
        [Header("")]

        [SerializeField] private Transform mainCanvas;
        [SerializeField] private GameObject player;

        [SerializeField] private GameObject trampolinePrefab;
        [SerializeField] private GameObject gestureListParent;

        [Header("")]
        [SerializeField] private TextMeshPro[] gestureScoreText;
        [SerializeField] private UnityEngine.UI.Image[] gestureSlot;

        [Header("")]
        [SerializeField] private TextMeshPro scoreText;
        [SerializeField] private TextMeshPro timeText;
        [SerializeField] private TextMeshPro readyText;

        [SerializeField] private GameObject scoreParent;
        [SerializeField] private SpriteRenderer hundreds;
        [SerializeField] private SpriteRenderer tens;
        [SerializeField] private SpriteRenderer ones;

        /// <summary>
        /// Indexed by a single decimal digit, so ten sprites are needed, 0 through 9.
        /// </summary>
        [SerializeField] private Sprite[] digitSprite;

        /// <summary>
        /// One-time jump bonus added to jumpingTier on the second clean landing.
        /// </summary>
        private float firstTimeY;
        /// <summary>
        /// t is time along the current arc and y the height it produces; both restart at each
        /// landing.
        /// </summary>
        private float t;
        private float y;

        /// <summary>
        /// Degrees about the z axis, wrapped into roughly 0 to 360; 0 is upright.
        /// </summary>
        private float bodyAngle;
        /// <summary>
        /// Second root of the jump parabola: a larger value gives a higher and longer jump.
        /// </summary>
        private float airTime;
        /// <summary>
        /// Grows by 1 after each clean landing and is capped at 7 before airTime is derived from
        /// it. A value of -1 marks the single closing bounce after time runs out.
        /// </summary>
        private float jumpingTier;

        /// <summary>
        /// Remaining spin, set to 0.3 per difficulty level and drained at 2 per second. A hard
        /// gesture at 0.9 therefore spins for 0.45 seconds.
        /// </summary>
        private float styleDuration;
        private float styleRotateSpeed;

        private float score;
        /// <summary>
        /// Pending award from the last gesture. It is paid when the spin ends and dropped on a
        /// failed landing.
        /// </summary>
        private float scoreIncrement;

        private float rectPosX;
        private float playerPosX;

        /// <summary>
        /// Seconds until a new set of bonus gestures is chosen. At 0 the current three bonus
        /// gestures are live and score double.
        /// </summary>
        private float bonusCooldown;

        //For auto correction
        private float startTime;
        private float angleCovered;
        private float completionRate;
        private float startAngle;

        /// <summary>
        /// Rounds 1 and 2 are warm-up bounces; from round 3 the timer runs and drawing is allowed.
        /// </summary>
        private int round;
        private int tempbonusIndex;
        /// <summary>
        /// Number of gestures that hit a live bonus, reported as DesignatedPoseCount.
        /// </summary>
        private int correctAmountBonusGesture;

        /// <summary>
        /// Cleared at each landing and set again in most branches. After the closing bounce it
        /// stays false, which freezes the character.
        /// </summary>
        private bool isJumping;
        private bool autoRotate;
        /// <summary>
        /// Gate for CheckGesture. It opens 0.1 s into each clean jump and again after each paid
        /// spin, and closes when a gesture is drawn or the character lands.
        /// </summary>
        private bool enableDraw;
        /// <summary>
        /// True on warm-up and failed bounces: tilt input is ignored and t advances twice as fast,
        /// at 3 per second instead of 1.5.
        /// </summary>
        private bool drawFail;

        /// <summary>
        /// Set when round 3 starts and cleared when the timer hits zero. It gates button input and
        /// the timer.
        /// </summary>
        private bool gameStart;
        private bool isLeft;
        private bool isRight;

        private string animName;

        /// <summary>
        /// Current value of each gesture, cut to three quarters per use. gestureRegen counts down
        /// the seconds until that value is restored in full.
        /// </summary>
        private float[] gestureScore = new float[9];
        private float[] gestureRegen = new float[9];

        /// <summary>
        /// Gestures whose score is below initial because they were used and have not regenerated
        /// yet. Entries are unique.
        /// </summary>
        private List<int> gestureNotMaxList = new List<int>();
        private List<int> bonusGesturePool = new List<int>();

        /// <summary>
        /// The three distinct bonus gestures. They are zeroed while the cooldown runs, and that is
        /// harmless because bonuses only apply at cooldown 0.
        /// </summary>
        private int[] bonusGestureIndex = new int[3];
        private int[] strokeFinished = new int[4];

        public int gestureCount;

        private static System.Collections.Generic.Dictionary<string, int> ds;

        // property access
        public bool EnableDraw
        {
            get { return enableDraw; }
        }

        /// <summary>
        /// Registers the button listener, which OnDestroy removes, and the end-game callback, then
        /// spawns the character. Each attribute is raised by its avatar status as a percent:
        /// Acrobatic 40 with avatar 25 becomes 40 + 40 * 25 / 100 = 50.
        /// </summary>
        public override void InitializeGame() {
            Messenger.AddListener<CyroNix.UI.ButtonHandler, CyroNix.UI.ButtonState>("TrampolineButtonEvent", TrampolineButtonHandler);

            GameManager.SetEndGameCallback(EndGame);

            InitializePlayer();
            AudioManager.PlayBGM("Archer", true);

            var tmpPlayerUnitID = PlayerData.GetEquippedUnit((int)Sport.Trampoline);
            UnitData tmpPlayerUnitData = PlayerData.GetUnit(tmpPlayerUnitID, (int)Sport.Trampoline);
            attributeAcrobatic = tmpPlayerUnitData.CalculatedUnitStatus((int)Status.Acrobatic);
            attributeJumpingPower = tmpPlayerUnitData.CalculatedUnitStatus((int)Status.JumpingPower);
            attributeRotateSkill = tmpPlayerUnitData.CalculatedUnitStatus((int)Status.RotateSkill);

            attributeAcrobatic += attributeAcrobatic * PlayerData.GetAvatarStatus("Acrobatic") / 100f;
            attributeJumpingPower += attributeJumpingPower * PlayerData.GetAvatarStatus("JumpingPower") / 100f;
            attributeRotateSkill += attributeRotateSkill * PlayerData.GetAvatarStatus("RotateSkill") / 100f;

            if (listOfTrackingType.Contains(MissionType.AthleteLevel))
            {
                gameMissionTracker.UpdateMissionValue(MissionType.AthleteLevel, tmpPlayerUnitData.Level);
            }
            
            base.InitializeGame();
        }

        public override void StartGame()
        {
            InitializeTrampolineGame();
        }

        void OnDestroy()
        {
            Messenger.RemoveListener<CyroNix.UI.ButtonHandler, CyroNix.UI.ButtonState>("TrampolineButtonEvent", TrampolineButtonHandler);
        }

        /// <summary>
        /// Input counts only after gameStart. Both Up and Exit clear a held direction, so
        /// sliding off a button releases it.
        /// </summary>
        private void TrampolineButtonHandler(CyroNix.UI.ButtonHandler eventObject, CyroNix.UI.ButtonState buttonState)
        {
            // Input counts only after gameStart. Up and Exit both clear a held direction, so
            // sliding off a button releases it.
            if (gameStart)
            {
                if (buttonState == CyroNix.UI.ButtonState.Down)
                {
                    if (eventObject.name == "RightButton") { isRight = true; }
                    else if (eventObject.name == "LeftButton") { isLeft = true; }
                }
                if (buttonState == CyroNix.UI.ButtonState.Up || buttonState == CyroNix.UI.ButtonState.Exit)
                {
                    if (eventObject.name == "RightButton") { isRight = false; }
                    else if (eventObject.name == "LeftButton") { isLeft = false; }
                }
            }
        }

        private void InitializePlayer()
        {
            var tmpGender = PlayerData.GetUnit(PlayerData.GetEquippedUnit((int)GameManager.SportType), (int)GameManager.SportType).Gender;
            // The prefab is chosen by the equipped unit's gender. Parenting it to player lets the
            // player transform's position and rotation move and spin the character.
            character = Instantiate(CharacterFactory.GetCharacter(tmpGender).GetComponent<CharacterController>());
            character.InitializeCharacter(PlayerData.GetEquippedUnit((int)GameManager.SportType));

            if (PlayerData.CurrentTournament.tournamentID == "TUR401")
            {
                character.OverrideAvatar("Hair", 4000);
            }

            character.transform.parent = player.transform;
            character.transform.position = new Vector3(0, -1f, 0);
            character.transform.eulerAngles = Vector3.zero;
        }

        /// <summary>
        /// Starts the first warm-up bounce with no control and airTime 4, and restores every
        /// gesture to its initial score.
        /// </summary>
        private void InitializeTrampolineGame()
        {
            t = 0;
            round = 1;

            bodyAngle = 0;
            jumpingTier = 0;
            airTime = 4f;

            timeLeft = 60;
            drawFail = true;
            rectPosX = 510f;

            isJumping = true;

            GestureScoreReset();
            // Example: RotateSkill 100 gives 10 / (10 + 10) = 0.5, so sensitivity is 100 + 0.5 *
            // 150 = 175 degrees per second.
            sensitivity = 100f + (0.1f * attributeRotateSkill / (10 + 0.1f * attributeRotateSkill)) * 150f;
        }

        void ShowResultPanel()
        {
            AudioManager.StopSFX();
            AudioManager.StopBGM();

            GameManager.MissionResult = gameMissionTracker.GetMissionStatus();
            // The float score is truncated toward zero by the int cast.
            GameManager.ShowResult((int)score);
        }

        void EndGame()
        {
            Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenu");
            SceneController.UnloadScene(this.gameObject.scene);
        }

        void Update()
        {
            // The timer only advances after the warm-up rounds, and only until it stops itself by
            // clearing gameStart.
            if (round > 2 && gameStart)
            {
                StartTimer();
            }

            if (bonusCooldown > 0)
            {
                bonusCooldown -= Time.deltaTime;
                if (bonusCooldown <= 0)
                {
                    bonusCooldown = 0;

                    // When the cooldown expires, three distinct gestures out of 0 to 8 are drawn
                    // by removing each pick from the pool. Each pick's first child, its highlight,
                    // is shown. The pool is cleared afterwards so the next refill starts empty.
                    bonusGesturePool.Add(0);
                    bonusGesturePool.Add(1);
                    bonusGesturePool.Add(2);
                    bonusGesturePool.Add(3);
                    bonusGesturePool.Add(4);
                    bonusGesturePool.Add(5);
                    bonusGesturePool.Add(6);
                    bonusGesturePool.Add(7);
                    bonusGesturePool.Add(8);

                    tempbonusIndex = Random.Range(0, bonusGesturePool.Count);
                    bonusGestureIndex[0] = bonusGesturePool[tempbonusIndex];
                    gestureListParent.transform.GetChild(bonusGestureIndex[0]).transform.GetChild(0).gameObject.SetActive(true);
                    bonusGesturePool.RemoveAt(tempbonusIndex);

                    tempbonusIndex = Random.Range(0, bonusGesturePool.Count);
                    bonusGestureIndex[1] = bonusGesturePool[tempbonusIndex];
                    gestureListParent.transform.GetChild(bonusGestureIndex[1]).transform.GetChild(0).gameObject.SetActive(true);
                    bonusGesturePool.RemoveAt(tempbonusIndex);

                    tempbonusIndex = Random.Range(0, bonusGesturePool.Count);
                    bonusGestureIndex[2] = bonusGesturePool[tempbonusIndex];
                    gestureListParent.transform.GetChild(bonusGestureIndex[2]).transform.GetChild(0).gameObject.SetActive(true);
                    bonusGesturePool.RemoveAt(tempbonusIndex);

                    bonusGesturePool.Clear();
                }
            }

            // When a gesture's regen timer runs out, its score returns to the initial value and it
            // leaves the not-at-max list.
            for (int i = 0; i < gestureRegen.Length; i++)
            {
                if (gestureRegen[i] > 0)
                {
                    gestureRegen[i] -= Time.deltaTime;
                    
                    if (gestureRegen[i] <= 0)
                    {
                        gestureRegen[i] = 0;

                        gestureScore[i] = initialGestureScore[i];

                        for (int j =0; j < gestureNotMaxList.Count; j++)
                        {
                            if (gestureNotMaxList[j] == i)
                            {
                                gestureNotMaxList.RemoveAt(j);
                                break;
                            }
                        }
                    }
                }
            }

            if (isJumping)
            {
                if (!drawFail) //Can draw = More T //Fail bounce = higher speed
                {
                    t += Time.deltaTime * 1.5f;

                    if (isLeft) 
                    {
                        bodyAngle -= sensitivity * Time.deltaTime;
                    }
                    if (isRight) 
                    {
                        bodyAngle += sensitivity * Time.deltaTime;
                    }
                }
                else
                {
                    t += Time.deltaTime * 3f;
                }

                // The parabola is 0 at t = 0 and at t = airTime and peaks at 0.415 * (airTime /
                // 2)^2. airTime 4 peaks at 1.66, while the tier-7 airTime of 9.6 peaks near 9.56.
                // A controlled jump with airTime 4 lasts 4 / 1.5, about 2.7 seconds.
                y = -0.415f * t * (t - airTime);
                player.transform.position = new Vector3(transform.position.x, y, transform.position.z);

                // A spin adds its rotation on top of any tilt input. Payout happens once, on the
                // frame styleDuration first drops below zero, after which it is reset to 0.
                if (styleDuration > 0) //Rotation (Style)
                {
                    styleDuration -= Time.deltaTime * 2f;
                    bodyAngle += styleRotateSpeed * Time.deltaTime;
                }
                else if (styleDuration < 0)
                {
                    styleDuration = 0;

                    // Pays only a positive pending award while time remains, and reopens drawing
                    // so another gesture fits in the same jump.
                    if (scoreIncrement > 0 && timeLeft > 0)
                    {
                        enableDraw = true;

                        score += scoreIncrement;
                        scoreText.text = Mathf.Round(score).ToString();

                        scoreParent.transform.position = new Vector3(100, 0, 5);
                        scoreParent.SetActive(true);

                        AudioManager.PlaySFX("CommonScore");

                        // The popup fills its renderers from the left, so a one-digit award shows
                        // in the hundreds slot. For 57, the hundreds slot shows (57 - 7) / 10 = 5
                        // and the tens slot 7. For 123 the slots show 1, 2 and 3. Awards of 1000
                        // or more show only their last three digits.
                        if (scoreIncrement < 10)
                        {
                            hundreds.sprite = digitSprite[((int)scoreIncrement % 10)];
                            tens.sprite = null;
                            ones.sprite = null;
                        }
                        else if (scoreIncrement < 100)
                        {
                            hundreds.sprite = digitSprite[((int)scoreIncrement % 100 - (int)scoreIncrement % 10) / 10];
                            tens.sprite = digitSprite[((int)scoreIncrement % 10)];
                            ones.sprite = null;
                        }
                        else
                        {
                            hundreds.sprite = digitSprite[((int)scoreIncrement % 1000 - (int)scoreIncrement % 100) / 100];
                            tens.sprite = digitSprite[((int)scoreIncrement % 100 - (int)scoreIncrement % 10) / 10];
                            ones.sprite = digitSprite[((int)scoreIncrement % 10)];
                        }

                        if (listOfTrackingType.Contains(MissionType.Score))
                        {
                            gameMissionTracker.UpdateMissionValue(MissionType.Score, score);
                        }
                    }
                }

                // Wraps by one turn per frame, which is enough at these rotation speeds per frame.
                if (bodyAngle > 360) { bodyAngle -= 360; }
                else if (bodyAngle < 0) { bodyAngle += 360; }

                // y drops below zero once t passes airTime, and that is the landing.
                if (y < 0) //met ground
                {
                    character.PlayAnimation("TrampolineJumpEasy01");
                    trampolinePrefab.GetComponent<Animation>().Play();
                    AudioManager.PlaySFX("TrampolineBounce");

                    isJumping = false;
                    t = 0;
                    enableDraw = false;

                    if (timeLeft > 1)
                    {
                        // A landing fails if a spin is still running or the body is more than 50
                        // degrees from upright. For example, 40 degrees lands cleanly and 60
                        // degrees fails.
                        if (styleDuration > 0 || (bodyAngle > 50 && bodyAngle < 310))
                        {
                            // A fail starts the ease back to upright, shortens the next bounce to
                            // airTime 3 and drops the pending award. It lowers jumpingTier by 2
                            // when nearly upside down, between 145 and 215 degrees, and by 1.5
                            // otherwise, with a floor of 1.
                            AngleAutoCorrection();

                            drawFail = true;
                            character.PlayAnimation("TrampolineJumpFail");
                            AudioManager.PlaySFX("TrampolineJumpFail");

                            airTime = 3;
                            scoreIncrement = 0;

                            if (bodyAngle > 145 && bodyAngle < 215)
                            {
                                jumpingTier -= 2;
                            }
                            else
                            {
                                jumpingTier -= 1.5f;
                            }

                            if (jumpingTier < 1) //jumpingTier min
                            {
                                jumpingTier = 1;
                            }
                        }
                        else
                        {
                            // Every clean landing hides the bonus highlights and restarts the 2.5
                            // s bonus cooldown.
                            BonusGestureReset();

                            if (round == 2)
                            {
                                // Example: JumpingPower 50 gives 5 / (10 + 5) * 5 = 1.67, so the
                                // second clean landing jumps from tier 1 to 2.67 and airTime
                                // becomes 2.67 * 0.8 + 4 = 6.13.
                                firstTimeY = 0.1f * attributeJumpingPower / (10 + 0.1f * attributeJumpingPower) * 5;
                                Debug.Log("firstTimeY : " + firstTimeY);
                                Debug.Log("Original JumpingTier : " + jumpingTier);
                                jumpingTier += firstTimeY;
                            }

                            if (jumpingTier > 7) //jumpingTier max
                            {
                                jumpingTier = 7;
                            }
                            Debug.Log("Final Jumping Tier : " + jumpingTier);
                            // airTime uses the tier before the increment below, so each clean
                            // landing's gain shows on the next jump. The first landing uses tier 0
                            // and gets airTime 4.
                            airTime = (jumpingTier * 0.8f) + 4;

                            round++;
                            jumpingTier += 1;

                            if (readyText != null)
                            {
                                // Round 2 shows "1", and round 3 shows "GO!" and starts the game.
                                // Once the destroyed object compares equal to null, later landings
                                // skip this block.
                                if (round == 3)
                                {
                                    gameStart = true;
                                    readyText.text = "GO!";
                                    Destroy(readyText.gameObject, 0.4f);
                                }
                                else
                                {
                                    readyText.text = (3 - round).ToString();
                                } 
                            }

                            // From round 3 each clean landing gives tilt control and opens drawing
                            // 0.1 s after takeoff.
                            if (round > 2)
                            {
                                drawFail = false;
                                StartCoroutine(BounceDrawDelay(0.1f));
                            }
                        }
                        isJumping = true;
                    }
                    else if (jumpingTier != -1)
                    {
                        AngleAutoCorrection();
                        RandomScoreReset();

                        drawFail = true;
                        airTime = 2.5f;
                        scoreIncrement = 0;

                        jumpingTier = -1;
                        isJumping = true;
                    }

                }

            }

            if (scoreParent.activeSelf)
            {
                // The popup rises at 2.5 units per second from y = 0 and hides at y = 2, so it
                // shows for 0.8 seconds.
                scoreParent.transform.Translate(Vector3.up * 2.5f * Time.deltaTime);

                if (scoreParent.transform.position.y >= 2f)
                {
                    scoreParent.SetActive(false);
                }
            }

            if (autoRotate)
            {
                // completionRate reduces to 1.4 times the elapsed time, so the ease takes about
                // 0.71 seconds at any start angle. It lerps straight toward 0: from 300 degrees
                // the body turns back through 180 instead of forward to 360.
                angleCovered = (Time.time - startTime) * (startAngle * 1.4f);
                completionRate = angleCovered / startAngle;
                bodyAngle = Mathf.Lerp(startAngle, 0, completionRate);

                if (completionRate >= 1)
                {
                    autoRotate = false;
                }
            }

            player.transform.rotation = Quaternion.Euler(0, 0, bodyAngle);
        }

        /// <summary>
        /// Maps each gesture name to index 0 to 8, a difficulty of 1 to 3 and a random base spin
        /// speed in degrees per second. Unknown names and calls made while drawing is closed are
        /// ignored.
        /// </summary>
        public void CheckGesture(string gesture)
        {
            if (enableDraw)
            {
                switch (gesture)
                {
                    case "Horizontal Line":
                        GestureDetails(0, 1, Random.Range(20f, 65f));
                        break;
                    case "Vertical Line":
                        GestureDetails(1, 1, Random.Range(20f, 65f));
                        break;
                    case "Diagonal Line":
                        GestureDetails(2, 1, Random.Range(15f, 70f));
                        break;
                    case "More Than":
                        GestureDetails(3, 2, Random.Range(50f, 165f));
                        break;
                    case "Less Than":
                        GestureDetails(4, 2, Random.Range(25f, 100f));
                        break;
                    case "Check":
                        GestureDetails(5, 2, Random.Range(35f, 140f));
                        break;
                    case "N":
                        GestureDetails(6, 3, Random.Range(120f, 180f));
                        break;
                    case "Z":
                        GestureDetails(7, 3, Random.Range(100f, 200f));
                        break;
                    case "D":
                        GestureDetails(8, 3, Random.Range(85f, 230f));
                        break;
                }
            }
        }

        private void GestureDetails(int gestureIndex, int valueIndex, float rotateSpeed)
        {
            // A match with a live bonus doubles the gesture's current value.
            if (bonusCooldown <= 0) //If bonus overlap break
            {
                if (gestureIndex == bonusGestureIndex[0] || gestureIndex == bonusGestureIndex[1] || gestureIndex == bonusGestureIndex[2])
                {
                    scoreIncrement = gestureScore[gestureIndex] * 2;
                    correctAmountBonusGesture++; // count correct amount bonus gesture
                }
                else
                {
                    scoreIncrement = gestureScore[gestureIndex];
                }
            }
            else
            {
                scoreIncrement = gestureScore[gestureIndex];
            }

            // Repeated use decays the value: an initial 20 pays 20, then 15, then 11.25.
            gestureScore[gestureIndex] *= 0.75f;

            // Any gesture drawn while the bonus is live, bonus or not, ends that bonus set and
            // restarts the cooldown.
            if (bonusCooldown <= 0)
            {
                BonusGestureReset();
            }

            // Example: Acrobatic 100 with initCooldown 5 gives 5 * (1 - 10 / 20) = 2.5 seconds.
            // Each use restarts the timer, and expiry restores the full initial value.
            gestureRegen[gestureIndex] = initCooldown * (1 - 0.1f * attributeAcrobatic / (10 + 0.1f * attributeAcrobatic));

            bool skipAdd = false;
            for (int i = 0; i < gestureNotMaxList.Count; i++)
            {
                if (gestureNotMaxList[i] == gestureIndex)
                {
                    skipAdd = true;
                    break;
                }
            }
            if (!skipAdd) //check duplicate of gesture index
            {
                gestureNotMaxList.Add(gestureIndex);
            }

            // Later rounds spin faster: in round 5 the speed gains 5 to 20 percent.
            styleRotateSpeed = rotateSpeed * (1 + round * Random.Range(0.01f, 0.04f));
            enableDraw = false;

            if (valueIndex == 1)
            {
                // The integer Random.Range excludes its upper bound, so the clip suffix is 01 or
                // 02.
                animName = "TrampolineJumpEasy0" + Random.Range(1, 3);
            }
            else if (valueIndex == 2)
            {
                animName = "TrampolineJumpMedium0" + Random.Range(1, 3);
            }
            else if (valueIndex == 3)
            {
                animName = "TrampolineJumpHard0" + Random.Range(1, 3);
            }
            AudioManager.PlaySFX("TrampolineJump");
            character.PlayAnimation(animName);
            styleDuration = valueIndex * 0.3f;

            // valueIndex runs from 1 to 3, so only the first three counters are used.
            strokeFinished[valueIndex - 1]++;

            gestureCount++;

            if (listOfTrackingType.Contains(MissionType.GestureCount))
            {
                gameMissionTracker.UpdateMissionValue(MissionType.GestureCount, gestureCount);
            }

            if (listOfTrackingType.Contains(MissionType.DesignatedPoseCount))
            {
                gameMissionTracker.UpdateMissionValue(MissionType.DesignatedPoseCount, correctAmountBonusGesture);
            }
        }

        private void StartTimer()
        {
            timeLeft -= Time.deltaTime;
            // Reaching zero clears gameStart, which stops further calls, so the result panel is
            // shown once.
            if (timeLeft <= 0)
            {
                timeLeft = 0;
                gameStart = false;
                ShowResultPanel();
            }
            timeText.text = TimeConverter.ConvertSeconds(timeLeft).ToString();
        }

        private void AngleAutoCorrection()
        {
            // Skipping an upright body also keeps startAngle from being 0, which would divide by
            // zero in the ease.
            if (bodyAngle != 0)
            {
                startAngle = bodyAngle;
                startTime = Time.time;
                autoRotate = true;
            }
        }

        private void GestureScoreReset()
        {
            for (int i = 0; i < initialGestureScore.Length; i++)
            {
                gestureScore[i] = initialGestureScore[i];
            }
        }

        /// <summary>
        /// Restores one random used gesture to its initial score and clears its regen timer. With
        /// an empty list the index is 0, so gesture 0 is restored.
        /// </summary>
        private void RandomScoreReset()
        {
            int i = Random.Range(0, gestureNotMaxList.Count);
            if (gestureNotMaxList.Count > 0)
            {
                i = gestureNotMaxList[i];
            }

            gestureScore[i] = initialGestureScore[i];
            gestureRegen[i] = 0;


            for (int j = 0; j < gestureNotMaxList.Count; j++)
            {
                if (gestureNotMaxList[j] == i)
                {
                    gestureNotMaxList.RemoveAt(j);
                }
            }
        }

        /// <summary>
        /// Hides the current bonus highlights, zeroes the picks and restarts a 2.5 second wait
        /// before Update chooses new ones.
        /// </summary>
        private void BonusGestureReset()
        {
            gestureListParent.transform.GetChild(bonusGestureIndex[0]).transform.GetChild(0).gameObject.SetActive(false);
            gestureListParent.transform.GetChild(bonusGestureIndex[1]).transform.GetChild(0).gameObject.SetActive(false);
            gestureListParent.transform.GetChild(bonusGestureIndex[2]).transform.GetChild(0).gameObject.SetActive(false);

            bonusGestureIndex[0] = 0;
            bonusGestureIndex[1] = 0;
            bonusGestureIndex[2] = 0;

            bonusCooldown = 2.5f;
        }

        /// <summary>
        /// Opens drawing after the given delay; it is used to unlock gestures 0.1 s into each clean
        /// jump.
        /// </summary>
        private IEnumerator BounceDrawDelay(float delayDuration)
        {
            yield return new WaitForSeconds(delayDuration);
            enableDraw = true;
        }

    }
}

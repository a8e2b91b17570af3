using System.Collections;
using CyroNix.UI;
using CyroNix.Utility;
using JalnoVik.Character;
using JalnoVik.Data;
using JalnoVik.Game;
using TMPro;
using UnityEngine;
using CharacterController = JalnoVik.Character.CharacterController;

namespace JalnoVik.Competition.Archery
{
    /// <summary>
    /// Archery match: a quiver of arrows shot one at a time at a single target against the clock.
    /// Pressing the shoot control draws the bow and shows a swaying crosshair, dragging moves the
    /// aim, and releasing shoots. Wind, sway and spread move the arrow away from the aim; each arrow
    /// scores its ring, 10 in the centre down to 1 on the rim and 0 off the face. The match ends
    /// when the last arrow has landed or the clock runs out.
    /// </summary>
    public class ArcheryCompetition : BaseGameController
    {
        [Header("Attributes")]
        public float attributeGripStrength;
        public float attributeThrusting;
        public float attributeAccuracy;

        [Header("Archery Components")]
        [SerializeField] private GameObject characterHolder;
        /// <summary>
        /// Centre of the target face; the face's diameter is its x scale, as for the training
        /// target.
        /// </summary>
        [SerializeField] private Transform target;
        [SerializeField] private Transform crosshair;
        /// <summary>
        /// The scoring arrow flies unseen along the aim line and shows once it sticks in the
        /// target; the dummy is the arrow seen leaving the bow, hidden again when it lands.
        /// </summary>
        [SerializeField] private ArrowScript arrow;
        [SerializeField] private ArrowScript dummyArrow;

        [Header("")]
        [SerializeField] private TextMeshPro scoreText;
        [SerializeField] private TextMeshPro timerText;
        [SerializeField] private TextMeshPro arrowText;
        [SerializeField] private TextMeshPro windText;
        [SerializeField] private TextMeshPro shotScoreText;

        public CharacterController character;

        [Header("Balancing")]
        [SerializeField] private float gameTimer = 60f;
        [SerializeField] private int arrowAmount = 10;
        /// <summary>
        /// Wind is drawn for every arrow between -maxWind (to the left) and maxWind.
        /// </summary>
        [SerializeField] private float maxWind = 5f;
        /// <summary>
        /// Sideways drift per unit of wind, in target radii, before Thrusting lowers it: a wind of
        /// 5 moves the arrow 0.6 radius, three rings.
        /// </summary>
        [SerializeField] private float windDrift = 0.12f;
        /// <summary>
        /// Crosshair sway and random spread, in target radii, before Grip Strength and Accuracy
        /// lower them.
        /// </summary>
        [SerializeField] private float swayAmplitude = 0.35f;
        [SerializeField] private float spreadRadius = 0.15f;
        /// <summary>
        /// Screen pixels of drag that move the aim by one target radius.
        /// </summary>
        [SerializeField] private float aimSensitivity = 200f;
        /// <summary>
        /// Arrow step per frame; ArrowScript moves by a fixed step every Update.
        /// </summary>
        [SerializeField] private float arrowSpeed = 1.5f;
        [SerializeField] private float nextArrowDelay = 1.5f;

        private int score;
        private int arrowShot;
        private float wind;
        private float swayTime;
        private float targetRadius;
        private Vector3 aimOffset;

        private bool gameStart;
        private bool isReady;
        private bool isDrawing;

        /// <summary>
        /// The saturating curve the other games use for attributes: 0 at 0, 0.5 at 100, toward 1
        /// beyond.
        /// </summary>
        private float AttributeRatio(float attribute)
        {
            return (0.1f * attribute) / (10f + (0.1f * attribute));
        }

        /// <summary>
        /// Two sine waves of different speed trace a wandering figure; Grip Strength 100 halves
        /// its size.
        /// </summary>
        private Vector3 Sway
        {
            get
            {
                float amplitude = swayAmplitude * targetRadius * (1f - AttributeRatio(attributeGripStrength));
                return new Vector3(Mathf.Sin(swayTime * 1.9f) * amplitude, Mathf.Sin(swayTime * 2.7f) * amplitude * 0.8f, 0f);
            }
        }

        /// <summary>
        /// Where the crosshair points on the plane of the target face.
        /// </summary>
        private Vector3 AimPoint
        {
            get { return target.position + aimOffset + Sway; }
        }

        #region Inherited Methods
        /// <summary>
        /// Takes attributes from the equipped unit unless isTestingAttributes is set, raised by the
        /// avatar bonus percent, then spawns the archer.
        /// </summary>
        public override void InitializeGame()
        {
            Messenger.AddListener<ButtonHandler, ButtonState>("ShootControllerEvent", ShootControllerHandler);
            GameManager.SetEndGameCallback(EndGame);

            UnitData data = PlayerData.GetUnit(PlayerData.GetEquippedUnit((int)Sport.Archery), (int)Sport.Archery);
            if (!isTestingAttributes)
            {
                // Status 0, 1 and 2 are Grip Strength, Thrusting and Accuracy.
                attributeGripStrength = data.CalculatedUnitStatus(0);
                attributeThrusting = data.CalculatedUnitStatus(1);
                attributeAccuracy = data.CalculatedUnitStatus(2);

                attributeGripStrength += (attributeGripStrength * PlayerData.GetAvatarStatus("GripStrength") / 100f);
                attributeThrusting += (attributeThrusting * PlayerData.GetAvatarStatus("Thrusting") / 100f);
                attributeAccuracy += (attributeAccuracy * PlayerData.GetAvatarStatus("Accuracy") / 100f);
            }

            character = Instantiate(CharacterFactory.GetCharacter(data.Gender).GetComponent<CharacterController>());
            character.InitializeCharacter(PlayerData.GetEquippedUnit((int)Sport.Archery), -1);
            if (PlayerData.CurrentTournament.tournamentID == "TUR401")
            {
                character.OverrideAvatar("Hair", 4000);
            }

            character.transform.parent = characterHolder.transform;
            character.transform.localPosition = Vector3.zero;
            character.transform.localEulerAngles = Vector3.zero;
            character.PlayAnimation("ArcheryIdle");

            if (listOfTrackingType.Contains(MissionType.AthleteLevel))
            {
                gameMissionTracker.UpdateMissionValue(MissionType.AthleteLevel, data.Level);
            }

            targetRadius = target.localScale.x / 2f;
            crosshair.gameObject.SetActive(false);
            scoreText.text = score.ToString();
            arrowText.text = arrowAmount.ToString();
            timerText.text = TimeConverter.ConvertSeconds(gameTimer).ToString();

            AudioManager.PlayBGM("Archer", true);
            base.InitializeGame();
        }

        public override void StartGame()
        {
            gameStart = true;
            if (listOfTrackingType.Contains(MissionType.Time))
            {
                gameMissionTracker.SetTimeTracker("Start");
            }
            PrepareArrow();
        }
        #endregion

        #region Private Methods
        private void OnDestroy()
        {
            Messenger.RemoveListener<ButtonHandler, ButtonState>("ShootControllerEvent", ShootControllerHandler);
        }

        private void Update()
        {
            if (gameStart)
            {
                UpdateTimer();

                if (isDrawing)
                {
                    swayTime += Time.deltaTime;
                    // Drawn just in front of the face, before the stuck arrow at half a unit.
                    crosshair.position = AimPoint + new Vector3(0f, 0f, -0.6f);
                }
            }
        }

        /// <summary>
        /// Down draws the bow, Moved aims while drawn, and Up shoots; Exit also shoots, so sliding
        /// off the control does not leave the bow drawn.
        /// </summary>
        private void ShootControllerHandler(ButtonHandler eventObject, ButtonState buttonState)
        {
            if (gameStart)
            {
                if (buttonState == ButtonState.Down && isReady)
                {
                    isReady = false;
                    isDrawing = true;
                    // A random phase keeps an instant tap from always catching the sway at rest.
                    swayTime = Random.Range(0f, 10f);
                    crosshair.position = AimPoint + new Vector3(0f, 0f, -0.6f);
                    crosshair.gameObject.SetActive(true);
                    character.PlayAnimation("ArcheryBowPull");
                }
                else if (buttonState == ButtonState.Moved && isDrawing)
                {
                    aimOffset += eventObject.deltaPos / aimSensitivity * targetRadius;
                    aimOffset.z = 0f;
                    // The aim may leave the face, but not by more than one more radius.
                    aimOffset = Vector3.ClampMagnitude(aimOffset, targetRadius * 2f);
                }
                else if ((buttonState == ButtonState.Up || buttonState == ButtonState.Exit) && isDrawing)
                {
                    ShootArrow();
                }
            }
        }

        /// <summary>
        /// Puts both arrows back on the bow, draws a new wind and raises the bow; input opens here.
        /// </summary>
        private void PrepareArrow()
        {
            arrow.ResetArrow();
            dummyArrow.ResetArrow();

            wind = Random.Range(-maxWind, maxWind);
            windText.text = (wind < 0f ? "< " : string.Empty) + Mathf.Abs(wind).ToString("0.0") + (wind > 0f ? " >" : string.Empty);
            shotScoreText.text = string.Empty;
            aimOffset = Vector3.zero;

            character.PlayAnimation("ArcheryBowUp");
            character.QueueAnimation("ArcheryIdleStance");
            isReady = true;
        }

        /// <summary>
        /// The landing point is fixed at release: aim and sway, plus wind drift lowered by
        /// Thrusting, plus a random spread lowered by Accuracy. Both arrows get per-frame steps
        /// that bring them there.
        /// </summary>
        private void ShootArrow()
        {
            isDrawing = false;
            crosshair.gameObject.SetActive(false);

            arrowShot++;
            arrowText.text = (arrowAmount - arrowShot).ToString();
            if (listOfTrackingType.Contains(MissionType.ArrowCount))
            {
                gameMissionTracker.UpdateMissionValue(MissionType.ArrowCount, arrowShot);
            }

            Vector3 impactPoint = AimPoint;
            impactPoint.x += wind * windDrift * targetRadius * (1f - AttributeRatio(attributeThrusting));
            Vector2 spread = Random.insideUnitCircle * spreadRadius * targetRadius * (1f - AttributeRatio(attributeAccuracy));
            impactPoint.x += spread.x;
            impactPoint.y += spread.y;

            character.PlayAnimation("ArcheryShoot");
            character.QueueAnimation("ArcheryIdle");
            AudioManager.PlaySFX("ArcheryBowReleased");

            Vector3 path = impactPoint - arrow.transform.position;
            float flightFrames = Mathf.Max(2f, Mathf.Ceil(path.magnitude / arrowSpeed));
            arrow.ShootArrow(path / flightFrames);
            // The dummy lands one frame earlier and hides as it sticks, and the scoring arrow shows
            // in its place on the next frame. Trailing it by about one step, the scoring arrow
            // never touches the dummy on the way.
            dummyArrow.ShootArrow((impactPoint - dummyArrow.transform.position) / (flightFrames - 1f));

            StartCoroutine(ArrowFlight(impactPoint));
        }

        /// <summary>
        /// Waits until the arrow has landed: a collision sticks it, turning its body kinematic,
        /// half a unit in front of what it hit, or it flies past the target face without one. An
        /// arrow stuck short of the face hit something else first and misses. An arrow landing
        /// after the clock has run out no longer counts.
        /// </summary>
        private IEnumerator ArrowFlight(Vector3 impactPoint)
        {
            yield return new WaitUntil(() => arrow.arrowRigidbody.isKinematic || arrow.transform.position.z >= target.position.z);

            if (gameStart)
            {
                int shotScore = 0;
                if (arrow.transform.position.z >= target.position.z - 0.5f)
                {
                    shotScore = GetShotScore(impactPoint);
                }
                score += shotScore;
                scoreText.text = score.ToString();
                shotScoreText.text = shotScore.ToString();

                if (shotScore > 0)
                {
                    AudioManager.PlaySFX("CommonScore");
                }
                else
                {
                    AudioManager.PlaySFX("CommonFail");
                }

                if (arrowShot == 1 && listOfTrackingType.Contains(MissionType.FirstScore))
                {
                    gameMissionTracker.UpdateMissionValue(MissionType.FirstScore, shotScore);
                }
                if (listOfTrackingType.Contains(MissionType.ScorePerShot))
                {
                    gameMissionTracker.UpdateMissionValue(MissionType.ScorePerShot, shotScore);
                }
                if (listOfTrackingType.Contains(MissionType.Score))
                {
                    gameMissionTracker.UpdateMissionValue(MissionType.Score, score);
                }

                yield return new WaitForSeconds(nextArrowDelay);

                if (gameStart)
                {
                    if (arrowShot >= arrowAmount)
                    {
                        ShowResultPanel();
                    }
                    else
                    {
                        PrepareArrow();
                    }
                }
            }
        }

        /// <summary>
        /// Ten rings of equal width: 10 within the first tenth of the radius, 1 in the outer ring,
        /// 0 off the face.
        /// </summary>
        private int GetShotScore(Vector3 impactPoint)
        {
            float distance = Vector2.Distance(new Vector2(impactPoint.x, impactPoint.y), new Vector2(target.position.x, target.position.y));
            if (distance >= targetRadius)
            {
                return 0;
            }
            return 10 - (int)(distance / targetRadius * 10f);
        }

        /// <summary>
        /// At zero the match ends at once; gameStart then stops Update, so this runs out only once.
        /// </summary>
        private void UpdateTimer()
        {
            gameTimer -= Time.deltaTime;
            if (gameTimer <= 0f)
            {
                gameTimer = 0f;
                ShowResultPanel();
            }
            timerText.text = TimeConverter.ConvertSeconds(gameTimer).ToString();
        }

        private void ShowResultPanel()
        {
            gameStart = false;
            isReady = false;
            isDrawing = false;
            crosshair.gameObject.SetActive(false);

            AudioManager.StopBGM();
            GameManager.MissionResult = gameMissionTracker.GetMissionStatus();
            GameManager.ShowResult(score);
        }

        private void EndGame()
        {
            Messenger.Broadcast("MainMenuEvent", "ActivateMainMenu");
            SceneController.UnloadScene(gameObject.scene);
        }
        #endregion
    }
}

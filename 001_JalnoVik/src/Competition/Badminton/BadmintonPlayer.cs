/*
 * Controls the human player's actor through Messenger events. "PlayerMoveEvent", carrying the
 * joystick and a ButtonState, moves the actor inside its court. "PlayerTapHitEvent" stores a
 * target and opens a 0.4 second swing window. While the window is open, contact with the ball's
 * trigger calls DoHit toward that target with random jitter and a power that falls with distance.
 * Listeners are added in Start and removed in OnDestroy.
 */
using CyroNix.UI;
using JalnoVik.Character;
using JalnoVik.Data;
using JalnoVik.Game;
using CyroNix.Utility;
using UnityEngine;

namespace JalnoVik.Competition.Badminton
{
    public class BadmintonPlayer : BadmintonActor
    {
        private bool isMoving;

        private bool isIdle;

        private bool isHitting;
        private Vector3 hitDirection;

        private float hitPower;
        private float maxHitPower = 10f;
        private Vector3 hitTarget;

        private float currentHitDuration;
        private float hitDuration = 0.4f;

        [SerializeField]
        private Vector3 initialMovePosition;
        private float currentIdleDuration;
        private float idleDuration = 0.1f;

        [SerializeField]
        private SpriteRenderer playerTarget;

        // footwork
        [HideInInspector]
        public float playerFootwork;

        private Vector3 tempPosition;
        private float touchMovementNormalizer = 10f;

        private float startMoveSpeed = 1.65f;

        private void Start()
        {
            Messenger.AddListener<BadmintonPlayerJoystick, ButtonState>("PlayerMoveEvent", PlayerMoveEventHandler);
            Messenger.AddListener<Vector3>("PlayerTapHitEvent", PlayerTapHitEventHandler);
        }

        private void OnDestroy()
        {
            Messenger.RemoveListener<BadmintonPlayerJoystick, ButtonState>("PlayerMoveEvent", PlayerMoveEventHandler);
            Messenger.RemoveListener<Vector3>("PlayerTapHitEvent", PlayerTapHitEventHandler);
        }

        private void OnTriggerStay(Collider col)
        {
            if (col.name == "BBall" && isHitting)
            {
                if (badmintonBall.lastHitBy != this)
                {
                    // putting calculating power and direction in here because trigger stay is called multiple times
                    Vector2 rand = Random.insideUnitCircle;
                    // The offset is added to the stored hitTarget. Each call that passes the
                    // lastHitBy check moves the target by another point inside a unit circle.
                    hitTarget.x += rand.x;
                    hitTarget.z += rand.y;
                    // Power is 7 plus up to 3 for closeness within 1.5 units. At distance 0 it is
                    // 10, at 0.75 it is 8.5 and at 1.5 it is 7; farther contacts drop below 7.
                    hitPower = maxHitPower * 0.7f + maxHitPower * 0.3f * ((1.5f - Vector3.Distance(badmintonBall.transform.localPosition, transform.localPosition)) / 1.5f);
                    // The world target is converted into the ball's parent space and the ball's
                    // local position is subtracted, giving the same kind of offset the enemy
                    // passes.
                    hitDirection = badmintonBall.transform.parent.InverseTransformPoint(hitTarget) - badmintonBall.transform.localPosition;

                    badmintonBall.DoHit(hitDirection, hitPower, this);
                }
            }
        }

        private void Update()
        {
            if (isActive)
            {
                if (isHitting)
                {
                    currentHitDuration += Time.deltaTime;
                    if (currentHitDuration >= hitDuration)
                    {
                        isHitting = false;
                    }
                }

                // Moved events reset this timer. When no movement arrives for 0.1 seconds, idle
                // plays, unless a swing is still running.
                if (!isIdle)
                {
                    currentIdleDuration += Time.deltaTime;
                    if (currentIdleDuration >= idleDuration)
                    {
                        isIdle = true;
                        if (isHitting == false)
                        {
                            character.PlayAnimation("BadmintonIdle", 0f);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The gender comes from the unit equipped for GameManager.SportType, while the character
        /// itself is built from the unit equipped for Badminton.
        /// </summary>
        public void Initialize()
        {
            // character init
            Gender unitGender = PlayerData.GetUnit(PlayerData.GetEquippedUnit((int)GameManager.SportType), (int)GameManager.SportType).Gender;
            character = Instantiate(CharacterFactory.GetCharacter(unitGender).GetComponent<JalnoVik.Character.CharacterController>());
            character.InitializeCharacter(PlayerData.GetEquippedUnit((int)Sport.Badminton), -1);
            character.transform.parent = transform;
            character.transform.localPosition = Vector3.zero;
            // The 90 degree turn mirrors the enemy's -90, and the court bounds below mirror its
            // positive x range.
            character.transform.localEulerAngles = new Vector3(0f, 90f, 0f);
            character.gameObject.layer = 8;

            character.SetAnimationSpeed("BadmintonHitMiddle", 2f);
            character.SetAnimationSpeed("BadmintonHitLeft", 2f);
            character.SetAnimationSpeed("BadmintonHitRight", 2f);
            character.PlayAnimation("BadmintonIdle", 0f);

            initialPosition = new Vector3(-3.4f, 0f, 0f);

            minXBoundary = -7f;
            maxXBoundary = -1.2f;
            minZBoundary = -3.4f;
            maxZBoundary = 3.4f;
        }

        public void SetActive(bool _isActive)
        {
            isActive = _isActive;
        }

        public void ResetPosition()
        {
            transform.localPosition = initialPosition;
            character.PlayAnimation("BadmintonIdle", 0f);
        }

        private void OnMoveStart()
        {
            initialMovePosition = transform.localPosition;
        }

        private void PlayMoveAnimation()
        {
            // The clip follows the total displacement since the last Down event, not the current
            // joystick direction. Negative x plays RunBack and positive x RunFront.
            tempPosition = transform.localPosition - initialMovePosition;

            if (Mathf.Abs(tempPosition.x) > Mathf.Abs(tempPosition.z))
            {
                if (tempPosition.x < 0f)
                {
                    character.PlayAnimation("BadmintonRunBack", 0f);
                }
                else
                {
                    character.PlayAnimation("BadmintonRunFront", 0f);
                }
            }
            else
            {
                if (tempPosition.z < 0f)
                {
                    character.PlayAnimation("BadmintonRunRight", 0f);
                }
                else
                {
                    character.PlayAnimation("BadmintonRunLeft", 0f);
                }
            }
        }

        private void PlayerMoveEventHandler(BadmintonPlayerJoystick joystick, ButtonState buttonState)
        {
            if (isActive)
            {
                // start moving
                if (buttonState == ButtonState.Down)
                {
                    // Down is handled before the hitting check, so a press during a swing still
                    // arms movement.
                    isMoving = true;
                    OnMoveStart();
                }

                if (!isHitting)
                {
                    // stop moving
                    if (buttonState == ButtonState.Up || buttonState == ButtonState.Exit)
                    {
                        isMoving = false;
                        character.PlayAnimation("BadmintonIdle", 0f);
                    }

                    // while hold moving
                    else if (buttonState == ButtonState.Hold)
                    {
                        if (isMoving)
                        {
                            character.PlayAnimation("BadmintonIdle", 0f);
                        }
                    }
                    else if (buttonState == ButtonState.Moved)
                    {
                        if (isMoving)
                        {
                            // Clearing the idle state here keeps Update from switching to idle
                            // while the stick is being dragged.
                            currentIdleDuration = 0f;
                            isIdle = false;
                            moveDirection = joystick.joystickDeltaPos;
                            moveDirection.z = moveDirection.y;
                            moveDirection.y = 0f;

                            PlayMoveAnimation();

                            // Footwork adds 0.048 per 25 points. For example, 50 footwork gives
                            // 1.65 + 0.096 = 1.746.
                            float val = 0.048f * (playerFootwork / 25f);
                            moveSpeed = startMoveSpeed + val;

                            moveDirection /= 3.6f;
                            moveDirection *= moveSpeed;

                            // The two additions together move the actor by moveDirection × 0.02
                            // per Moved event, not scaled by deltaTime. A full delta of (5, 0)
                            // with footwork 0 gives 5 / 3.6 × 1.65 ≈ 2.29, so the actor steps
                            // about 0.046 units.
                            tempPosition = transform.localPosition + (moveDirection / touchMovementNormalizer) * 0.1f;
                            tempPosition += (moveDirection / touchMovementNormalizer) * 0.1f;

                            if (tempPosition.x < minXBoundary)
                            {
                                tempPosition.x = minXBoundary;
                            }
                            else if (tempPosition.x > maxXBoundary)
                            {
                                tempPosition.x = maxXBoundary;
                            }

                            if (tempPosition.z < minZBoundary)
                            {
                                tempPosition.z = minZBoundary;
                            }
                            else if (tempPosition.z > maxZBoundary)
                            {
                                tempPosition.z = maxZBoundary;
                            }

                            transform.localPosition = tempPosition;
                        }
                    }
                }
                else
                {
                    // During a swing the actor does not move. Releasing the stick still clears
                    // isMoving, so movement does not resume after the swing without a new Down.
                    if (buttonState == ButtonState.Up || buttonState == ButtonState.Exit)
                    {
                        isMoving = false;
                    }
                    else if (buttonState == ButtonState.Moved)
                    {
                        moveDirection = joystick.joystickDeltaPos;
                        moveDirection.z = moveDirection.y;
                        moveDirection.y = 0f;
                    }
                }
            }
        }

        private void PlayerTapHitEventHandler(Vector3 _hitTarget)
        {
            hitTarget = _hitTarget;
            // Only the z difference between the world target and the ball picks the swing clip.
            // Within 2 units either side it plays the middle clip.
            Vector3 hitDist = hitTarget - badmintonBall.transform.position;
            
            if (hitDist.z > -2f && hitDist.z < 2f)
            {
                character.PlayAnimation("BadmintonHitMiddle", 0f);
            }
            else if (hitDist.z < -2f)
            {
                character.PlayAnimation("BadmintonHitLeft", 0f);
            }
            else if (hitDist.z > 2f)
            {
                character.PlayAnimation("BadmintonHitRight", 0f);
            }

            currentHitDuration = 0f;
            isHitting = true;
        }

        private void ShowInitialTarget()
        {
            playerTarget.transform.position = hitTarget;
            playerTarget.color = Color.red;

            // Cancelling any running tween first lets a repeated call restart the half-second fade
            // from full red.
            LeanTween.cancel(playerTarget.gameObject);
            LeanTween.alpha(playerTarget.gameObject, 0f, 0.5f);
        }
    }
}

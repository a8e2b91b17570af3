/*
 * Runs the computer opponent. Initialize spawns a random character and calls ChangeDifficulty,
 * which scales speed, hit power, stamina, hit chance and landing area as base + growth ×
 * difficulty. Each frame, Update chases the ball while the other side owns the last hit and the
 * rally has started; otherwise it walks back to the middle. Both go through MoveCharacter, which
 * clamps to the enemy's court. When the ball's trigger touches the enemy, OnTriggerStay picks a
 * target offset and a power, spends stamina and calls DoHit. It then opens a 0.2 second swing
 * window that blocks movement and further contacts.
 */
using JalnoVik.Character;
using JalnoVik.Data;
using CyroNix.Utility;
using JalnoVik.Game;
using UnityEngine;

namespace JalnoVik.Competition.Badminton
{
    public class BadmintonEnemy : BadmintonActor
    {
        /// <summary>
        /// Set on every contact attempt, hit or miss. While it is true, OnTriggerStay ignores the
        /// ball and MoveCharacter does nothing, until Update has counted up to hitDuration.
        /// </summary>
        private bool isHitting;
        private float currentHitDuration;
        private float hitDuration = 0.2f;
        private Vector3 hitDirection;

        private float difficulty;

        private float moveSpeedGrowth = 3f;
        private float oriMoveSpeed = 2f;

        private float hitPowerGrowth = 3f;
        private const float oriMinHitPower = 2f;
        private const float oriMaxHitPower = 4f;
        private float currMinHitPower;
        private float currMaxHitPower;
        private float currHitPower;

        private float staminaGrowth;
        private float maxStamina;
        [SerializeField]
        private float currStamina;

        private float oriMaxStamina = 6f;
        private float hitChanceGrowth = 0.3f;
        private float oriHitChance = 0.7f;
        private float currHitChance;

        private float oriBallDropArea;
        private float ballDropAreaGrowth = 2f;
        private float currBallDropArea;

        /// <summary>
        /// Each return attempt adds 1 to 2 to badHitCounter. Once the sum reaches 5, the shot uses
        /// the wide range and the counter restarts. For example, 1.4 + 1.8 + 1.9 = 5.1 makes the
        /// third return bad, so a bad hit comes every third to fifth return.
        /// </summary>
        private const float badHitCountdown = 5f;
        [SerializeField]
        private float badHitCounter;

        /// <summary>
        /// These limits are aimed at in the ball's local space on the negative x side, opposite the
        /// enemy's own movement bounds set in Initialize.
        /// </summary>
        private float rightMostBoundary = -0.4f;
        private float leftMostBoundary = -6.3f;
        private float topMostBoundary = 3f;
        private float botMostBoundary = -3f;

        private Vector3 middlePosition;
        private Vector3 tempPosition;

        private void OnTriggerStay(Collider col)
        {
            // OnTriggerStay fires on every physics step of contact. The name check, the lastHitBy
            // check and the isHitting gate together keep one contact from producing several
            // returns.
            if (col.name == "BBall")
            {
                if (badmintonBall.lastHitBy != this && !isHitting)
                {
                    bool isSuccess = false;
                    // serve
                    if (badmintonBall.isServed == false)
                    {
                        // A serve always lands. hitDirection is target minus ball position, so
                        // subtracting the ball's local coordinates puts the landing point between
                        // x -6.3 and -2.4 and z -2 and 2.
                        isSuccess = true;
                        hitDirection.x = Random.Range(leftMostBoundary - badmintonBall.transform.localPosition.x,
                            -2f - 0.4f - badmintonBall.transform.localPosition.x);
                        hitDirection.z = Random.Range(-2f - badmintonBall.transform.localPosition.z, 2f - badmintonBall.transform.localPosition.z);
                    }

                    else
                    {
                        // At difficulty 0 the chance is 0.7. At difficulty 1 or more it reaches 1,
                        // and every roll succeeds.
                        float chance = Random.Range(0f, 1f);
                        if (chance <= currHitChance)
                        {
                            isSuccess = true;
                        }

                        // hit counter more
                        badHitCounter += Random.Range(1f, 2f);

                        // success
                        if (badHitCounter < badHitCountdown)
                        {
                            // A normal return aims at the boundary box shrunk on each side by
                            // ballDropAreaGrowth minus currBallDropArea. Each unit of difficulty
                            // adds 2 to currBallDropArea and widens every side by 2. This target
                            // is chosen even after a failed chance roll, but then no DoHit
                            // follows.
                            hitDirection.x = Random.Range(leftMostBoundary + ballDropAreaGrowth - currBallDropArea - badmintonBall.transform.localPosition.x,
                                rightMostBoundary - ballDropAreaGrowth + currBallDropArea - badmintonBall.transform.localPosition.x);
                            hitDirection.z = Random.Range(botMostBoundary + ballDropAreaGrowth - currBallDropArea - badmintonBall.transform.localPosition.z,
                                topMostBoundary - ballDropAreaGrowth + currBallDropArea - badmintonBall.transform.localPosition.z);
                        }
                        // bad hit
                        else
                        {
                            badHitCounter = 0;
                            // A bad return reaches x -10.5 and z -4.2 to 4, beyond the aiming
                            // limits, so the shot can land past them.
                            hitDirection.x = Random.Range(-10.5f - badmintonBall.transform.localPosition.x, -0.4f - badmintonBall.transform.localPosition.x);
                            hitDirection.z = Random.Range(-4.2f - badmintonBall.transform.localPosition.z, 4f - badmintonBall.transform.localPosition.z);
                        }
                    }

                    // successfully hit, reduce stamina
                    if (isSuccess)
                    {
                        // not high ball
                        if (badmintonBall.trajectoryHeight == 0)
                        {
                            // Stamina is spent on serves as well as returns. At difficulty 0 it
                            // starts at 6. The first flat ball leaves 2 and still uses the normal
                            // power range; the second leaves -2 and goes out at power 1.
                            currStamina -= 4f;
                        }
                        // high ball
                        else
                        {
                            currStamina -= 5f - badmintonBall.trajectoryHeight;
                        }
                    }

                    if (currStamina > 0)
                    {
                        // At difficulty 0 the power is drawn between 2 and 4; at difficulty 1,
                        // between 5 and 7.
                        currHitPower = Random.Range(currMinHitPower, currMaxHitPower);
                    }
                    else
                    {
                        currHitPower = 1f;
                    }

                    // animation
                    if (hitDirection.z > -2f && hitDirection.z < 2f)
                    {
                        // The sideways part of the offset picks the swing clip. It plays even
                        // after a failed roll, so the enemy visibly misses.
                        character.PlayAnimation("BadmintonHitMiddle", 0f);
                    }
                    else if (hitDirection.z < -2f)
                    {
                        character.PlayAnimation("BadmintonHitLeft", 0f);
                    }
                    else if (hitDirection.z > 2f)
                    {
                        character.PlayAnimation("BadmintonHitRight", 0f);
                    }

                    // do hit
                    if (isSuccess)
                    {
                        badmintonBall.DoHit(hitDirection, currHitPower, this);
                    }

                    currentHitDuration = 0f;
                    isHitting = true;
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

                // The enemy chases only once rallyCount is non-zero and the other side hit last.
                // After its own hit it heads back to middlePosition.
                if (badmintonBall.lastHitBy != this)
                {
                    if (badmintonBall.rallyCount != 0)
                    {
                        ChaseBall();
                    }
                }
                else
                {
                    if (transform.localPosition != middlePosition)
                    {
                        MoveCharacter(middlePosition);
                    }
                }
            }
        }

        /// <summary>
        /// Must run before the enemy is active, because Update and OnTriggerStay use the character,
        /// bounds and stamina set here. ChangeDifficulty runs first so that currStamina starts at
        /// the computed maximum. A later ChangeDifficulty call changes maxStamina but leaves
        /// currStamina as it is.
        /// </summary>
        public void Initialize()
        {
            // character init
            character = Instantiate(CharacterFactory.GetRandomCharacter().GetComponent<JalnoVik.Character.CharacterController>());
            character.InitializeRandomCharacter((int)Sport.Badminton);
            character.transform.parent = transform;
            character.transform.localPosition = Vector3.zero;
            character.transform.localEulerAngles = new Vector3(0f, -90f, 0f);

            character.SetAnimationSpeed("BadmintonHitMiddle", 2f);
            character.SetAnimationSpeed("BadmintonHitLeft", 2f);
            character.SetAnimationSpeed("BadmintonHitRight", 2f);
            character.PlayAnimation("BadmintonIdle", 0f);

            ChangeDifficulty(0f);

            initialPosition = new Vector3(3.4f, 0f, 0f);

            currStamina = maxStamina;

            minXBoundary = 1.2f;
            maxXBoundary = 7f;
            minZBoundary = -3.4f;
            maxZBoundary = 3.4f;

            middlePosition = new Vector3(3.4f, 0f, 0f);
        }

        /// <summary>
        /// For difficulty 0.5, moveSpeed is 2 + 1.5 = 3.5, hit power runs 3.5 to 5.5 and hit chance
        /// is 0.85. The input is not clamped.
        /// </summary>
        public void ChangeDifficulty(float _difficulty)
        {
            difficulty = _difficulty;

            float val = moveSpeedGrowth * difficulty;
            moveSpeed = oriMoveSpeed + val;

            val = hitPowerGrowth * difficulty;
            currMinHitPower = oriMinHitPower + val;
            currMaxHitPower = oriMaxHitPower + val;

            val = staminaGrowth * difficulty;
            maxStamina = oriMaxStamina + val;

            val = hitChanceGrowth * difficulty;
            currHitChance = oriHitChance + val;

            val = ballDropAreaGrowth * difficulty;
            currBallDropArea = oriBallDropArea + val;
        }

        public void SetActive(bool _isActive)
        {
            isActive = _isActive;

            if (isActive == false)
            {
                character.PlayAnimation("BadmintonIdle", 0f);
            }
        }

        public void ResetPosition()
        {
            transform.localPosition = initialPosition;
        }

        private void ChaseBall()
        {
            MoveCharacter(badmintonBall.transform.localPosition);
        }

        /// <summary>
        /// Steps at most moveSpeed × deltaTime toward target, picks a run clip from what remains,
        /// then clamps to the enemy's bounds.
        /// </summary>
        private void MoveCharacter(Vector3 target)
        {
            if (isHitting == false)
            {
                // move towards ball
                tempPosition = transform.localPosition;
                tempPosition = Vector3.MoveTowards(transform.localPosition, target, moveSpeed * Time.deltaTime);

                moveDirection = (target - tempPosition);

                // if close, just stop moving
                if (Vector3.Distance(tempPosition, target) < 0.1f)
                {
                    character.PlayAnimation("BadmintonIdle", 0f);
                }
                else {
                    // The larger axis of the remaining offset picks the clip. Positive x is
                    // RunBack and negative x RunFront; positive z is RunLeft and negative z
                    // RunRight. For example, a remaining (-1, 0, 0.5) plays RunFront.
                    if (Mathf.Abs(moveDirection.x) > Mathf.Abs(moveDirection.z))
                    {
                        if (moveDirection.x > 0f)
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
                        if (moveDirection.z > 0f)
                        {
                            character.PlayAnimation("BadmintonRunLeft", 0f);
                        }
                        else
                        {
                            character.PlayAnimation("BadmintonRunRight", 0f);
                        }
                    }
                }

                // Clamping after MoveTowards means a target outside the court, such as a ball
                // flying past, only pulls the enemy to the edge.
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

                // Flattening y keeps a ball in the air from lifting the character.
                tempPosition.y = 0f;

                transform.localPosition = tempPosition;
            }
        }
    }
}

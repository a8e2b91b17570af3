/*
 * Flies a shuttle from startPosition to endPosition along a lerped path with a sine arc, and sets
 * each hit's target, arc height, speed and smash outcome. ResetBall parks it at a serve spot,
 * where it stays until DoHit records a hitter; MoveBall then advances it each frame and turns it
 * to face its motion. On landing it broadcasts "RallyOver" once. DoHit broadcasts "Serve",
 * "BallHit" and a running smash count, which BadmintonCompetitionGame handles, and that game reads
 * rallyCount and the bound properties to score the rally.
 */
using System.Collections.Generic;
using UnityEngine;
using CyroNix.Utility;
using System;

namespace JalnoVik.Competition.Badminton
{
    public class BadmintonBall : MonoBehaviour 
    {
        public bool isActive = true;
        public bool isServed;
        public bool isSmash;
        /// <summary>
        /// Starts true, so DoHit ignores hits until ResetBall opens a rally; MoveBall sets it again
        /// on landing.
        /// </summary>
        public bool isRallyEnd = true;
        /// <summary>
        /// Counts every accepted hit in a rally, including a repeat hit by the same actor, so 1
        /// means only the serve has been struck.
        /// </summary>
        public int rallyCount;

        /// <summary>
        /// Null after ResetBall, and MoveBall does nothing while it is null; DoHit changes the
        /// flight only when a different actor hits.
        /// </summary>
        public BadmintonActor lastHitBy;
        
        public GameObject targetPointer;

        private float ballSpeed;
        public float trajectoryHeight;
        private Vector3 playerServePosition = new Vector3(-4.2f, 0.2f, 0);
        private Vector3 enemyServePosition = new Vector3(4.2f, 0.2f, 0);
        /// <summary>
        /// Base speed and arc height that each hit starts from before power and skill adjust them.
        /// </summary>
        private float oriBallSpeed = 4f;
        private float oriTrajectoryHeight = 5f;

        public Vector3 startPosition;
        public Vector3 endPosition;
        /// <summary>
        /// Flight progress, where 0 is startPosition and 1 or more is endPosition, because
        /// Vector3.Lerp clamps its parameter.
        /// </summary>
        private float timeEnumerator;

        public float xAngle;
        public float yAngle;

        Vector3 lastPosition;
        Vector3 currentPosition;
        /// <summary>
        /// Displacement over the last frame, not per second; it drives the facing angles.
        /// </summary>
        public Vector3 velocity;

        [SerializeField] private Transform leftBoundary;
        [SerializeField] private Transform rightBoundary;
        [SerializeField] private Transform botBoundary;
        [SerializeField] private Transform topBoundary;

        /// <summary>
        /// Cached in Start from the boundary transforms' local positions and compared with the
        /// ball's own localPosition.
        /// </summary>
        private float minXBoundary;
        private float maxXBoundary;
        private float minZBoundary;
        private float maxZBoundary;

        //Minigame
        public ParticleSystem hitEffect;
        public GameObject hitEffectParent;
        public List<ParticleSystem> hitEffectList = new List<ParticleSystem>();

        public string HitSound
        {
            get
            {
                // The integer Range excludes its upper bound, so 0, 1 and 2 are equally likely.
                int ran = UnityEngine.Random.Range(0, 3);
                if (ran == 0)
                    return "BadmintonHit01";
                else if (ran == 1)
                    return "BadmintonHit02";
                else
                    return "BadmintonHit03";
            }
        }

        /// <summary>
        /// Reuses the first pooled effect that is not playing, or else instantiates one under
        /// hitEffectParent and adds it to the pool, so the pool grows only when every effect is
        /// busy.
        /// </summary>
        ParticleSystem GetHitEffect()
        {
            for (int i = 0; i < hitEffectList.Count; i++)
            {
                if (!hitEffectList[i].isPlaying)
                {
                    return hitEffectList[i];
                }
            }
            ParticleSystem effect = Instantiate(hitEffect, hitEffectParent.transform);
            hitEffectList.Add(effect);
            return effect;
        }
        
        //Mini Game
        [HideInInspector] public float ballSmash;
        /// <summary>
        /// Smash chance in percent for any actor other than actorId 0; actorId 0 gets a chance
        /// derived from ballSmash instead.
        /// </summary>
        private float startChanceSmash = 20f;
        private float chanceSmash;
        private int ballSmashCount;

        [HideInInspector] public float swingSkill;
        /// <summary>
        /// Upper bound of the random arc divisor for other actors, and the value that the player's
        /// skill term is subtracted from.
        /// </summary>
        private float oriSwingSkill = 10f;

        public bool IsOutOfBound
        {
            get
            {
                bool outOfBound = false;

                if (transform.localPosition.x < minXBoundary ||
                    transform.localPosition.x > maxXBoundary ||
                    transform.localPosition.z < minZBoundary ||
                    transform.localPosition.z > maxZBoundary)
                {
                    outOfBound = true;
                }

                return outOfBound;
            }
        }

        private float minXServiceBoundary = -1.7f;
        private float maxXServiceBoundary = 1.9f;
        private float minZServiceBoundary = -2.6f;
        private float maxZServiceBoundary = 2.7f;
        public bool IsOutOfServiceBound
        {
            get
            {
                bool isOutServiceBound = false;

                if (transform.localPosition.x > minXServiceBoundary && transform.localPosition.x < maxXServiceBoundary && transform.localPosition.z > minZServiceBoundary && transform.localPosition.z < maxZServiceBoundary)
                {
                    isOutServiceBound = true;
                }

                return isOutServiceBound;
            }
        }

        public bool IsReachTarget
        {
            get
            {
                bool isReachTarget = false;

                // Vector3 equality allows a tiny tolerance, and it holds once MoveBall's lerp has
                // reached 1 and stays there.
                if (transform.localPosition == endPosition)
                {
                    isReachTarget = true;
                }
                return isReachTarget;
            }
        }

        /// <summary>
        /// The boundaries are read only here, so moving the boundary transforms later does not
        /// change IsOutOfBound.
        /// </summary>
        void Start()
        {
            minXBoundary = leftBoundary.localPosition.x;
            maxXBoundary = rightBoundary.localPosition.x;
            minZBoundary = botBoundary.localPosition.z;
            maxZBoundary = topBoundary.localPosition.z;
            ballSmashCount = 0;
        }
        
        public void ResetBall(bool _isPlayerServe)
        {
            targetPointer.SetActive(false);
            rallyCount = 0;
            lastHitBy = null;
            if (_isPlayerServe)
            {
                transform.localPosition = playerServePosition;

            }

            else
            {
                transform.localPosition = enemyServePosition;

            }
            startPosition = transform.localPosition;
            // The ball never flies to this target, because MoveBall waits for DoHit, which
            // replaces endPosition with the hit target.
            endPosition = new Vector3(0, 0, 15);
            lastPosition = startPosition;
            isActive = true;
            isServed = false;
            isRallyEnd = false;
        }

        void Update()
        {
            if (isActive)
            {
                MoveBall();
            }
        }

        void MoveBall()
        {
            if (lastHitBy != null)
            {
                // Progress grows by 0.2 × ballSpeed per second, so a flight at the base speed of 4
                // lands in 1.25 s and a smash at 8 lands in about 0.63 s.
                timeEnumerator += Time.deltaTime * 0.2f * ballSpeed;

                currentPosition = Vector3.Lerp(startPosition, endPosition, timeEnumerator);
                if (trajectoryHeight != 0)
                {
                    // The sine term is 0 at both ends and peaks at trajectoryHeight mid-flight,
                    // and the clamp keeps it at 0 after landing. A trajectoryHeight of 0, as a
                    // smash sets, gives a straight line. Abs turns a dip from a negative height
                    // into a rise.
                    currentPosition.y += trajectoryHeight * Mathf.Sin(Mathf.Clamp01(timeEnumerator) * Mathf.PI);
                    currentPosition.y = Mathf.Abs(currentPosition.y);
                }
                transform.localPosition = currentPosition;

                velocity = currentPosition - lastPosition;
                lastPosition = currentPosition;
                // Pitch comes from the frame's vertical and x motion; for example, a level move
                // toward +x gives atan2(0, 1) + 180 = 180.
                xAngle = Mathf.Atan2(-velocity.y, velocity.x) * Mathf.Rad2Deg + 180;

                // Every branch uses |z| for the yaw and adds 180 when moving toward -x: velocity
                // (1, 0, 1) gives 45, and (-1, 0, 1) gives 135 + 180 = 315.
                if (velocity.x < 0)
                {
                    if (velocity.z < 0)
                    {
                        yAngle = Mathf.Atan2(-velocity.z, velocity.x) * Mathf.Rad2Deg + 180;
                    }
                    else
                    {
                        yAngle = Mathf.Atan2(velocity.z, velocity.x) * Mathf.Rad2Deg + 180;
                    }
                }
                else
                {
                    if (velocity.z < 0)
                    {
                        yAngle = Mathf.Atan2(-velocity.z, velocity.x) * Mathf.Rad2Deg;
                    }
                    else
                    {
                        yAngle = Mathf.Atan2(velocity.z, velocity.x) * Mathf.Rad2Deg;
                    }
                }

                transform.rotation = Quaternion.Euler(xAngle, yAngle + 90, 0);

                // The flag limits the broadcast to once per landing, and
                // BadmintonCompetitionGame's handler scores the rally from this position.
                if (transform.localPosition == endPosition && !isRallyEnd)
                {
                    isRallyEnd = true;
                    Messenger.Broadcast("BadmintonGameEvent", "RallyOver");
                }
            }
        }

        /// <summary>
        /// A hitter calls this with a direction offset, a power and itself. A hit counts only while
        /// the rally is open and the ball is at least 0.19 high, which the 0.2 serve height meets.
        /// </summary>
        public void DoHit(Vector3 _hitDirection, float _hitPower, BadmintonActor actor)
        {
            if (isActive && !isRallyEnd)
            {
                if (transform.localPosition.y >= 0.19f)
                {
                    rallyCount++;
                    if (!isServed)
                    {
                        isServed = true;
                        Messenger.Broadcast("BadmintonGameEvent", "Serve");
                    }

                    // A second hit by the same actor only replays the rotation, sound and effect,
                    // leaving target, speed and arc unchanged.
                    if (lastHitBy != actor)
                    {
                        lastHitBy = actor;
                        Messenger.Broadcast("BadmintonGameEvent", "BallHit");
                        startPosition = transform.localPosition;

                        endPosition = transform.localPosition + _hitDirection;
                        // The target is the hit offset from the current spot, dropped to the
                        // ground.
                        endPosition.y = 0f;

                        lastPosition = startPosition;
                        timeEnumerator = 0;

                        // A smash is possible only when the ball is at least 2.5 units above the
                        // hitter's transform.
                        if (transform.position.y - lastHitBy.transform.position.y >= 2.5)
                        {
                            chanceSmash = startChanceSmash;

                            if (actor.actorId == 0)
                            {
                                // For actorId 0 the chance is ballSmash × 0.07 rounded to two
                                // places, replacing the default 20; for example, ballSmash 200
                                // gives 14.
                                float newChanceSmash = (float)Math.Round((ballSmash * 0.07f), 2);
                                chanceSmash = newChanceSmash;
                            }

                            // The int overload returns 0 to 99, so a chance of 14 succeeds 14
                            // times in 100.
                            float ranChance = UnityEngine.Random.Range(0, 100);
                            if (ranChance < chanceSmash)
                            {
                                isSmash = true;
                                trajectoryHeight = 0;
                                // A smash flies flat at double the base speed, and actorId 0 adds
                                // swingSkill × 0.0085 / 4.5 × 2, so swingSkill 100 adds about
                                // 0.38.
                                ballSpeed = oriBallSpeed * 2f;
                                if (actor.actorId == 0)
                                {
                                    float modSkill = swingSkill * 0.0085f;
                                    float modReBalance = modSkill/4.5f * 2;
                                    ballSpeed += modReBalance;
                                }
                                if (actor.actorId == 0)
                                {
                                    ballSmashCount++;
                                    // Only smashes by actorId 0 are counted and broadcast, and
                                    // BadmintonCompetitionGame passes the count to the smash
                                    // mission.
                                    Messenger.Broadcast<int>("BadmintonSmashEvent", ballSmashCount);
                                }
                            }
                            else
                            {
                                isSmash = false;
                                float modSkill = swingSkill * 0.0085f;
                                float modReBalance = oriSwingSkill - modSkill;
                                float ranArcReBalance;
                                if (actor.actorId == 0)
                                    ranArcReBalance = UnityEngine.Random.Range(1.5f, modReBalance);
                                else
                                    ranArcReBalance = UnityEngine.Random.Range(1.5f, oriSwingSkill);

                                // Arc height is 5 − power/3 − 4/divisor, with the divisor drawn
                                // from 1.5 up to 10, less the skill term for actorId 0. For power
                                // 6 and divisor 2 that gives 5 − 2 − 2 = 1.
                                trajectoryHeight = oriTrajectoryHeight - _hitPower / 3f;
                                trajectoryHeight = trajectoryHeight - (4/ranArcReBalance);
                                ballSpeed = oriBallSpeed;

                                if (actor.actorId == 0)
                                {
                                    ballSpeed += modSkill / 4.5f;
                                }
                            }
                        }
                        else
                        {
                            isSmash = false;
                            // These are the same normal-hit rules as above, used when the ball is
                            // less than 2.5 units above the hitter.
                            float modSkill = swingSkill * 0.0085f;
                            float modReBalance = oriSwingSkill - modSkill;
                            float ranArcReBalance;
                            if (actor.actorId == 0)
                                ranArcReBalance = UnityEngine.Random.Range(1.5f, modReBalance);
                            else
                                ranArcReBalance = UnityEngine.Random.Range(1.5f, oriSwingSkill);

                            trajectoryHeight = oriTrajectoryHeight - _hitPower / 3f;
                            trajectoryHeight = trajectoryHeight - (4 / ranArcReBalance);
                            ballSpeed = oriBallSpeed;

                            if (actor.actorId == 0)
                            {
                                // actorId 0 gains modSkill / 4.5 speed, so swingSkill 100 adds
                                // about 0.19.
                                ballSpeed += modSkill / 4.5f;
                            }
                        }
                        
                        targetPointer.SetActive(true);
                        targetPointer.transform.localPosition = endPosition;
                        targetPointer.transform.localPosition = new Vector3(targetPointer.transform.localPosition.x, 0.01f, targetPointer.transform.localPosition.z);

                    }
                    // Rotation is set on every accepted hit, and the next MoveBall overwrites it
                    // from the flight direction.
                    transform.localEulerAngles = new Vector3(90, -90, -180);
                    
                    AudioManager.PlaySFX(HitSound, 0, 1, false);
                    ParticleSystem effect = GetHitEffect();
                    if (effect != null)
                    {
                        effect.transform.position = transform.position;
                        effect.Play();
                    }
                }
            }
        }
    }
}

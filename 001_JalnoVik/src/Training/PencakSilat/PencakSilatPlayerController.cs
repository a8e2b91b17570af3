/*
 * Handles the player's side of the pencak silat training: it spawns the equipped character, turns
 * a left or right attack request into a dash at the nearest living enemy on that side, and
 * resolves the hit when the dash's trigger overlaps that enemy. Attack gathers candidates from the
 * manager's child transforms into viableTargets, ChooseTarget picks the closest or starts a miss,
 * AttackTarget records the dash endpoints, Update interpolates along them, and OnTriggerStay ends
 * the dash and starts Punching, which adds score and damages the enemy. A miss resets the combo
 * and leaves the player dazed for 0.75 s, during which Attack does nothing. After Dead, Attack and
 * Punching do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CyroNix.Utility;
using JalnoVik.Character;
using JalnoVik.Data;
using JalnoVik.Game;
using CharacterController = JalnoVik.Character.CharacterController;

namespace JalnoVik.Training.PencakSilat
{
    public class PencakSilatPlayerController : MonoBehaviour
    {
        /// <summary>
        /// Enemies are found as children of this manager's transform, and both hit score and misses
        /// are reported to it.
        /// </summary>
        [Header("")]
        [SerializeField]
        private PencakSilatTrainingManager gameManager;

        [SerializeField]
        private CharacterController character;

        /// <summary>
        /// Parent for the hit effects spawned by InstantiateEffect.
        /// </summary>
        [Header("")]
        public GameObject particleEffectContainer;

        [Header("")]
        [SerializeField]
        private GameObject hitEffect;
        [SerializeField]
        private GameObject missText;

        /// <summary>
        /// Largest x distance to a candidate on the chosen side; z is ignored when filtering.
        /// </summary>
        [Header("")]
        [SerializeField]
        private float attackRange;
        [SerializeField]
        private float skillDuration;

        /// <summary>
        /// Enemy the current dash aims at; OnTriggerStay counts a hit only on this object.
        /// </summary>
        private GameObject targetEnemy;

        private bool isAlive = true;
        private bool isAttacking;
        /// <summary>
        /// True for 0.75 s after a miss, blocking Attack.
        /// </summary>
        private bool dazed;

        private int moveDirection;
        private int skillTargetCounter;

        /// <summary>
        /// startTime, length, startPoint and targetPoint describe the current dash and are filled
        /// by AttackTarget before isAttacking is set.
        /// </summary>
        private float startTime;
        private float length;
        private float distanceCovered;
        private float traveledRate;

        private Vector3 startPoint;
        private Vector3 targetPoint;

        /// <summary>
        /// Reset by Attack before each search so ChooseTarget starts from no target and an infinite
        /// best distance.
        /// </summary>
        private Transform shortestTarget;
        private float closestDistanceSquare;

        private float SquareToTarget;
        private Vector3 currentPosition;
        private Vector3 directionToTarget;

        private List<GameObject> viableTargets = new List<GameObject>();

        public bool Alive
        {
            get
            {
                return isAlive;
            }
        }

        public float SkillDuration
        {
            get { return skillDuration; }
        }

        /// <summary>
        /// The punch clip is set to 3x speed, and the character is turned 180° about y relative to
        /// this object.
        /// </summary>
        public void InitializeCharacter()
        {
            character = Instantiate<CharacterController>(CharacterFactory.GetCharacter(Gender.Null).GetComponent<CharacterController>());
            character.InitializeCharacter(PlayerData.GetEquippedUnit((int)GameManager.SportType));
            character.transform.parent = this.transform;
            character.transform.localPosition = Vector3.zero;
            character.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
            character.gameObject.layer = 30;
            character.SetAnimationSpeed("PencakSilatLeftMiddlePunch", 3.0f);
            character.SetAnimationSpeed("PencakSilatRun",1f);
            character.PlayAnimation("PencakSilatIdle");
        }

        public void Dead()
        {
            isAlive = false;
            character.PlayAnimation("PencakSilatPlayerDefeat");
        }

        /// <summary>
        /// Only "left" and "right" match a case; for those, each living child of the manager on
        /// that side within attackRange on x becomes a candidate. Example: player at x 0 and
        /// attackRange 5, "left" takes enemies with x between -5 and 0.
        /// </summary>
        public void Attack(string direction)
        {
            if (isAlive)
            {
                if (!dazed)
                {
                    shortestTarget = null;
                    closestDistanceSquare = Mathf.Infinity;
                    currentPosition = transform.position;

                    switch (direction)
                    {
                        case "left":
                            for (int i = 0; i < gameManager.gameObject.transform.childCount; i++)
                            {
                                if (gameManager.gameObject.transform.GetChild(i).position.x < currentPosition.x)
                                {
                                    if (Mathf.Abs(gameManager.gameObject.transform.GetChild(i).position.x - currentPosition.x) < attackRange)
                                    {
                                        if (gameManager.gameObject.transform.GetChild(i).GetComponent<EnemyScript>().Alive)
                                        {
                                            viableTargets.Add(gameManager.gameObject.transform.GetChild(i).gameObject);
                                        }
                                    }
                                }
                            }
                            ChooseTarget();

                            break;
                        case "right":
                            for (int i = 0; i < gameManager.gameObject.transform.childCount; i++)
                            {
                                if (gameManager.gameObject.transform.GetChild(i).position.x > currentPosition.x)
                                {
                                    if (Mathf.Abs(gameManager.gameObject.transform.GetChild(i).position.x - currentPosition.x) < attackRange)
                                    {
                                        if (gameManager.gameObject.transform.GetChild(i).GetComponent<EnemyScript>().Alive)
                                        {
                                            viableTargets.Add(gameManager.gameObject.transform.GetChild(i).gameObject);
                                        }
                                    }
                                }
                            }
                            ChooseTarget();

                            break;
                    }
                }
            }
        }

        void Update()
        {
            if (isAttacking)
            {
                // traveledRate works out to elapsed seconds × 3.7, so each dash takes about 0.27 s
                // whatever its length; Lerp clamps past 1, so the player then holds at targetPoint
                // until OnTriggerStay ends the dash.
                distanceCovered = (Time.time - startTime) * (length * 3.7f);
                traveledRate = distanceCovered / length;
                transform.position = Vector3.Lerp(startPoint, targetPoint, traveledRate);
            }
        }

        /// <summary>
        /// Compares squared distances, which order the same as real distances without a square
        /// root; no candidates counts as a miss.
        /// </summary>
        void ChooseTarget()
        {
            if (viableTargets.Count > 0)
            {
                for (int i = 0; i < viableTargets.Count; i++)
                {
                    directionToTarget = viableTargets[i].transform.position - currentPosition;
                    SquareToTarget = directionToTarget.sqrMagnitude;

                    if (SquareToTarget < closestDistanceSquare)
                    {
                        closestDistanceSquare = SquareToTarget;
                        shortestTarget = viableTargets[i].transform;
                    }
                }
                AttackTarget(shortestTarget);
                viableTargets.Clear();
            }
            else StartCoroutine(MissedAttack());
        }

        /// <summary>
        /// A new dash is refused while one is running; the target keeps the player's own y so the
        /// dash stays level.
        /// </summary>
        void AttackTarget(Transform target)
        {
            if (!isAttacking)
            {
                targetEnemy = target.gameObject;

                startPoint = transform.position;

                targetPoint = new Vector3(target.position.x, transform.position.y, target.position.z);
                character.transform.LookAt(targetPoint);
                length = Vector3.Distance(startPoint, targetPoint);

                AudioManager.PlaySFX("PencakSilatPunch");

                character.PlayAnimation("PencakSilatLeftMiddlePunch");
                character.QueueAnimation("PencakSilatIdle");

                startTime = Time.time;
                isAttacking = true;
            }
        }

        /// <summary>
        /// The effect is placed 1 unit above the given point, scaled 10x, parented under
        /// particleEffectContainer and destroyed after 1 s.
        /// </summary>
        void InstantiateEffect(GameObject effectPrefab, Vector3 effectPosition)
        {
            GameObject newParticle = Instantiate(effectPrefab);
            newParticle.transform.position = new Vector3(effectPosition.x, effectPosition.y + 1.0f, effectPosition.z);
            newParticle.transform.rotation = Quaternion.identity;
            newParticle.transform.localScale = new Vector3(10f, 10f, 10f);
            newParticle.transform.parent = particleEffectContainer.transform;
            Destroy(newParticle, 1f);
        }

        /// <summary>
        /// Score is added before Damage, so IncreaseScore sees the combo count before a killing
        /// blow's ScoreCallback raises it.
        /// </summary>
        IEnumerator Punching(EnemyScript enemy)
        {
            if (!isAlive)
                yield break;

            gameManager.IncreaseScore(enemy.Score);
            enemy.Damage(1);
        }

        IEnumerator MissedAttack()
        {
            // The miss text spawns at a fixed height and depth, lined up with the player's x.
            Instantiate(missText, new Vector3(transform.position.x, 7.8f, -11f), Quaternion.Euler(20, 0, 0));
            // -1 is the manager's miss marker and resets its combo.
            gameManager.ScoreCallback(-1f);
            dazed = true;
            Debug.Log("Miss");
            AudioManager.PlaySFX("PencakSilatPunchMiss");
            character.PlayAnimation("PencakSilatAttackMiss");
            character.QueueAnimation("PencakSilatIdle");
            yield return new WaitForSeconds(0.75f);
            dazed = false;
        }

        void OnTriggerStay(Collider other)
        {
            if (isAttacking)
            {
                if (other.gameObject == targetEnemy)
                {
                    InstantiateEffect(hitEffect, other.transform.position);
                    // Clearing isAttacking and targetEnemy before Punching stops the dash in
                    // Update and limits each dash to one hit.
                    isAttacking = false;
                    targetEnemy = null;
                    StartCoroutine(Punching(other.GetComponent<EnemyScript>()));
                }
            }
        }
    }
}

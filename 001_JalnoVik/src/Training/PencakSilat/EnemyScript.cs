/*
 * Drives one enemy in the pencak silat training: it builds a costumed character model under
 * itself, walks along its local forward axis, and when its trigger touches the player's controller
 * it runs a timed kick that ends the round if the player is still inside the trigger. The player's
 * controller deals damage through Damage; when hp reaches zero, Death disables both colliders,
 * reports a kill to the manager found on the parent transform, moves the enemy back along its path
 * and destroys it two seconds later. The flags alive, active and isAttacking together decide each
 * frame whether it moves forward, backward or not at all, and PlayAnim ignores requests once alive
 * is false. Stop, called by the manager on game over, freezes movement and trigger handling
 * without cancelling an attack already under way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CyroNix.Utility;
using JalnoVik.Character;
using JalnoVik.Data;
using JalnoVik.Game;
using CharacterController = JalnoVik.Character.CharacterController;
using Avatar = JalnoVik.Data.Avatar;

namespace JalnoVik.Training.PencakSilat
{
    public class EnemyScript : MonoBehaviour
    {
        /// <summary>
        /// Index of the prefab this enemy came from, set by the manager right after instantiation
        /// and before Start runs.
        /// </summary>
        public int enemyID;

        /// <summary>
        /// Optional reaction hook; Damage calls its OnHit only for hits that leave hp above zero.
        /// </summary>
        [Header("")]
        [SerializeField]
        private EnemyBehaviourBase enemyBehaviour;

        private CharacterController character;

        /// <summary>
        /// Both colliders are disabled in Death so the dying enemy stops raising trigger events
        /// with the player.
        /// </summary>
        [SerializeField]
        private Collider collider1;
        [SerializeField]
        private Collider collider2;

        [SerializeField]
        private int hp;
        /// <summary>
        /// Time from touching the player to the kick's outcome: the wind-up is attackDelay - 0.5
        /// and the kick 0.5, so 1.5 gives a 1 s wind-up and a 0.5 s kick.
        /// </summary>
        [SerializeField]
        private float attackDelay;
        [SerializeField]
        private float attackCooldown;
        /// <summary>
        /// Base points handed to the manager's IncreaseScore each time the player punches this
        /// enemy.
        /// </summary>
        [SerializeField]
        private float score;

        [SerializeField]
        private string headCostumeID;
        [SerializeField]
        private string bodyCostumeID;
        [SerializeField]
        private string pantsCostumeID;

        private PencakSilatTrainingManager pencakSilatTrainingManager;

        /// <summary>
        /// Units per second along local forward; while dead the same magnitude is applied backward.
        /// </summary>
        private float speed = 9.0f;

        private bool alive;
        private bool targeted;
        /// <summary>
        /// Set when an attack starts and cleared only when the player leaves the trigger; read when
        /// the kick ends.
        /// </summary>
        private bool inRange;
        private bool isAttacking;
        /// <summary>
        /// Cleared by Stop on game over, which disables movement and trigger handling.
        /// </summary>
        private bool active = true;

        public float Score
        {
            get { return score; }
        }

        public bool Alive
        {
            get
            {
                return alive;
            }
        }

        void Start()
        {
            // Works because the manager parents each enemy to itself right after Instantiate,
            // before Start runs.
            pencakSilatTrainingManager = transform.parent.GetComponent<PencakSilatTrainingManager>();

            Gender randomGender = (Gender)UnityEngine.Random.Range(0, 2);
            // The avatar uses skin color 0, the male gender, the three Inspector costume IDs and
            // no accessory.
            Avatar randomAvatar = new Avatar();
            randomAvatar.SkinColor = 0;
            randomAvatar.Gender = Gender.Male;
            randomAvatar.HeadAvatar = headCostumeID;
            randomAvatar.BodyAvatar = bodyCostumeID;
            randomAvatar.PantsAvatar = pantsCostumeID;
            randomAvatar.AccessoryAvatar = string.Empty;

            // The clone is placed at this object's origin with zero local rotation, so the model
            // faces the direction Update moves it.
            character = Instantiate<CharacterController>(CharacterFactory.GetRandomCharacter().GetComponent<CharacterController>());
            character.InitializeCharacter(randomAvatar);
            character.transform.parent = this.transform;
            character.transform.localPosition = Vector3.zero;
            character.transform.localEulerAngles = Vector3.zero;
            character.gameObject.layer = 30;

            this.alive = true;

            switch (enemyID)
            {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    break;
                case 3:
                    break;
            }

            PlayAnim("PencakSilatRun");
        }

        void Update()
        {
            if (active)
            {
                // No movement while attacking; a dead enemy retreats along -forward until its
                // delayed Destroy.
                if (!isAttacking)
                {
                    if (alive)
                        transform.Translate(Vector3.forward * speed * Time.deltaTime);
                    else
                        transform.Translate(Vector3.forward * -speed * Time.deltaTime);
                }
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (active)
            {
                if (other.GetComponent<PencakSilatPlayerController>() != null)
                {
                    Debug.Log("Attacking Player");
                    // Started by name so StopAttack can stop it by the same name.
                    StartCoroutine("Attacking");
                }
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (active)
            {
                if (other.GetComponent<PencakSilatPlayerController>() != null)
                    inRange = false;
            }
        }

        /// <summary>
        /// Example: hp 1 and amount 1 leave hp at 0, so Death runs and OnHit is skipped.
        /// </summary>
        public void Damage(int amount)
        {
            hp -= amount;

            if (hp <= 0)
            {
                Death();
            }
            else
            {
                if (enemyBehaviour != null)
                    enemyBehaviour.OnHit();
            }
        }

        /// <summary>
        /// Sets alive directly, which flips Update between forward and backward motion and turns
        /// PlayAnim on or off.
        /// </summary>
        public void ChangeActiveState(bool state)
        {
            alive = state;
        }

        public void ChangeSpeed(float changedSpeed)
        {
            if (alive)
                speed = changedSpeed;
        }

        public void PlayAnim(string clipName)
        {
            if (alive)
                character.PlayAnimation(clipName);
        }

        public void StopAttack()
        {
            StopCoroutine("Attacking");

            isAttacking = false;
            PlayAnim("PencakSilatIdle");
        }

        public void Stop()
        {
            active = false;

            if (!isAttacking)
                PlayAnim("PencakSilatIdle");
        }

        public void Death()
        {
            // StopAttack and the defeat clip must run while alive is still true, because PlayAnim
            // drops every request once it is false.
            StopAttack();

            PlayAnim("PencakSilatEnemyDefeat");

            alive = false;
            collider1.enabled = false;
            collider2.enabled = false;
            // Reported as a 10-point success, which also advances the manager's combo.
            pencakSilatTrainingManager.ScoreCallback(10f);
            // A negative speed would turn the -speed translation in Update into forward motion, so
            // it is reset to 9 for the retreat.
            if (speed < 0f)
                speed = 9f;
            Destroy(this.gameObject, 2.0f);
        }

        /// <summary>
        /// Each alive check after a wait ends the attack early if the enemy died meanwhile,
        /// clearing isAttacking on the way out.
        /// </summary>
        IEnumerator Attacking()
        {
            if (!alive)
            {
                isAttacking = false;
                yield break;
            }

            isAttacking = true;
            inRange = true;

            PlayAnim("PencakSilatIdle");
            yield return new WaitForSeconds(attackDelay - 0.5f);

            if (!alive)
            {
                isAttacking = false;
                yield break;
            }

            PlayAnim("PencakSilatLeftLowKick");
            AudioManager.PlaySFX("Punch");
            yield return new WaitForSeconds(0.5f);

            if (!alive)
            {
                isAttacking = false;
                yield break;
            }

            // Only a player still inside the trigger after the kick ends the round.
            if (inRange && alive)
            {
                pencakSilatTrainingManager.GameOver();
            }

            PlayAnim("PencakSilatIdle");
            // After the cooldown the enemy may move again or start another attack on its next
            // trigger entry.
            yield return new WaitForSeconds(attackCooldown);
            isAttacking = false;
        }
    }
}

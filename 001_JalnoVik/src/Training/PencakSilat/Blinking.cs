/*
 * Gives an enemy a teleport reaction to being hit. It jumps six units along its own forward axis,
 * turns around, and leaves a departure particle and an arrival particle. Both particles are
 * parented under the player's particle container and destroyed after one second.
 */
using CyroNix.Utility;
using UnityEngine;

namespace JalnoVik.Training.PencakSilat
{
    public class Blinking : EnemyBehaviourBase
    {
        [SerializeField]
        private EnemyScript enemyScript;

        [SerializeField]
        private GameObject[] blinkParticle;

        private GameObject blinkClone;

        #region Public Methods
        public override void OnAttack()
        {
        }

        public override void OnHit()
        {
            // The departure effect is spawned before the move so it marks the old position; index
            // 1, spawned after the move, marks the new one.
            BlinkEffect(0);
            transform.Translate(Vector3.forward * 6);
            transform.Rotate(Vector3.up * 180);
            AudioManager.PlaySFX("PencakSilatTeleport");
            BlinkEffect(1);
            enemyScript.ChangeSpeed(7f);
            enemyScript.StopAttack();
        }
        #endregion

        #region Utility Methods
        // 0 == Teleport Away Particle
        // 1 == Teleport Towards Particle
        private void BlinkEffect(int particleIndexCount)
        {
            if (particleIndexCount == 0)
            {
                blinkClone = Instantiate(blinkParticle[0], transform.position + new Vector3(0f, 0.8f, 0f), Quaternion.identity);
            }

            else
            {
                blinkClone = Instantiate(blinkParticle[1], transform.position + new Vector3(0f, 0.8f, 0f), Quaternion.identity);
            }

            // The enemy must be a direct child of the object that holds the training manager;
            // otherwise this lookup chain hits a null and throws.
            GameObject particleContainer = transform.parent.GetComponent<PencakSilatTrainingManager>().playerScript.GetComponent<PencakSilatPlayerController>().particleEffectContainer.gameObject;
            blinkClone.transform.parent = particleContainer.transform;
            Destroy(blinkClone, 1.0f);
        }
        #endregion
    }
}

/*
 * Turns contact with a thrown object into a header. It reports the object's value for scoring,
 * shakes the camera, knocks the object away and plays the matching character animation, then
 * ignores further contacts for 0.1 s.
 */
using CyroNix.Utility;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JalnoVik.Training.Soccer
{
    public class PlayerController : MonoBehaviour
    {
        [SerializeField]
        private FootballTraining gameManager;

        private bool attackCooldown;
        private float min;
        private float max;
        private float t;
        private ObjectController objectController;
        private Vector3 targetVector;

        #region BehaviourEvents
        private void OnTriggerEnter(Collider other)
        {
            if (!attackCooldown)
            {
                // Names are matched against the "(Clone)" suffix Unity gives instantiated prefabs;
                // other objects still score but play no sound.
                if (other.gameObject.name == "Ball(Clone)")
                {
                    AudioManager.PlaySFX("FootballHitByBall");
                }
                else if (other.gameObject.name == "Shoes(Clone)")
                {
                    AudioManager.PlaySFX("FootballHitByShoe");
                }

                // Set before the coroutine starts, so contacts during the 0.1 s window are dropped
                // and never scored.
                attackCooldown = true;
                objectController = other.GetComponent<ObjectController>();
                StartCoroutine(Attack());
            }
        }
        #endregion

        #region IEnumerators
        IEnumerator Attack()
        {
            gameManager.ScoreCallback(objectController.Value);
            Camera.main.GetComponent<CameraShake>().StartShake();

            // Zero and positive values get the strong forward kick and the headbutt animation;
            // negative ones are stopped, nudged with a spin and play the hit animation.
            if (objectController.Value >= 0)
            {
                objectController.Rbody.AddForce(new Vector3(0f, 850f, 3500f));
                objectController.GenerateEffect();

                gameManager.character.SetAnimationSpeed("SoccerHeadButt", 2f);
                gameManager.character.PlayAnimation("SoccerHeadButt");
            }

            else
            {
                objectController.Rbody.velocity = Vector3.zero;
                objectController.Rbody.AddForce(new Vector3(0f, 200f, 255f));
                objectController.Rbody.AddTorque(new Vector3(0f, 350f, 0f));
                objectController.GenerateEffect();

                gameManager.character.SetAnimationSpeed("SoccerHeadHit", 2f);
                gameManager.character.PlayAnimation("SoccerHeadHit");
            }
            yield return new WaitForSeconds(0.1f);
            attackCooldown = false;
        }
        #endregion
    }
}

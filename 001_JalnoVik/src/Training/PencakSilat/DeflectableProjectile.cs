/*
 * Moves a projectile straight ahead at speed units per second and decides on contact whether it
 * ends the game, bounces back, or cancels out with another projectile.
 */
using UnityEngine;

namespace JalnoVik.Training.PencakSilat
{
    public class DeflectableProjectile : MonoBehaviour
    {
        [SerializeField]
        private float speed;

        private bool deflected;

        public bool Deflected
        {
            get
            {
                return deflected;
            }
        }

        private void Update()
        {
            transform.Translate(Vector3.forward * speed * Time.deltaTime);
        }

        /// <summary>
        /// Branch order matters. An undeflected hit on the player ends the game, and once
        /// deflected, touching another projectile destroys both. Touching anything that is neither
        /// the player nor an enemy, while still undeflected, reverses it, doubles its speed and
        /// destroys it after 3 s.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.GetComponent<PencakSilatPlayerController>() != null && !deflected)
            {
                transform.parent.GetComponent<PencakSilatTrainingManager>().GameOver();
            }
            else if (other.gameObject.GetComponent<DeflectableProjectile>() != null && deflected)
            {
                Destroy(gameObject);
                Destroy(other.gameObject);
            }
            else if (other.gameObject.GetComponent<EnemyScript>() == null && !deflected)
            {
                deflected = true;
                transform.Rotate(Vector3.up * 180);
                speed *= 2;
                Destroy(gameObject, 3f);
            }
        }
    }
}

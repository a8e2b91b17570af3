/*
 * Moves an arrow by a fixed offset every frame after ShootArrow and freezes it on its first
 * collision. ShootArrow arms it, Update advances it, OnCollisionEnter stops it just in front of
 * what it hit, and ResetArrow returns it to startingPos for the next shot. A dummy arrow is
 * visible only while flying and plays no effect or sound.
 */
using UnityEngine;

namespace JalnoVik.Competition.Archery
{
    public class ArrowScript : MonoBehaviour 
    {
        bool isArrowActive;
        Vector3 arrowDirection;

        public Renderer arrowRenderer;
        
        public ParticleSystem arrowEffect;
        public Rigidbody arrowRigidbody;
        public Collider arrowCollider;

        public Vector3 startingPos;

        public bool isDummy;

        void OnCollisionEnter(Collision collision)
        {
            if (isArrowActive)
            {
                // Clearing the flag first means later collisions are ignored until ShootArrow arms
                // the arrow again.
                isArrowActive = false;
                if (isDummy)
                {
                    arrowRenderer.enabled = false;
                }
                else
                {
                    arrowRenderer.enabled = true;
                }
                arrowRigidbody.isKinematic = true;
                arrowCollider.enabled = false;
                // Keeps x and y but places the arrow 0.5 units short of the struck object's z.
                transform.position = new Vector3(transform.position.x, transform.position.y, collision.transform.position.z - 0.5f);
                if (!isDummy)
                {
                    arrowEffect.Play();
                    CyroNix.Utility.AudioManager.PlaySFX("ArcheryArrowImpact", 0, 1, false);
                }
            }
        }

        public void ResetArrow()
        {
            transform.position = startingPos;
            arrowRenderer.enabled = false;
            transform.eulerAngles = new Vector3(-90, 0, 0);
            arrowRigidbody.isKinematic = false;
            arrowCollider.enabled = true;
        }

        public void ShootArrow(Vector3 dir)
        {
            arrowDirection = dir;
            isArrowActive = true;
            if (isDummy)
            {
                arrowRenderer.enabled = true;
            }
        }

        void Update()
        {
            if (isArrowActive)
            {
                // The offset is added once per frame with no Time.deltaTime scaling, so the
                // distance covered per second follows the frame rate.
                transform.position += arrowDirection;
            }
        }
    }

}

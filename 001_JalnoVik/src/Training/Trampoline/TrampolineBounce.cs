/*
 * Turns a landing into an accuracy value for the manager found through the parent's
 * TrampolineContainer. It then plays its Animation and sinks at 1 unit per second until it
 * deactivates at y -2.
 */
using UnityEngine;

namespace JalnoVik.Training.Trampoline
{
    public class TrampolineBounce : MonoBehaviour
    {
        private TrampolineContainer containerScript;
        private Vector3 landingPoint;
        private float accuracy;
        private bool isJumped;


        private void Start()
        {
            containerScript = transform.parent.GetComponent<TrampolineContainer>();
        }

        private void Update()
        {
            if (isJumped)
            {
                transform.Translate(Vector3.down * 1.0f * Time.deltaTime);
                if (transform.position.y <= -2f)
                {
                    gameObject.SetActive(false);
                }
            }
        }

        private void OnCollisionEnter(Collision col)
        {
            GetComponent<Animation>().Play();
            isJumped = true;

            landingPoint = new Vector3(col.gameObject.transform.position.x, 0, col.gameObject.transform.position.z);
            // Takes the distance to the lander flattened to y 0, offsets it from 5, and scales so
            // 3.6 maps to 100. For a trampoline at y -1.4, a landing straight above gives |1.4 -
            // 5| / 3.6 * 100 = 100. Every collision reports again.
            accuracy = Mathf.Abs(Vector3.Distance(transform.position, landingPoint) - 5) / 3.6f * 100;
            Debug.Log(accuracy);
            containerScript.GameManager.TrampolineHit(accuracy);
        }
    }
}

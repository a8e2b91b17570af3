/*
 * Each frame moves the camera toward the target position plus the offset, using the target's
 * RowingCompetition BoatSpeed as the Lerp fraction. Vector3.Lerp clamps that fraction, so 0 holds
 * the camera still and 1 or more snaps it to place.
 */
using UnityEngine;

namespace JalnoVik.Competition.Rowing
{
    public class RowingCamera : MonoBehaviour
    {

        public Transform target;
        public Vector3 offset;

        // Update is called once per frame
        void Update()
        {
            Begin();
        }

        void Begin()
        {
           Vector3 tempPos = target.position + this.offset;
           Vector3 value = Vector3.Lerp (transform.position, tempPos, target.GetComponent<RowingCompetition>().BoatSpeed);
		   transform.position = value;
        }

    }
}

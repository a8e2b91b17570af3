/*
 * Moves this object each frame toward target plus offset, closing BoatSpeed as a fraction of the
 * gap; Lerp clamps that fraction, so 0 holds still and 1 snaps.
 */
using UnityEngine;

namespace JalnoVik.Training.Rowing
{
    public class FollowPlayer : MonoBehaviour
    {
        public RowingTrainingManager rowingTraining;
        public Transform target;
        public Vector3 offset;

        public float smoothSpeed;

        void Update()
        {
            Begin();
        }

        void Begin()
        {
            Vector3 desiredPosition = target.position + offset;
            Vector3 smoothedPosition = Vector3.Lerp(transform.position, desiredPosition, rowingTraining.BoatSpeed);

            transform.position = smoothedPosition;
        }
    }
}

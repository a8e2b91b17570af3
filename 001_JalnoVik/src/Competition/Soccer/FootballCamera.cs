/*
 * Each frame, unless the competition state is Stop, moves the camera part of the way toward target
 * plus offset so that it trails the target.
 */
using UnityEngine;

namespace JalnoVik.Competition.Soccer
{
    public class FootballCamera : MonoBehaviour
    {
        public FootballCompetition soccerCompetition;
        public Transform target;
        public Vector3 offset;
        public float smoothSpeed;

        void Update()
        {
            Begin();
        }

        void Begin()
        {
            if (soccerCompetition.currentState != GameState.Stop)
            {
                Vector3 desiredPosition = target.position + offset;
                // smoothSpeed is a fraction applied per frame and is not scaled by deltaTime; 0.1
                // closes 10% of the gap each frame.
                Vector3 smoothedPosition = Vector3.Lerp(transform.position, desiredPosition, smoothSpeed);
                transform.position = smoothedPosition;
            }
        }
    }
}

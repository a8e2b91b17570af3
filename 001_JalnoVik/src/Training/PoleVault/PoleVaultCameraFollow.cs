/*
 * Makes this object trail a target on the chosen axes while keeping the offset it had at Start;
 * axes that are not followed keep their current value.
 */
using UnityEngine;

namespace JalnoVik.Training.PoleVault
{
    public class PoleVaultCameraFollow : MonoBehaviour
    {
        [SerializeField]
        private bool isFollowX;

        [SerializeField]
        private bool isFollowY;

        [SerializeField]
        private bool isFollowZ;

        public Transform followedObject;

        public Vector3 deltaPos;
        public Vector3 followingPos;

        [SerializeField]
        private bool isFollowing;

        // Use this for initialization
        void Start()
        {
            // The offset is captured once, so later moves of either object relative to the other
            // are not picked up.
            deltaPos = transform.position - followedObject.position;

            isFollowing = true;
        }

        // Update is called once per frame
        void Update()
        {
            if (isFollowing)
            {
                followingPos = transform.position;

                if (isFollowX)
                {
                    followingPos.x = deltaPos.x + followedObject.position.x;
                }

                if (isFollowY)
                {
                    followingPos.y = deltaPos.y + followedObject.position.y;
                }

                if (isFollowZ)
                {
                    followingPos.z = deltaPos.z + followedObject.position.z;
                }

                // A fixed 0.5 blend halves the remaining gap each frame, so catch-up speed depends
                // on frame rate.
                transform.position = Vector3.Lerp(transform.position, followingPos, 0.5f);
            }
        }
    }
}

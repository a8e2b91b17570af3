/*
 * Each frame, places this object 0.25 above and 0.3 toward -z from the target and copies the
 * target's rotation. When isFollow is false, the object keeps its position and its rotation is
 * reset to identity.
 */
using UnityEngine;

namespace JalnoVik.Competition.Soccer
{
    public class FootballBallFollow : MonoBehaviour
    {
        public Transform target;
        private Vector3 defaultPosition;

        private float offset = 0.3f;

        [Header("")]
        public bool isFollow;

        void Awake()
        {
            isFollow = true;
            defaultPosition = transform.position;
            // The target is always replaced by the object named "MINIGAME MANAGER". If none
            // exists, Find returns null and reading transform throws.
            target = GameObject.Find("MINIGAME MANAGER").transform;
        }

        void Update()
        {
            if (isFollow)
            {
                Follow();
            }
            else
            {
                transform.rotation = Quaternion.identity;
            }
        }

        void Follow()
        {
            transform.position = new Vector3(target.transform.position.x, target.transform.position.y + 0.25f, target.transform.position.z - offset);
            transform.rotation = target.rotation;
        }
    }
}

/*
 * Copies the target's position onto this object every frame, or with restrictZ keeps its own z and
 * sits 4.5 units above the target.
 */
using UnityEngine;

namespace JalnoVik.Training.PencakSilat
{
    public class FollowPosition : MonoBehaviour
    {
        [SerializeField]
        private Transform followTarget;

        [SerializeField]
        private bool restrictZ;

        void Update()
        {
            if (restrictZ)
                transform.position = new Vector3(followTarget.position.x, followTarget.position.y + 4.5f, transform.position.z);
            else
                transform.position = followTarget.position;
        }
    }   
}

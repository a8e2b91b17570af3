using UnityEngine;

namespace JalnoVik.Training.PencakSilat
{
    /// <summary>
    /// Floating text that rises by speed units per frame and is destroyed after duration seconds.
    /// </summary>
    public class MissText : MonoBehaviour
    {

        [SerializeField]
        private float duration;

        [SerializeField]
        private float speed;

        // Use this for initialization
        void Start()
        {
            Destroy(gameObject, duration);
        }

        // Update is called once per frame
        void Update()
        {
            // The movement is not scaled by deltaTime, so the rise speed depends on the frame
            // rate.
            transform.Translate(Vector3.up * speed);
        }
    }

}

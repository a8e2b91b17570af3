/*
 * Sways an object sideways on a sine wave of one unit around its start x, and freezes it once it
 * touches the player.
 */
using UnityEngine;

namespace JalnoVik.Training.Soccer
{
    public class SineWaveBehaviour : MonoBehaviour
    {
        private int area;
        private int direction;
        private float t;
        private float currentX;
        private float posX;

        bool stop;

        // Use this for initialization
        void Start()
        {
            posX = transform.position.x;
            area = GetComponent<ObjectController>().Area;
            // Lane 1 uses direction 1 and any other lane uses -1, which mirrors the wave;
            // FootballTraining only adds this to lanes 1 and 3.
            if (area == 1)
                direction = 1;
            else
                direction = -1;
        }

        private void FixedUpdate()
        {
            if (stop == false)
            {
                // At 6.75 radians per second one full sway takes about 0.93 s (2π / 6.75).
                t += Time.deltaTime * 6.75f;

                currentX = posX + Mathf.Sin(t * direction);


                transform.position = new Vector3(currentX, transform.position.y, transform.position.z);
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.GetComponent<PlayerController>())
                stop = true;
        }
    }
}

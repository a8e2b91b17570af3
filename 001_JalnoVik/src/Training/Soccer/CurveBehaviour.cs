/*
 * Bends a spawned object's sideways path along a parabola that leaves its start x and comes back
 * to it, and freezes the path once the object touches the player.
 */
using UnityEngine;

namespace JalnoVik.Training.Soccer
{
    public class CurveBehaviour : MonoBehaviour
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
            // Outer lanes curve inward. Lanes 3 and 4 use direction 1, lanes 0 and 1 use -1, and
            // lane 2 picks either at even odds.
            if (area > 2)
                direction = 1;
            else if (area < 2)
                direction = -1;
            else
            {
                if (Random.Range(0, 100) < 50)
                    direction = 1;
                else
                    direction = -1;
            }
        }

        private void FixedUpdate()
        {
            if (stop == false)
            {
                t += Time.deltaTime;

                // With direction -1 the offset is -9·t·(t - 1.42 - 0.04·area), which stays
                // positive until t = 1.42 + 0.04·area. For area 0 it peaks at t = 0.71 with
                // 9·0.71·0.71 ≈ 4.54 units. Direction 1 mirrors this with 1.58 - 0.04·area, so
                // area 3 returns at t = 1.46.
                if (direction == -1)
                    currentX = posX + (-9f) * t * (t - 1.42f - (area * 0.04f));
                else
                    currentX = posX + (9f) * t * (t - 1.58f + (area * 0.04f));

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

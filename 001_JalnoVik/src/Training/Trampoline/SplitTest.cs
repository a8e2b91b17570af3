/*
 * When an object named "Player" enters the trigger, the four quarter objects move along their own
 * (-1, -1, 0) at 5 units per axis per second. This continues until range, growing 8.5 per second,
 * reaches 6: about 0.71 s, or roughly 3.5 units each way.
 */
using UnityEngine;

namespace JalnoVik.Training.Trampoline
{
    public class SplitTest : MonoBehaviour
    {
        [SerializeField] private GameObject[] quarter;
        private bool isMoving;
        private float range;
    
        // Update is called once per frame
        private void Update()
        {
            if (isMoving)
            {
                range += 8.5f * Time.deltaTime;
                quarter[0].transform.Translate(new Vector3(-1, -1, 0) * 5 * Time.deltaTime);
                quarter[1].transform.Translate(new Vector3(-1, -1, 0) * 5 * Time.deltaTime);
                quarter[2].transform.Translate(new Vector3(-1, -1, 0) * 5 * Time.deltaTime);
                quarter[3].transform.Translate(new Vector3(-1, -1, 0) * 5 * Time.deltaTime);
                if (range >= 6)
                {
                    isMoving = false;
                }
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            // A later entry restarts the move, but range is already at least 6, so it lasts a
            // single frame.
            if (other.name == "Player")
            {
                isMoving = true;
            }
        }
    }
}

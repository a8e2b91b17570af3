/*
 * Once an object named "Player" enters the trigger, this object spins about its up axis at 160°
 * per second. Meanwhile the four quarter objects slide along their own (-1, -1, 0) at 6 units per
 * axis per second. range grows 8.5 per second, so it all stops after about 0.71 s (6 / 8.5).
 */
using UnityEngine;

namespace JalnoVik.Training.Trampoline
{
    public class ComplexT : MonoBehaviour
    {
        [SerializeField] private GameObject[] quarter;
        private bool isMoving;
        private float range;

        // Update is called once per frame
        private void Update()
        {
            if (isMoving)
            {
                transform.Rotate(Vector3.up * 160 * Time.deltaTime);
                range += 8.5f * Time.deltaTime;
                quarter[0].transform.Translate(new Vector3(-1, -1, 0) * 6 * Time.deltaTime);
                quarter[1].transform.Translate(new Vector3(-1, -1, 0) * 6 * Time.deltaTime);
                quarter[2].transform.Translate(new Vector3(-1, -1, 0) * 6 * Time.deltaTime);
                quarter[3].transform.Translate(new Vector3(-1, -1, 0) * 6 * Time.deltaTime);
                if (range >= 6)
                {
                    isMoving = false;
                }
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.name == "Player")
            {
                isMoving = true;
            }
        }
    }
}

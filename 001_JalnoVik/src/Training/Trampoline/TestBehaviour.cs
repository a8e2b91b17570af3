/*
 * After an object named "Player" enters the trigger, this object moves along its local right axis
 * at 8.5 units per second until its world x reaches 20.
 */
using UnityEngine;

namespace JalnoVik.Training.Trampoline
{
    public class TestBehaviour : MonoBehaviour
    {
        private bool isMoving;

        private void Update()
        {
            if (isMoving)
            {
                transform.Translate(Vector3.right * 8.5f * Time.deltaTime);
                if (transform.position.x >= 20)
                {
                    isMoving = false;
                }
            }
        }

		private void OnTriggerEnter(Collider other)
		{
            if(other.name == "Player")
            {
                isMoving = true;
            }
		}
    }
}

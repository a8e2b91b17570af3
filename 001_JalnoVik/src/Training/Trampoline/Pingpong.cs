using UnityEngine;

namespace JalnoVik.Training.Trampoline
{
    /// <summary>
    /// Slides the object back and forth along x, over 3 units centered on its starting x.
    /// </summary>
    public class Pingpong : MonoBehaviour
    {
		private float initialX;
		private float speed;
        private bool isMoving;

		// Use this for initialization
		void Start()
		{
			// Offset by half the 3-unit PingPong range so the motion is centered on the placed
			// position.
			initialX = transform.position.x - 1.5f;
		}

		// Update is called once per frame
		private void Update()
		{
			speed += Time.deltaTime * 2.5f;
            transform.position = new Vector3(initialX + Mathf.PingPong(speed,3), transform.position.y, transform.position.z);
		}
	}
}

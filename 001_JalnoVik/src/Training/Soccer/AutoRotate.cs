/*
 * Rotates by the serialized per-axis degrees each frame without deltaTime scaling, so the spin
 * rate follows the frame rate.
 */
using UnityEngine;

namespace JalnoVik.Training.Soccer
{
	public class AutoRotate : MonoBehaviour 
	{
		[SerializeField] private float speedX;
		[SerializeField] private float speedY;
		[SerializeField] private float speedZ;
		
		private void Update() 
		{
			transform.Rotate(new Vector3(speedX, speedY, speedZ));
		}
	}
}

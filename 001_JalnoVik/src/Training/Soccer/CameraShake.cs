using UnityEngine;

namespace JalnoVik.Training.Soccer
{
	/// <summary>
	/// Sits on the main camera and jolts it for a moment around where it stands, e.g. when the
	/// player heads a ball. The jolt fades out over the duration and the camera is put back exactly.
	/// </summary>
	public class CameraShake : MonoBehaviour 
	{
		[SerializeField] private float duration = 0.2f;
		[SerializeField] private float magnitude = 0.15f;

		private Vector3 originalPosition;
		private float shakeTime;

		/// <summary>
		/// A shake started while one is running only restarts the time, so the camera still returns
		/// to the position it had before the first one.
		/// </summary>
		public void StartShake()
		{
			if (shakeTime <= 0f)
			{
				originalPosition = transform.localPosition;
			}
			shakeTime = duration;
		}

		private void LateUpdate() 
		{
			if (shakeTime > 0f)
			{
				shakeTime -= Time.deltaTime;
				if (shakeTime > 0f)
				{
					// Sideways and vertical offset only, shrinking linearly with the time left.
					transform.localPosition = originalPosition + (Vector3)Random.insideUnitCircle * magnitude * (shakeTime / duration);
				}
				else
				{
					transform.localPosition = originalPosition;
				}
			}
		}
	}
}

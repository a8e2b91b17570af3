/*
 * Moves one shuttle along a sine-arched path between a start and an end point, stepped by
 * BadmintonTraining calling UpdateFunction every frame. ActivateBall sends it toward the player at
 * (4.5, 0, -0.5) and picks a random type, shown as the trail colour. The ball becomes hittable
 * within 2.3 of that point. HitBall restarts the flight from where the ball is toward one of three
 * targets. Arriving within 0.1 of the end decides the outcome: an unreturned ball reports failure
 * and is flagged at once, while a returned ball succeeds when its direction equals its type and is
 * flagged two seconds later.
 */
using UnityEngine;
using CyroNix.Utility;

namespace JalnoVik.Training.Badminton 
{
	public class Ball : MonoBehaviour 
	{

		public Vector3 startPosition;
		public Vector3 endPosition;
		[Header("")]
		public float trajectoryHeight;
		public float speed;
		private int ballType;

		[Header("")]
		public bool isDestroy;
		private bool isDead;
		public bool onHitRange;
		private bool isActive;

		private float timeEnumerator;

		[Header("")]
		public float xAngle;
		public float yAngle;
		private Vector3 lastPosition;
		private Vector3 currentPosition;
		/// <summary>
		/// Stays -1 until HitBall sets a direction.
		/// </summary>
		private int ballDirection = -1;
		public Vector3 velocity;
		private Transform ballObject;

		[Header("")]
		public TrailRenderer trailRenderer;
		private Material ballMaterial;
		private ParticleSystem trailParticle;

		private System.Action<bool> scoreCallback;
		public bool canHit = true;

		private string HitSound
		{
			get
			{
				int soundTrack = UnityEngine.Random.Range(0, 3);
				switch (soundTrack)
				{
					case 0: return "BadmintonHit01";
					case 1: return "BadmintonHit02";
					case 2: return "BadmintonHit03";
					default: return "BadmintonHit01";
				}
			}
		}

		private string BucketSound
		{
			get
			{
				int soundTrack = UnityEngine.Random.Range(0, 3);
				switch (soundTrack)
				{
					case 0: return "BadmintonBucket01";
					case 1: return "BadmintonBucket02";
					case 2: return "BadmintonBucket03";
					default: return "BadmintonBucket01";
				}
			}
		}

		public void ActivateBall(Vector3 pos, float ballSpeed, System.Action<bool> callback)
		{
			scoreCallback = callback;
			trajectoryHeight = 2.5f;
			speed = ballSpeed;
			ballObject = this.transform.GetChild(0);
			ballMaterial = ballObject.GetChild(0).GetComponent<Renderer>().material;
			ballType = Random.Range(0, 3);
			if (ballType == 0)
			{
				trailRenderer.startColor = new Color32(255, 37, 0, 255);
				trailRenderer.endColor = new Color32(255, 87, 58, 255);
			}
			else if (ballType == 1)
			{
				trailRenderer.startColor = new Color32(0, 34, 255, 255);
				trailRenderer.endColor = new Color32(39, 156, 255, 255);
			}
			else if (ballType == 2)
			{
				trailRenderer.startColor = new Color32(125, 255, 0, 255);
				trailRenderer.endColor = new Color32(212, 255, 58, 255);
			}
			startPosition = pos;
			endPosition = new Vector3(4.5f, 0, -0.5f);
			lastPosition = startPosition;
			this.transform.position = startPosition;
			isActive = true;
		}

		public void UpdateFunction()
		{
			if (isActive)
			{
				// Progress grows by 0.2 × speed per second, so speed 4 gives 0.8 per second and a
				// 1.25 s flight. Lerp clamps past 1, and sin(π t) adds the full trajectoryHeight
				// at t = 0.5.
				timeEnumerator += Time.deltaTime * 0.2f * speed;
				currentPosition = Vector3.Lerp(startPosition, endPosition, timeEnumerator);
				currentPosition.y += trajectoryHeight * Mathf.Sin(Mathf.Clamp01(timeEnumerator) * Mathf.PI);
				this.transform.position = currentPosition;

				// The per-frame displacement turns the ball along its path. Pitch comes from the y
				// and z motion, and yaw is turned 180 degrees while moving toward −z.
				velocity = currentPosition - lastPosition;
				lastPosition = currentPosition;
				xAngle = Mathf.Atan2(-velocity.y, velocity.z) * Mathf.Rad2Deg + 180f;
				if (velocity.z < 0.0f)
				{
					yAngle = Mathf.Atan2(velocity.x, velocity.z) * Mathf.Rad2Deg + 180f;
				}
				else
				{
					yAngle = Mathf.Atan2(velocity.x, velocity.z) * Mathf.Rad2Deg;
				}
				transform.rotation = Quaternion.Euler(xAngle, yAngle, 0f);

				// Once set, onHitRange is not cleared here; canHit goes false after a return, so a
				// returned ball is not armed again.
				if (!onHitRange && canHit && Vector3.Distance(this.transform.position, endPosition) < 2.3f)
				{
					onHitRange = true;
				}

				if (Vector3.Distance(this.transform.position, endPosition) < 0.1f && !isDead)
				{
					isActive = false;
					
					// A direction still at -1 means the ball reached the player unreturned.
					if (ballDirection != -1)
					{
						AudioManager.PlaySFX(BucketSound);
						if (ballDirection == ballType)
						{
							scoreCallback(true);
						}
						else
						{
							scoreCallback(false);
						}
						Invoke("DestroyBall", 2f);
					}
					else
					{
						scoreCallback(false);
						isDestroy = true;
						this.gameObject.SetActive(false);
					}
				}
			}
		}

		/// <summary>
		/// Direction 0 aims at the centre (x 4.5), 1 at x 2.7 and 2 at x 6.3, all at z 6.1. Other
		/// values keep the previous end point. The return flies lower (1.4) at speed 4, and
		/// clearing the trail removes the incoming streak.
		/// </summary>
		public void HitBall(
			int direction)
		{
			trailRenderer.Clear();
			AudioManager.PlaySFX(HitSound);
			isActive = false;
			canHit = false;
			isDead = false;
			timeEnumerator = 0;
			trajectoryHeight = 1.4f;
			speed = 4f;
			startPosition = this.transform.position;
			ballDirection = direction;
			if (ballDirection == 0)
			{
				endPosition = new Vector3(4.5f, 0.3f, 6.1f);
			}
			else if (ballDirection == 1)
			{
				endPosition = new Vector3(2.7f, 0.3f, 6.1f);
			}
			else if (ballDirection == 2)
			{
				endPosition = new Vector3(6.3f, 0.3f, 6.1f);
			}
			isActive = true;
		}

		private void DestroyBall()
		{
			isDestroy = true;
			this.gameObject.SetActive(false);
		}
	}
}

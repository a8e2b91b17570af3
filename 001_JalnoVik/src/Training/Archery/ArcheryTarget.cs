/*
 * Drives one archery training target: it slides in vertically, drifts sideways, scores an arrow
 * hit by its distance from the centre, and then leaves and destroys itself. Start reads the
 * movement direction from the parent ArcheryTraining, Update runs the spawn, movement, lifespan
 * and exit steps each frame, and TargetHitted reports the score back to that parent. AlterMovement
 * and AlterSize let the parent change speed and size.
 */
using UnityEngine;

namespace JalnoVik.Training.Archery
{
	public class ArcheryTarget : MonoBehaviour
	{
		#region Fields
		[SerializeField]
		private GameObject scoreParent;

		[SerializeField]
		private SpriteRenderer tens;

		[SerializeField]
		private SpriteRenderer ones;

		[SerializeField]
		private Sprite[] digitSprite;

		[Header("")]
		[SerializeField]
		public bool isAlive = false;

		[SerializeField]
		private bool canBeHit = false;

		[SerializeField]
		private bool isMove;

		private ArcheryTraining gameManager;
		public TargetType currType;

		private float moveDirection;
		private float movementSpeedX;
		private float lifeSpan;
		/// <summary>
		/// Tracks the target's current y while it slides into place; it starts at the spawn y.
		/// </summary>
		private float alpha;
		private float radius;
		private float range;
		private float height;
		private bool isDestroy;
		#endregion

		#region MonoBehaviour
		private void Start()
		{
			gameManager = transform.parent.GetComponent<ArcheryTraining>();
			moveDirection = gameManager.MoveDirection;
			radius = transform.localScale.x / 2.0f;
			alpha = transform.position.y;
			lifeSpan = 2.0f;
			canBeHit = true;
			isAlive = true;

			if (currType == TargetType.Top)
			{
				height = Random.Range(0.5f, 1.5f);
			}
			else
			{
				height = Random.Range(2.5f, 3.5f);
			}
		}

		private void Update()
		{
			SpawnTargetHandler(currType);

			if (isMove)
			{
				transform.Translate(Vector3.right * movementSpeedX * Time.deltaTime * moveDirection);
			}

			if (isAlive)
			{
				// Movement runs only while x is strictly between -8.5 and 8.5; outside that band
				// the target stops and can no longer be hit.
				if (transform.position.x < 8.5f && transform.position.x > -8.5f)
				{
					isMove = true;
				}
				else
				{
					isMove = false;

					if (canBeHit)
					{
						canBeHit = false;
					}
				}

				// After two seconds alive the target stops, and on the next frame it is handed to
				// DisableTargetHandler.
				if (lifeSpan > 0.0f)
				{
					lifeSpan -= Time.deltaTime;

					if (lifeSpan <= 0.0f)
					{
						movementSpeedX = 0.0f;
						isAlive = false;
						isMove = false;
						canBeHit = false;
					}
				}
			}
			else
			{
				DisableTargetHandler(currType);
			}

			if (isDestroy)
			{
				transform.Translate(Vector3.forward * Time.deltaTime * 3.0f);
			}
		}
		#endregion

		#region Methods
		public void TargetHitted(Transform arrowTransform)
		{
			if (!canBeHit)
			{
				GetComponent<Collider>().enabled = false;
				return;
			}

			range = Vector3.Distance(new Vector3(transform.position.x, transform.position.y, 0.0f), new Vector3(arrowTransform.position.x, arrowTransform.position.y, 0.0f));
			Debug.Log(range);
			// Score falls linearly from 16 at the centre to 0 at the rim and is clamped to at
			// least 1: radius 0.5 with a hit 0.25 away gives 8.
			float res = ((radius - range) / radius) * 16.0f;

			if (res < 1.0f)
			{
				res = 1.0f;
			}

			// The parent receives the score before scoreMultiplier is applied; only the digits
			// shown use the multiplied value.
			gameManager.ScoreCallback(res);

			res *= gameManager.scoreMultiplier;
			GetComponent<Collider>().enabled = false;

			scoreParent.gameObject.SetActive(true);

			if (res < 10.0f)
			{
				tens.sprite = digitSprite[(int)res];
				ones.sprite = null;
			}
			else
			{
				// For 37, (37 - 7) / 10 gives tens 3 and 37 % 10 gives ones 7; values of 100 or
				// more show only their last two digits.
				tens.sprite = digitSprite[(((int)res % 100) - ((int)res % 10)) / 10]; 
				ones.sprite = digitSprite[(int)res % 10];
			}
		}

		private void SpawnTargetHandler(TargetType _type)
		{
			switch (_type)
			{
			case TargetType.Bottom:
				// A bottom target rises at 10 units per second until its y reaches -height; a top
				// target falls until its y reaches height.
				if (alpha < -height)
				{
					alpha += Time.deltaTime * 10.0f;
					transform.position = new Vector3(transform.position.x, alpha, transform.position.z);
				}
				break;
			case TargetType.Top:
				if (alpha > height)
				{
					alpha -= Time.deltaTime * 10.0f;
					transform.position = new Vector3(transform.position.x, alpha, transform.position.z);
				}
				break;
			}
		}

		private void DisableTargetHandler(TargetType _type)
		{
			movementSpeedX = 0.0f;
			canBeHit = false;

			switch (_type)
			{
			case TargetType.Top:
				if (transform.position.y > 7.0f)
				{
					isDestroy = false;
					Destroy(gameObject);
				}
				else
				{
					// Until y passes 7 or -7, Update moves the target along its local forward axis
					// each frame.
					isDestroy = true;
				}
				break;
			case TargetType.Bottom:
				if (transform.position.y < -7.0f)
				{
					isDestroy = false;
					Destroy(gameObject);
				}
				else
				{
					isDestroy = true;
				}
				break;
			}
		}

		public void AlterMovement(float movementX)
		{
			movementSpeedX = movementX;
		}

		public void AlterSize(float newRadius)
		{
			// The argument sets the x and z scale, and radius keeps half of it, matching how Start
			// derives radius.
			transform.localScale = new Vector3(newRadius, 0.1f, newRadius);
			radius = newRadius / 2.0f;
		}
		#endregion
	}
}

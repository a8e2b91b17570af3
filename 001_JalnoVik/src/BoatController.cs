/*
 * Moves a rowing boat from keyboard and touch input, handling obstacles and water currents. Update
 * runs BoatMovement every frame once W has set the Start state; W also accelerates the boat, and A
 * and D rotate it. Touch flags set from outside start the rowing animation coroutine, which raises
 * isLeft or isRight; StartGame turns those into a delayed yaw step. Collisions with obstacles or
 * boundaries mark the boat stuck, and raycast sensors record which side is blocked. TurningBoat
 * then slows the boat and steers it away until the stuck flags clear.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BoatController : MonoBehaviour
{
	public CameraFollow cameraFollow;

	[Header("Animator")]
	public Animator playerAnimator;

	[Header("Boat Limit")]
	[SerializeField]
	private float boatInitialSpeed;               // Kecepatan minimal dari speed boat status
	[SerializeField]
	private float boatInitialRotation;
	[SerializeField]
	private float boatMaximumSpeed;

	[Header("Boat Speed Status")]
	[SerializeField]
	private float boatSpeed;                      // Speed boat
	[SerializeField]
	private float boatAcceleration;               // Kecepatan push boat
	[SerializeField]
	private float boatDecelerationPercentage;           // Kecepatan berkurang secara perlahan

	[Header("Boat Rotation")]
	[SerializeField]
	private float boatTurningSpeed;             // Kecepatan berbelok boat
	[SerializeField]
	private float boatForceSensitivity;

	[Header("Boat Angle Limit")]
	[SerializeField]
	private float minAngle;
	[SerializeField]
	private float maxAngle;       // Kemiringan maksimum boat

	[Header("Sensors")]
	public Vector3 frontSensorPosition = new Vector3(0f, 0.2f, 0.5f);           // Atur posisi sensor pada boat
	public float frontSideSensorPosition = 0.2f;
	/// <summary>
	/// Upper bound of the loop in Sensors: side rays are cast for each whole degree from 10 up to,
	/// but not including, this value.
	/// </summary>
	public float totalSensors;                  // Batasan sudut sensor
	public float sensorLength;                  // Panjang sensor

	[Header("Wave Power")]
	[SerializeField]
	private float wavePower;

	[Header("States")]
	[SerializeField]
	private bool boatStucked;                     // Terdeteksi bahwa boat terjebak dalam obstacle atau batas
	[SerializeField]
	private bool hitSomething;

	private LastRotate lastRotate;
	private StuckSide stuckSide;

	private int prevDirection;

	// Temporary Value
	private float rotatePoint;
	private float forcePoint;
	/// <summary>
	/// Yaw step shared by the StartRotate coroutines; each one adds to it and resets it to zero
	/// after applying it.
	/// </summary>
	private float point;

	// Player Input
	private bool isLeft;
	private bool isRight;
	private bool touchLeft;
	private bool touchRight;

	// TRIGGERS
	private bool twisterLeft;
	private bool twisterRight;

	public bool isFinish;

	public GameState currentState { get; set; }

	public bool TouchLeft { get { return touchLeft; } set { touchLeft = value; } }
	public bool TouchRight { get { return touchRight; } set { touchRight = value; } }

	public float BoatSpeed { get { return boatSpeed; } set { boatSpeed = value; } }
	public float BoatAcceleration { get { return boatAcceleration; } set { boatAcceleration = value; } }
	void Awake()
	{
		currentState = GameState.None;
	}

	private void InitializeRowingCompetition()
	{
	}

	private void Update()
	{
		if (currentState == GameState.Start)
		{
			StartGame();
		}

		// Because of the else-if chain, A and D rotate only while W is not held.
		if (Input.GetKey(KeyCode.W))
		{
			currentState = GameState.Start;
			IncreaseSpeed();
		}
		else if (Input.GetKey(KeyCode.A))
		{
			RotateTo("Left");
		}
		else if (Input.GetKey(KeyCode.D))
		{
			RotateTo("Right");
		}
	}

	private void StartGame()
	{
		BoatMovement();

		if (isLeft)
		{
			isLeft = false;
			StartCoroutine(StartRotate("Left"));
		}

		if (isRight)
		{
			isRight = false;
			StartCoroutine(StartRotate("Right"));
		}
	}

	private void BoatMovement()
	{
		CheckInput();

		// Sensors only sets stuckSide; boatStucked comes from collisions, so the latest ray hit
		// chooses the side while a collision holds the boat.
		Sensors();

		switch (boatStucked)
		{
			case false:
				hitSomething = false;
				cameraFollow.checkTarget();

				// Algoritma deceleration ketika boat belum super cepat, tetapi boat tetap tanpa dayung
				if (boatSpeed > boatInitialSpeed)
				{
					// Example: speed 10, percentage 0.5 and a 0.02 s frame give 10 - 0.02 * 5 =
					// 9.9, so the boat eases toward boatInitialSpeed.
					boatSpeed -= Time.deltaTime * (boatSpeed * boatDecelerationPercentage);
				}
				break;
			case true:
				// While the boat is stuck, this restarts the idle animation and a TurningBoat
				// coroutine every frame. A blocked side steers the boat toward the opposite side.
				StartCoroutine(playerAnimation(9));
				switch (stuckSide)
				{
					case StuckSide.Left:
						StartCoroutine("TurningBoat", "Right");
						break;
					case StuckSide.Right:
						StartCoroutine("TurningBoat", "Left");
						break;
					case StuckSide.Center:
						StartCoroutine("TurningBoat", "Center");
						break;
				}
				break;
		}

		transform.Translate(Vector3.back * Time.deltaTime * boatSpeed);

		if (twisterLeft)
		{
			transform.Translate(Vector3.left * Time.deltaTime * wavePower);
			// Inside a twister trigger, the boat drifts sideways by wavePower per second and loses
			// one unit of speed per second, never dropping below zero.
			boatSpeed = Mathf.Max(0f, boatSpeed - Time.deltaTime);
		}
		if (twisterRight)
		{
			transform.Translate(Vector3.right * Time.deltaTime * wavePower);
			boatSpeed = Mathf.Max(0f, boatSpeed - Time.deltaTime);
		}
	}

	private void Sensors()
	{
		RaycastHit hit;
		Vector3 sensorStartPos = transform.position;
		sensorStartPos += transform.forward * frontSensorPosition.z;
		sensorStartPos += transform.up * frontSensorPosition.y;

		// FRONT SENSOR
		if (Physics.Raycast(sensorStartPos, transform.forward, out hit, sensorLength))
		{
			if (hit.collider.CompareTag("Obstacle") || hit.collider.CompareTag("Boundary"))
			{
				stuckSide = StuckSide.Center;
			}
		}

		// SIDE SENSOR
		for (int sensor = 10; sensor < totalSensors; sensor++)
		{
			sensorStartPos += transform.right * frontSideSensorPosition;
			sensorStartPos -= transform.right * frontSideSensorPosition;

			// A ray turned by a positive angle about the up axis records Right, and the mirrored
			// ray records Left. The last hit in the loop wins.
			if (Physics.Raycast(sensorStartPos, Quaternion.AngleAxis(sensor, transform.up) * transform.forward, out hit, sensorLength))
			{
				if (hit.collider.CompareTag("Obstacle") || hit.collider.CompareTag("Boundary"))
				{
					stuckSide = StuckSide.Right;
				}
			}
			if (Physics.Raycast(sensorStartPos, Quaternion.AngleAxis(-sensor, transform.up) * transform.forward, out hit, sensorLength))
			{
				if (hit.collider.CompareTag("Obstacle") || hit.collider.CompareTag("Boundary"))
				{
					stuckSide = StuckSide.Left;
				}
			}
		}
	}

	// Pastikan hanya menggunakan layar sentuh sebagai input
	private void CheckInput()
	{
		if (touchLeft)
		{
			StartCoroutine("playerAnimation", -1);
		}

		if (touchRight)
		{
			StartCoroutine("playerAnimation", 1);
		}
	}

	public void IncreaseSpeed()
	{
		// Adds the acceleration per second until the cap is reached; the last step can pass
		// boatMaximumSpeed by one frame's increment.
		if (boatSpeed < boatMaximumSpeed)
		{
			boatSpeed += Time.deltaTime * boatAcceleration;
		}
	}

	public void RotateTo(string rotateSide)
	{
		switch (rotateSide)
		{
			case "Left":
				StartCoroutine(StartRotate("Left"));
				break;
			case "Right":
				StartCoroutine(StartRotate("Right"));
				break;
		}
	}

	public void StartAnimation(int animCode)
	{
		StartCoroutine(playerAnimation(animCode));
	}

	/// <summary>
	/// After a 0.15 s delay, turns yaw by a step that is large only when the previous turn went the
	/// same way. With fixedDeltaTime 0.02, a repeated Right adds 0.8 degrees, while a first Right
	/// adds only 0.00002. The result is clamped to minAngle..maxAngle.
	/// </summary>
	private IEnumerator StartRotate(string rotateSide)
	{
		switch (rotateSide)
		{
			case "Left":
				yield return new WaitForSeconds(0.15f);
				switch (lastRotate)
				{
					case LastRotate.Left:
						point -= Time.fixedDeltaTime * 40;
						break;
					default:
						point -= Time.fixedDeltaTime * 0.001f;
						break;
				}
				isLeft = false;

				transform.eulerAngles = new Vector3(transform.eulerAngles.x, Mathf.Clamp(transform.eulerAngles.y + point, minAngle, maxAngle), transform.eulerAngles.z);

				lastRotate = LastRotate.Left;
				point = 0;
				break;
			case "Right":
				yield return new WaitForSeconds(0.15f);
				switch (lastRotate)
				{
					case LastRotate.Right:
						point += Time.fixedDeltaTime * 40;
						break;
					default:
						point += Time.fixedDeltaTime * 0.001f;
						break;
				}

				isRight = false;

				transform.eulerAngles = new Vector3(transform.eulerAngles.x, Mathf.Clamp(transform.eulerAngles.y + point, minAngle, maxAngle), transform.eulerAngles.z);

				lastRotate = LastRotate.Right;
				point = 0;
				break;
		}
	}

	/// <summary>
	/// Started by name every frame while the boat is stuck. Each run cuts speed by deltaTime *
	/// speed² * percentage * 2.5; for example, speed 4, percentage 0.5 and a 0.02 s frame lose 0.4.
	/// Left and Right also yaw the boat by a growing forcePoint and clear the stuck state after 0.2
	/// s. Center only slows the boat and leaves OnCollisionExit to clear the stuck state.
	/// </summary>
	IEnumerator TurningBoat(string angleDirection)
	{
		switch (angleDirection)
		{
			case "Left":
				boatSpeed -= Time.deltaTime * (boatSpeed * boatSpeed * boatDecelerationPercentage * 2.5f);
				if (transform.eulerAngles.y >= boatInitialRotation)
				{
					forcePoint -= Time.deltaTime * boatTurningSpeed * boatForceSensitivity;
					transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y + forcePoint, transform.eulerAngles.z);
				}

				yield return new WaitForSeconds(0.2f);
				stuckSide = StuckSide.None;
				boatStucked = false;
				forcePoint = 0;
				yield break;
			case "Right":
				boatSpeed -= Time.deltaTime * (boatSpeed * boatSpeed * boatDecelerationPercentage * 2.5f);
				if (transform.eulerAngles.y <= boatInitialRotation)
				{
					forcePoint += Time.deltaTime * boatTurningSpeed * boatForceSensitivity;
					transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y + forcePoint, transform.eulerAngles.z);
				}

				yield return new WaitForSeconds(0.2f);
				stuckSide = StuckSide.None;
				boatStucked = false;
				forcePoint = 0;
				yield break;
			case "Center":
				boatSpeed -= Time.deltaTime * (boatSpeed * boatSpeed * boatDecelerationPercentage * 2.5f);

				yield break;
		}
	}

	/// <summary>
	/// Sets the animator's RowingDirection, where 9 plays the standard pose. Repeating the previous
	/// direction pulses the value to 0 for 0.005 s so the animator sees a change. Directions -1 and
	/// 1 then request a turn through isLeft or isRight and clear the matching touch flag.
	/// </summary>
	IEnumerator playerAnimation(int direction)
	{
		if (direction != 9) // 9 is value for standard animation
		{
			if (prevDirection != direction)
			{
				playerAnimator.SetInteger("RowingDirection", direction);
			}
			else
			{
				playerAnimator.SetInteger("RowingDirection", 0);
				yield return new WaitForSeconds(0.005f);
				playerAnimator.SetInteger("RowingDirection", direction);
			}

			prevDirection = direction;

			if (direction == -1)
			{
				isLeft = true;
				touchLeft = false;
			}
			else if (direction == 1)
			{
				isRight = true;
				touchRight = false;
			}
		}
		else
		{
			playerAnimator.SetInteger("RowingDirection", direction);
		}
	}

	private void OnCollisionEnter(Collision other)
	{
		switch (other.gameObject.tag)
		{
			case "Obstacle":
				boatStucked = true;
				// Only an obstacle sets hitSomething, which stays set until BoatMovement runs
				// while the boat is not stuck.
				hitSomething = true;
				break;
			case "Boundary":
				boatStucked = true;
				break;
			case "Finish":
				isFinish = true;
				break;
		}
	}

	private void OnCollisionExit(Collision other)
	{
		switch (other.gameObject.tag)
		{
			case "Obstacle":
				boatStucked = false;
				stuckSide = StuckSide.None;
				break;
			case "Boundary":
				boatStucked = false;
				stuckSide = StuckSide.None;
				break;
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		// Triggers tagged Normal, Big or Small fire only once, because their BoxCollider is turned
		// off on first contact.
		if (other.gameObject.CompareTag("Normal") || other.gameObject.CompareTag("Big") || other.gameObject.CompareTag("Small"))
		{
			// Inactive boxcollider
			other.GetComponent<BoxCollider>().enabled = false;
		}

		switch (other.tag)
		{
			case "Twister-Left":
				twisterLeft = true;
				break;
			case "Twister-Right":
				twisterRight = true;
				break;
		}
	}

	private void OnTriggerExit(Collider other)
	{
		switch (other.tag)
		{
			case "Twister-Left":
				twisterLeft = false;
				break;
			case "Twister-Right":
				twisterRight = false;
				break;
		}
	}
}

/*
 * Runs a timed trampoline game in which the player's character bounces between trampoline pairs
 * laid out ahead on z. InitializeGame registers EndGame and builds the character. StartGame makes
 * the player's rigidbody physical, starts arena spawning and places four pairs. TrampolineBounce
 * reports each landing to TrampolineHit, which scores, sets the jump force and adds a pair;
 * FixedUpdate runs the clock, steers, and ends the run on timeout or a fall.
 */
using TMPro;
using UnityEngine;
using CyroNix.Utility;
using JalnoVik.Game;
using JalnoVik.Data;
using JalnoVik.Character;
using CharacterController = JalnoVik.Character.CharacterController;

namespace JalnoVik.Training.Trampoline
{
	public class TrampolineTrainingManager : BaseGameController
	{
        [Header("")]
        public CharacterController character;
        public TrampolineArena trampolineArena;
        [Header("")]
        [SerializeField] private GameObject playerObject;
        [SerializeField] private Rigidbody playerRigidbody;
        [Header("")]
        [SerializeField] private GameObject[] trampolinePrefab;
        [Header("")]
        [SerializeField] private Transform trampolineContainer;
        [Header("")]
        [SerializeField] private TextMeshPro scoreText;
        [SerializeField] private TextMeshPro timerText;
        private Vector3 touchDeltaVector;
        private Vector3 trampolineCreationPoint;
        private Vector3 initialTouchPosition;
        [Header("")]
        [SerializeField] private float sensitivity;
        [SerializeField] private float speedThreshold;
        [SerializeField] private float maxJumpPower;
        [Header("")]
        [SerializeField] private float gameTimer = 60.0f;
        private string animationName;
        private bool finishLoad;
        private bool gameEnd;
        private float score; 
        private float comboCount = -1;
        private float jumpPower;
        private float playerDistance;
        private float trampolineDistance;
        private float limitedX;
        private float limitedZ;
        private float overDirection;
        private float power;
        private float powerDecayTime;

		/// <summary>
		/// Nothing here lowers comboCount, so the multiplier rises 0.1 per bounce from the second
		/// bounce (comboCount 1 gives 1.1) and holds at 2 from the eleventh.
		/// </summary>
		private float scoreMultiplier
		{
			get
			{
				return Mathf.Clamp(1 + (comboCount * 0.1f), 1, 2);
			}
		}

        public GameObject PlayerObject
        {
            get 
            {
                return playerObject;
            }
        }

        public bool FinishLoad
        {
            get 
            {
                return finishLoad;
            }
        }

        public override void InitializeGame()
        {
            GameManager.SetEndGameCallback(EndGame);
            gameCombo.SetComboSettings();

            InitializePlayer();

            AudioManager.PlayBGM("Archer", true);

            base.InitializeGame();
        }

        public override void StartGame()
        {
            InitializeTrampolineGame();
        }

        private void InitializePlayer()
        {
            // The gender comes from the unit equipped for the current sport. A copy of that
            // gender's character prefab is initialised with the same unit and pinned at the player
            // object's origin.
            Gender gender = PlayerData.GetUnit(PlayerData.GetEquippedUnit((int)GameManager.SportType), (int)GameManager.SportType).Gender;
            character = Instantiate(CharacterFactory.GetCharacter(gender).GetComponent<CharacterController>());
            character.InitializeCharacter(PlayerData.GetEquippedUnit((int)GameManager.SportType));
            character.transform.parent = playerObject.transform;
            character.transform.localPosition = new Vector3(0, 0, 0);
            character.transform.rotation = Quaternion.Euler(0, 0, 0);
        }

        private void InitializeTrampolineGame()
		{
			// finishLoad must be set before FixedUpdate does anything. The rigidbody changes below
			// let gravity drop the player onto the first trampolines.
			finishLoad = true;

			RandomAnimation(Random.Range(0, 4));

			jumpPower = 500;
			trampolineDistance = 8;

			playerObject.GetComponent<Rigidbody>().isKinematic = false;
			playerObject.GetComponent<Rigidbody>().useGravity = true;

			trampolineArena.Spawning();

			CreateTrampoline(0);
			CreateTrampoline(0);

			CreateTrampoline(0);
			CreateTrampoline(0);
		}

        private void ShowResultPanel()
		{
			gameCombo.HideCombo();
            // Setting gameEnd halts the timer, steering and fall check in FixedUpdate once results
            // show.
            gameEnd = true;

			AudioManager.StopBGM();
			AudioManager.StopSFX();

            GameManager.ShowResult((int)score);
		}

		private void EndGame()
        {
            Messenger.Broadcast("MainMenuEvent", "ActivateMainMenu");
            SceneController.UnloadScene(gameObject.scene);
        }

		private void FixedUpdate()
		{
			if (finishLoad && !gameEnd)
			{
                // Inside FixedUpdate, Time.deltaTime returns the fixed step, so the timer and
                // movement advance per physics step.
                StartTimer();

				if (power > 0)
				{
                    powerDecayTime += Time.deltaTime;
                    // Falls from 1 to 0 once powerDecayTime hits 2 s, then resets. It only runs
                    // while power is positive, and power never becomes positive here.
                    power = (-0.25f * (powerDecayTime * powerDecayTime)) + 1;
					if (power < 0)
					{
                        power = 0;
                        powerDecayTime = 0;
					}
				}

				playerObject.transform.Translate(Vector3.right * Input.GetAxisRaw("Horizontal") * 9 * Time.deltaTime);
				playerObject.transform.Translate(Vector3.forward * Input.GetAxisRaw("Vertical") * 9* Time.deltaTime);
                
                PlayerInput();

                // touchDeltaVector keeps its last value between touches, so the player keeps
                // drifting until a later drag changes it.
                playerObject.transform.Translate(touchDeltaVector * sensitivity * Time.deltaTime);
				
				if(playerObject.transform.position.x < -16)
				{
					playerObject.transform.position = new Vector3(-16, playerObject.transform.position.y, playerObject.transform.position.z);
				}
				else if (playerObject.transform.position.x > 15)
				{
					playerObject.transform.position = new Vector3(15, playerObject.transform.position.y, playerObject.transform.position.z);
				}

				//losing trampoline
				if (playerObject.transform.position.y <= 0)
				{
					ShowResultPanel();
				}
			}
		}

		public void TrampolineHit(float accuracy)
		{
            RandomAnimation(Random.Range(0, 4));
			
            AudioManager.PlaySFX("TrampolineBounce");

            comboCount++;

            // Accuracy below 0 counts as 10, and exactly 0 adds nothing but still extends
            // comboCount. Example: accuracy 100 adds 150 times the multiplier and raises jumpPower
            // by (100 - 65) * 1.2 = 42; accuracy 40 lowers it by 30.
            if (accuracy < 0)
            {
                accuracy = 10;
            }

            if (accuracy > 0)
			{
                score += accuracy * 1.5f * scoreMultiplier;
                jumpPower += (accuracy - 65) * 1.2f;
                if(comboCount > 0)
				{
                    gameCombo.ShowCombo((int)comboCount);
				}
			}
			// Only an upper cap applies: jumpPower starts at 500 and has no lower bound here.
			if (jumpPower > maxJumpPower)
			{
				jumpPower = maxJumpPower;
			}
            playerRigidbody.AddForce(Vector3.up * jumpPower);

            scoreText.text = Mathf.Round(score).ToString();
			CreateTrampoline(Random.Range(0, trampolinePrefab.Length));
		}

        private void StartTimer()
        {
            gameTimer -= Time.deltaTime;
            if (gameTimer <= 0)
            {
                gameTimer = 0;
                ShowResultPanel();
            }
            timerText.text = TimeConverter.ConvertSeconds(gameTimer).ToString();
        }

        private void PlayerInput()
        {
            // Only the first touch in its Moved phase counts. On an upward drag, the y delta adds
            // to limitedZ up to speedThreshold, and the x delta adds to limitedX, which is clamped
            // to ±speedThreshold and then scaled by 0.6. A steady x delta of 10 settles limitedX
            // at 15, since x = 0.6 (x + 10).
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    if (Input.GetTouch(0).deltaPosition.y > 0)
                    {
                        limitedZ += Input.GetTouch(0).deltaPosition.y;
                        if (limitedZ > speedThreshold)
                        {
                            limitedZ = speedThreshold;
                        }

                        limitedX += Input.GetTouch(0).deltaPosition.x;
                        if (limitedX < -speedThreshold)
                        {
                            limitedX = -speedThreshold;
                        }
                        else if (limitedX > speedThreshold)
                        {
                            limitedX = speedThreshold;
                        }
                        limitedX *= 0.6f;
                    }
                    else if (Input.GetTouch(0).deltaPosition.y < 0)
                    {
                        // With a non-negative speedThreshold, a downward delta is always below it,
                        // so each downward drag frame cuts limitedZ by 10%.
                        if (Input.GetTouch(0).deltaPosition.y < speedThreshold)
                        {
                            limitedZ *= 0.9f;
                        }
                        else
                        {
                            limitedZ *= (Input.GetTouch(0).deltaPosition.y / 16.65f);
                        }
                    }
                    touchDeltaVector = new Vector3(limitedX, 0, limitedZ);
                }
            }
        }

		private void RandomAnimation(int randomAnimation)
		{
            AudioManager.PlaySFX("TrampolineJump");

			// Random.Range(0, 4) yields 0 to 3, one per case; any other value keeps the previous
			// animationName.
			switch (randomAnimation)
			{
				case 0:
					animationName = "TrampolineJumpHard01";
					break;
				case 1:
					animationName = "TrampolineJumpHard02";
					break;
				case 2:
					animationName = "TrampolineJumpMedium01";
					break;
				case 3:
					animationName = "TrampolineJumpMedium02";
					break;
			}
            character.PlayAnimation(animationName);
		}

		private void CreateTrampoline(int prefabIndex)
		{
			// The gap grows 0.42 per call from 8 and stops once it reaches 23. The 36th call
			// brings it to 23.12, its final value.
			if (trampolineDistance < 23)
			{
				trampolineDistance += 0.42f;
			}

			// The pair's first trampoline lands between x -10 and -4, one gap ahead in z of the
			// previous pair's second trampoline. This works because trampolineCreationPoint
			// carries over between calls and starts at the origin.
			trampolineCreationPoint = new Vector3(UnityEngine.Random.Range(-10f, -4f), -1.4f, trampolineCreationPoint.z + trampolineDistance);
            var spawnedTrampoline = Instantiate(trampolinePrefab[prefabIndex], trampolineCreationPoint, Quaternion.identity);
            spawnedTrampoline.transform.parent = trampolineContainer;

            // The second sits 9 to 11 units to the right, with z jittered by up to 3 either way,
            // and the next pair measures its gap from there. Both go under trampolineContainer so
            // TrampolineBounce can reach this manager.
            trampolineCreationPoint = new Vector3((trampolineCreationPoint.x + UnityEngine.Random.Range(9f, 11f)), -1.4f, trampolineCreationPoint.z + UnityEngine.Random.Range(-3f, 3f));
			spawnedTrampoline = Instantiate(trampolinePrefab[prefabIndex], trampolineCreationPoint, Quaternion.identity);
            spawnedTrampoline.transform.parent = trampolineContainer;
        }
    }
}

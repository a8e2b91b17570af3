/*
 * Runs the pole vault training round. Once StartGame picks the first box, Update swings the jump
 * power between 0 and 4.9 and counts the 45-second clock down, as long as the state is past
 * Initialize and not Over. A "Down" broadcast on PoleVaultInputEvent, accepted only in Idle,
 * freezes the clicked power and judges it against the current box's window. JumpSequence then runs
 * two arcs, box to mattress and mattress to the next start spot, and Update drives them through
 * ParabolicMovement while isJumping is set. Clears raise the bar speed and narrow the tolerance
 * for the next box, and game over shows the result three seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CyroNix.Utility;
using JalnoVik.Character;
using JalnoVik.Data;
using JalnoVik.Game;
using Messenger = CyroNix.Utility.Messenger;
using CharacterController = JalnoVik.Character.CharacterController;

namespace JalnoVik.Training.PoleVault
{
    public class PoleVaultTrainingGame : BaseGameController
    {
        [SerializeField] private PoleVaultTrainingUI poleVaultUI;

        /// <summary>
        /// In a normal round this goes Initialize, Idle, Calculate, Jump and back to Idle; Over
        /// stops the timer and bar, and only Idle accepts input.
        /// </summary>
        [SerializeField] private PoleVaultTrainingState currState;

        [SerializeField] private PoleVaultBoxManager vaultBoxManager;
        [SerializeField] private PoleVaultBox currVaultBox;

        [SerializeField] private GameObject character;
        [SerializeField] private CharacterController characterController;
        /// <summary>
        /// Counts cleared boxes; it drives speed and tolerance scaling, the landing x positions in
        /// JumpSequence and the background shift every ninth clear.
        /// </summary>
        [SerializeField] private int passedVaultBox;
        /// <summary>
        /// Turned white during a missed jump and cleared to transparent when the second arc lands.
        /// </summary>
        [SerializeField] private SpriteRenderer failedBar;

        /// <summary>
        /// Endpoints of the current arc in the character's local space; JumpSequence sets them for
        /// each leg, and arrival is tested against endPosition.
        /// </summary>
        public Vector3 startPosition;
        public Vector3 endPosition;
        private Vector3 currentPosition;

        private float gameTime;
        private float currentScore;
        /// <summary>
        /// Consecutive clears; a miss sets it to -1, so the next clear brings it to 0, which shows
        /// no combo and scores at the base multiplier.
        /// </summary>
        private float comboCount;

        /// <summary>
        /// Arc progress from 0 upward; ParabolicMovement advances it and JumpSequence resets it
        /// before each leg.
        /// </summary>
        private float timeEnumerator;
        /// <summary>
        /// Signed rate of the power bar in units per second; the sign is its current direction.
        /// </summary>
        private float currMoveSpeed;
        private const float minMoveSpeed = 4f;
        private const float maxMoveSpeed = 12f;

        private float currJumpPower;
        private float neededJumpPower;
        private const float minJumpPower = 0f;
        private const float maxJumpPower = 4.9f;
        /// <summary>
        /// Half-width of the accepted power window around neededJumpPower.
        /// </summary>
        private float jumpPowerTolerance;
        private const float minJumpTolerance = 0.125f;
        private const float maxJumpTolerance = 0.375f;

        private bool isJumping;
        private bool isJumpSuccess;
        private bool isOnVault;

        [SerializeField]
        private List<GameObject> environments;

        private float scoreMultiplier
        {
            // Example: comboCount 3 gives 1.3; 10 or more caps at 2, and zero or negative floors
            // at 1.
            get { return Mathf.Clamp(1f + (comboCount * 0.1f), 1f, 2f); }
        }
        /// <summary>
        /// Base x of the start spot; each cleared box moves the next start spot one vaultBoxSpacing
        /// lower in x.
        /// </summary>
        private float characterStartingPos = 9.5f;
        /// <summary>
        /// With 5, ParabolicMovement advances by 0.2 * 5 = 1 per second, so each arc lasts one
        /// second.
        /// </summary>
        private float currentSpeed = 5f;
        /// <summary>
        /// JumpSequence replaces this with the current box's size before every jump.
        /// </summary>
        private float trajectoryHeight = 4f;

        void OnDestroy()
        {
            // Pairs with the AddListener in InitializeGame, so a destroyed game stops receiving
            // input broadcasts.
            Messenger.RemoveListener<string>("PoleVaultInputEvent", PoleVaultInputEvent);
        }

        void Update()
        {

            if (currState != PoleVaultTrainingState.Initialize && currState != PoleVaultTrainingState.Over)
            {
                // Ping-pong: the bar moves by the signed speed, and hitting either bound clamps it
                // there and flips the sign. Example: at speed 8 it crosses 0 to 4.9 in about 0.61
                // seconds.
                currJumpPower += currMoveSpeed * Time.deltaTime;

                if (currJumpPower <= minJumpPower || currJumpPower >= maxJumpPower)
                {
                    if (currJumpPower <= minJumpPower)
                    {
                        currJumpPower = minJumpPower;
                    }
                    else
                    {
                        currJumpPower = maxJumpPower;
                    }
                    currMoveSpeed *= -1f;
                }

                poleVaultUI.SetJumpingBar(currJumpPower);

                // The label shows the time before this frame's decrement; reaching zero clamps it
                // and calls DoGameOver, whose Over state keeps this block from running again.
                poleVaultUI.UpdateGameTime(gameTime);
                gameTime -= Time.deltaTime;

                if (gameTime <= 0f)
                {
                    gameTime = 0f;
                    DoGameOver();
                }
            }

            // This runs in every state so a jump that has already started still finishes after
            // game over (and the game stays over).
            if (isJumping)
            {
                ParabolicMovement();
            }
        }

        private bool IsReachTarget
        {
            // Arrival test for the arc loops in JumpSequence. It turns true once timeEnumerator
            // reaches 1, where Vector3.Lerp clamps to endPosition and Unity's approximate Vector3
            // equality absorbs what is left of the sine lift.
            get { return character.transform.localPosition == endPosition; }
        }

        #region Overridden_Base_Game_Controller

        public override void InitializeGame()
        {
            // Subscribes before anything else; OnDestroy removes the same handler.
            Messenger.AddListener<string>("PoleVaultInputEvent", PoleVaultInputEvent);

            GameManager.SetEndGameCallback(EndGame);

            gameCombo.SetComboSettings();

            AudioManager.PlayBGM("Archer");

            Gender selectedGender = PlayerData.GetUnit(PlayerData.GetEquippedUnit((int)GameManager.SportType), (int)GameManager.SportType).Gender;
            // The model is a copy of the factory prefab for the equipped unit's gender, parented
            // under character so the arcs that move character carry the model with it.
            characterController = Instantiate<CharacterController>(CharacterFactory.GetCharacter(selectedGender).GetComponent<CharacterController>());
            characterController.InitializeCharacter(PlayerData.GetEquippedUnit((int)GameManager.SportType), -1);
            characterController.transform.parent = character.transform;
            characterController.transform.localPosition = new Vector3(0f, 0.5f, 0f);
            characterController.transform.localEulerAngles = new Vector3(0f, -90f, 0f);
            characterController.gameObject.layer = 8;

            characterController.OnAnimationStarted += AnimationStartCallback;
            characterController.OnAnimationEnded += AnimationEndCallback;
            // JumpingStart runs at double speed; JumpSequence queues it and waits 0.2 s before
            // each arc starts.
            characterController.SetAnimationSpeed("PoleVaultTrainingJumpingStart", 2f);
            characterController.PlayAnimation("PoleVaultTrainingStance");

            passedVaultBox = 0;
            gameTime = 45f;
            currentScore = 0f;
            comboCount = 0f;
            // Initialize keeps Update from moving the bar or clock until StartGame switches to
            // Idle through SetNextVaultBox.
            currState = PoleVaultTrainingState.Initialize;

            base.InitializeGame();
        }

        public override void StartGame()
        {
            SetNextVaultBox();
        }

        #endregion

        private void DoJump()
        {
            poleVaultUI.SetClickedBar();
            DoJumpCalculation();
        }

        private void SetMoveSpeed()
        {
            // Speed grows linearly with cleared boxes and stops growing at 20: 10 boxes give 4 + 4
            // = 8, and 25 give 4 + 8 = 12, the maximum.
            float currIncreaseSpeed = 8 * (passedVaultBox / 20f);
            if (currIncreaseSpeed > 8f)
            {
                currIncreaseSpeed = 8f;
            }

            float newMoveSpeed = minMoveSpeed + currIncreaseSpeed;

            // Keeps the bar's current direction; at the start currMoveSpeed is 0, so the bar first
            // moves toward 4.9.
            if (currMoveSpeed < 0)
            {
                newMoveSpeed *= -1;
            }

            currMoveSpeed = newMoveSpeed;
        }

        private void SetJumpTolerance()
        {
            // Tolerance shrinks from 0.375 to 0.125 over the first 20 clears: 10 clears give 0.375
            // - 0.125 = 0.25.
            float currDecreaseTolerance = 0.25f * (passedVaultBox / 20f);
            if (currDecreaseTolerance > 0.25f)
            {
                currDecreaseTolerance = 0.25f;
            }

            jumpPowerTolerance = maxJumpTolerance - currDecreaseTolerance;
        }

        private void SetNextVaultBox(bool reuseJumpedBox = false)
        {
            // Idle reopens input and the bar and clock loop in Update.
            currState = PoleVaultTrainingState.Idle;

            // After a clear, SetLastBox runs on the manager before the nearest box is read.
            if (reuseJumpedBox)
            {
                vaultBoxManager.SetLastBox();
            }

            SetMoveSpeed();
            SetJumpTolerance();

            currVaultBox = vaultBoxManager.NearestVaultBox;
            // Needed power is the stack count times the box model size; the UI window is centred
            // on it, on the same axis the bar moves along.
            neededJumpPower = currVaultBox.currBoxStack * currVaultBox.boxModelSize;
            poleVaultUI.SetJumpInterface(neededJumpPower, jumpPowerTolerance);
        }

        void ParabolicMovement()
        {
            // With currentSpeed 5 the factor is 0.2 * 5 = 1, so each leg lasts one second of game
            // time.
            timeEnumerator += Time.deltaTime * 0.2f * currentSpeed;
            currentPosition = Vector3.Lerp(startPosition, endPosition, timeEnumerator);

            if (trajectoryHeight != 0)
            {
                // Adds a sine hump to the straight line: zero at both ends and trajectoryHeight at
                // t = 0.5; Clamp01 keeps the hump off once t passes 1.
                currentPosition.y += this.trajectoryHeight * Mathf.Sin(Mathf.Clamp01(timeEnumerator) * Mathf.PI);
            }

            this.character.transform.localPosition = currentPosition;
        }

        private void DoJumpCalculation()
        {
            // Calculate blocks further presses while the result is worked out and the sequence
            // starts.
            currState = PoleVaultTrainingState.Calculate;

            // Both bounds are exclusive: with needed 2.0 and tolerance 0.25, the power must lie
            // strictly between 1.75 and 2.25.
            if (currJumpPower > (neededJumpPower - jumpPowerTolerance) && currJumpPower < (neededJumpPower + jumpPowerTolerance))
            {
                //Vault Box Success
                isJumpSuccess = true;
                passedVaultBox += 1;

                // Every ninth clear moves the first environment piece back along x by (count + 1)
                // * 41.95 and rotates it to the end of the list; with three pieces that is 4 *
                // 41.95 = 167.8 units.
                if(passedVaultBox % 9 == 0)
                {
                    //Background code here
                    GameObject env = environments[0];
                    env.transform.position = new Vector3(env.transform.position.x - ((environments.Count + 1) * 41.95f), env.transform.position.y, env.transform.position.z);
                    environments.RemoveAt(0);
                    environments.Add(env);
                }

                comboCount += 1;
                // The multiplier reads the incremented combo, so the first clear scores 10 * 1.1 =
                // 11, and every clear from the tenth combo on scores 20.
                currentScore += 10 * scoreMultiplier;
                if(comboCount > 0)
                {
                    gameCombo.ShowCombo((int)comboCount);
                }
                poleVaultUI.UpdateScore(currentScore);
            }
            else
            {
                //Vault Box Failed
                isJumpSuccess = false;
                comboCount = -1f;
                gameCombo.HideCombo();
            }

            //Vault Box Jump To Mattresses
            Debug.Log("isJumpSuccess : " + isJumpSuccess.ToString());
            // Started by name, so StartCoroutine looks JumpSequence up on this component.
            StartCoroutine("JumpSequence");
        }

        /*
         * Difference Between  isJumpSuccess and isJumping
         * isJumping will only true if the character is jumping
         * isJumpSuccess will be true only when jumping with exact amount of power needed
         * when the player fail player, the player will failed to jump through the vault box
         */
        IEnumerator JumpSequence()
        {
            currState = PoleVaultTrainingState.Jump;
            // isOnVault stays true for the first leg, so AnimationStartCallback plays the mattress
            // sound there and the ground sound on the second leg.
            isOnVault = true;

            // The arc height comes from the box size.
            trajectoryHeight = currVaultBox.size;
            startPosition = this.character.transform.localPosition;
            if (isJumpSuccess)
            {
                //It will succeed in Vault Box Jump and Land On The Mattress
                endPosition = new Vector3(vaultBoxManager.vaultBoxStartingPos - (vaultBoxManager.vaultBoxSpacing * (passedVaultBox - 1)), currVaultBox.currBoxStack * currVaultBox.boxModelSize, 0f);
            }
            else
            {
                //It will success to Vault Box Jump but fail to land on the mattress
                endPosition = new Vector3(vaultBoxManager.vaultBoxStartingPos - (vaultBoxManager.vaultBoxSpacing * passedVaultBox) + 0.8f, currVaultBox.currBoxStack * currVaultBox.boxModelSize - 1.08f, 0f);
            }
            timeEnumerator = 0f;

            characterController.PlayAnimation("PoleVaultTrainingStance");
            characterController.QueueAnimation("PoleVaultTrainingJumpingStart");

            // Lets the queued run-up clip play before movement begins; Update only moves the
            // character while isJumping is true.
            yield return new WaitForSeconds(0.2f);

            isJumping = true;

            characterController.PlayAnimation("PoleVaultTrainingJumping");
            if (isJumpSuccess)
            {
                characterController.QueueAnimation("PoleVaultTrainingJumpingEnd");
            }
            else
            {
                characterController.QueueAnimation("PoleVaultTrainingJumpingEndFail");
                failedBar.color = Color.white;
            }

            characterController.QueueAnimation("PoleVaultTrainingStance");

            // Polls each frame until ParabolicMovement lands the character on endPosition.
            while (!IsReachTarget)
            {
                yield return null;
            }

            isJumping = false;

            yield return new WaitForSeconds(0.05f);

            //Jump From Mattress To The Next Pole Vault Box
            startPosition = this.character.transform.localPosition;
            // Next start spot: on a clear passedVaultBox is one higher, so the character moves one
            // spacing further; on a miss it returns to the same box's start spot at ground level.
            endPosition = new Vector3(characterStartingPos - (vaultBoxManager.vaultBoxSpacing * passedVaultBox), 0f, 0f);
            timeEnumerator = 0f;

            isOnVault = false;

            if (isJumpSuccess)
            {
                characterController.PlayAnimation("PoleVaultTrainingJumpingStart");
                characterController.QueueAnimation("PoleVaultTrainingJumping");
                characterController.QueueAnimation("PoleVaultTrainingJumpingEnd");
                characterController.QueueAnimation("PoleVaultTrainingStance");
            }
            else
            {
                characterController.PlayAnimation("PoleVaultTrainingJumpingFail");
                characterController.QueueAnimation("PoleVaultTrainingStance");
            }

            yield return new WaitForSeconds(0.2f);

            isJumping = true;

            while (!IsReachTarget)
            {
                yield return null;
            }

            isJumping = false;

            // Hides the miss marker once the character is back on the ground.
            failedBar.color = Color.clear;

            // A jump that lands after game over leaves the game Over. Only a clear moves on to a
            // new box and a new speed and tolerance; a miss goes back to Idle on the same box.
            if (currState == PoleVaultTrainingState.Over)
            {
                yield break;
            }
            if (isJumpSuccess)
            {
                // true makes SetNextVaultBox call SetLastBox before reading the next nearest box.
                SetNextVaultBox(true);
            }
            else
            {
                // Same box, speed and tolerance; only the state changes, reopening input.
                currState = PoleVaultTrainingState.Idle;
            }
        }
        private void AnimationStartCallback(string animationName)
        {
            // Maps animation start events to sound effects; the JumpingEnd sound depends on which
            // leg is playing, read from isOnVault.
            if (animationName == "PoleVaultTrainingJumping")
                AudioManager.PlaySFX("PoleVaultJump");
            else if (animationName == "PoleVaultTrainingJumpingFail")
                AudioManager.PlaySFX("PoleVaultLandingGround", 1.1f);
            else if (animationName == "PoleVaultTrainingJumpingEnd")
            {
                if (isOnVault)
                    AudioManager.PlaySFX("PoleVaultLandMattress");
                else
                    AudioManager.PlaySFX("PoleVaultLandingGround", 0.5f);
            }
        }

        private void AnimationEndCallback(string animationName)
        {
            // The failure cue plays when the failed landing clip ends, not when it starts.
            if (animationName == "PoleVaultTrainingJumpingEndFail")
                AudioManager.PlaySFX("PoleVaultJumpFailed");
        }

        private void DoGameOver()
        {
            currState = PoleVaultTrainingState.Over;
            AudioManager.StopBGM();
            // Invoke looks ShowResultPanel up by name and runs it three seconds later.
            Invoke("ShowResultPanel", 3f);
        }

        void ShowResultPanel()
        {
            // The float score is truncated to an int for the result.
            GameManager.ShowResult((int)currentScore);
        }

        private void EndGame()
        {
            // Registered through GameManager.SetEndGameCallback; it tells the main menu to
            // reactivate, then unloads this game's scene.
            Messenger.Broadcast("MainMenuEvent", "ActivateMainMenu");

            SceneController.UnloadScene(gameObject.scene);
        }

        private void PoleVaultInputEvent(string msg)
        {
            // Only presses are handled, and only in Idle; Calculate, Jump, Initialize and Over
            // ignore them.
            if (msg == "Down")
            {
                switch (currState)
                {
                    case PoleVaultTrainingState.Idle:
                        DoJump();
                        break;
                }
            }
        }
    }
}

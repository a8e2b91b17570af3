/*
 * Turns swipe-button events into boat input for RowingCompetition. SwipeControllerHandler receives
 * Down, Moved, Up and Exit from the Messenger. Down arms a hold timer, Moved drags an on-screen
 * handle up or down, and release chooses between a stroke, cancelling a hold or a plain reset,
 * based on how far the handle moved. Update runs the hold and release timers once the competition
 * is initialized. A press kept for holdTimerDuration becomes a hold, which each frame adds a
 * little speed and turns the boat toward that side. Events are dropped during the post-release
 * cooldown and after the Finish state.
 */
using CyroNix.UI;
using CyroNix.Utility;
using JalnoVik.Game;
using UnityEngine;

namespace JalnoVik.Competition.Rowing
{
    public class RowingController : MonoBehaviour
    {
        public RowingCompetition rowingCompetition;

        /// <summary>
        /// Handles rest at x = ±7.25 and are dragged only in y, within ±4.5.
        /// </summary>
        public GameObject LeftSwipeController;
        public GameObject RightSwipeController;

        /// <summary>
        /// isPressed marks an active press. The released flags start the release timer that resets
        /// the stroke animation speed.
        /// </summary>
        [Header("")] [SerializeField] private bool isPressed = false;
        [SerializeField] private bool isReleasedLeft = false;
        [SerializeField] private bool isReleasedRight = false;

        /// <summary>
        /// isHolding covers the whole press. The hold flags are set only once the hold timer
        /// expires, and they drive the per-frame hold boost.
        /// </summary>
        [Header("")] [SerializeField] private bool isHolding = false;
        [SerializeField] private bool isHoldLeft = false;
        [SerializeField] private bool isHoldRight = false;

        /// <summary>
        /// Name of the handle pressed last, read when the hold timer expires to pick the held side;
        /// cleared on release.
        /// </summary>
        private string eventName;

        private float holdTimer;
        /// <summary>
        /// Last dragged y of each handle in the current press, reset to 0 on Down; their signs
        /// choose the release branch.
        /// </summary>
        private float leftYPos, rightYPos;

        /// <summary>
        /// Restarted from SwipeCooldown on each release; events are ignored while it is above 0.
        /// </summary>
        private float cooldown;

        /// <summary>
        /// Grows by animSpeedIncreaseRate per stroke and returns to 2 once the release timer runs
        /// out.
        /// </summary>
        public float currentAnimationSpeed = 2f;
        /// <summary>
        /// Seconds after a release before the stroke animation speed resets. Both sides share this
        /// timer, and each Down sets it back to 0.4.
        /// </summary>
        private float timer = 0.4f;
        public float holdTimerDuration = 0.2f;

        /// <summary>
        /// Starting from 2, eight strokes reach 4.8, which is still below 5, so a ninth gives 5.15
        /// and growth stops there.
        /// </summary>
        private float animSpeedIncreaseRate = 0.35f;

        private void Start()
        {
            // The listener is removed in OnDestroy so the Messenger stops calling this object
            // after it is gone.
            Messenger.AddListener<ButtonHandler, ButtonState>("SwipeControllerEvent", SwipeControllerHandler);

            cooldown = rowingCompetition.SwipeCooldown;

            LeftSwipeController.GetComponent<SpriteRenderer>().enabled = false;
            RightSwipeController.GetComponent<SpriteRenderer>().enabled = false;
        }

        private void Update()
        {
            RowingSwipeController();

            // Keyboard shortcuts: Space adds a full stroke per press, and holding Z adds a
            // tenth-strength boost every frame.
            if (Input.GetKeyDown(KeyCode.Space))
            {
                Debug.Log("Space");
                rowingCompetition.IncreaseSpeed(1f);
            }

            if (Input.GetKey(KeyCode.Z))
            {
                Debug.Log("Z!!");
                rowingCompetition.IncreaseSpeed(0.1f);
            }
        }

        private void OnDestroy()
        {
            Messenger.RemoveListener<ButtonHandler, ButtonState>("SwipeControllerEvent", SwipeControllerHandler);
        }

        void RowingSwipeController()
        {
            if (!rowingCompetition.isInitialize)
            {
                return;
            }

            // The cooldown only counts down after the competition is initialized.
            if(cooldown > 0f)
            {
                cooldown -= Time.deltaTime;
            }

            SwipeReleasedHandler();
            SwipeHoldHandler();
        }

        void SwipeReleasedHandler()
        {
            // Once a side is released and no new press starts, timer runs down to exactly 0. On
            // the next frame the flag clears and animation speed resets, so strokes less than 0.4
            // s apart keep building speed.
            if (isReleasedLeft && !isPressed)
            {
                if (timer != 0)
                {
                    timer -= Time.deltaTime;
                    if (timer <= 0)
                    {
                        timer = 0;
                    }
                }
                else
                {
                    isReleasedLeft = false;
                    currentAnimationSpeed = 2f;
                }
            }

            if (isReleasedRight && !isPressed)
            {
                if (timer != 0)
                {
                    timer -= Time.deltaTime;
                    if (timer <= 0)
                    {
                        timer = 0;
                    }
                }
                else
                {
                    isReleasedRight = false;
                    currentAnimationSpeed = 2f;
                }
            }
        }

        void SwipeHoldHandler()
        {
            // holdTimer is set to 0 when it expires, so this fires once per press: it starts the
            // looped swing sound and marks the pressed side as held.
            if (isHolding && holdTimer != 0)
            {
                holdTimer -= Time.deltaTime;
                if (holdTimer <= 0)
                {
                    holdTimer = 0;
                    AudioManager.PlaySFX("RowingPaddleSwing", 0.0f, 1.0f, true);
                    switch (eventName)
                    {
                        case "LeftSwipeController":
                            isHoldLeft = true;
                            break;
                        case "RightSwipeController":
                            isHoldRight = true;
                            break;
                    }
                }
            }

            // While held, every frame adds speed, plays the hold clip and requests a rotation. The
            // first call after a stroke on the other side turns almost nothing, and later calls
            // turn by fixedDeltaTime×40×totalTurningSpeed.
            if (isHoldLeft)
            {
                rowingCompetition.IncreaseSpeed(0.1f);
                rowingCompetition.character.SetAnimationSpeed("KayakPedalLeftHold", 3.5f);
                rowingCompetition.character.PlayAnimation("KayakPedalLeftHold");

                rowingCompetition.RotateTo("Left", rowingCompetition.totalTurningSpeed);
            }

            if (isHoldRight)
            {
                rowingCompetition.IncreaseSpeed(0.1f);
                rowingCompetition.character.SetAnimationSpeed("KayakPedalRightHold", 3.5f);
                rowingCompetition.character.PlayAnimation("KayakPedalRightHold");

                rowingCompetition.RotateTo("Right", rowingCompetition.totalTurningSpeed);
            }
        }

        void ResetSwipeHandler(string buttonName)
        {
            // Marking the side released lets SwipeReleasedHandler reset the animation speed after
            // the release delay.
            switch (buttonName)
            {
                case "LeftSwipeController":
                    isReleasedLeft = true;
                    isHoldLeft = false;
                    isPressed = false;
                    break;
                case "RightSwipeController":
                    isReleasedRight = true;
                    isHoldRight = false;
                    isPressed = false;
                    break;
            }

            rowingCompetition.character.PlayAnimation("KayakIdle");
        }

        void ResetButtonHandler(string buttonName)
        {
            switch (buttonName)
            {
                case "LeftSwipeController":
                    LeftSwipeController.transform.localPosition = new Vector3(-7.25f, 0, 0);
                    break;
                case "RightSwipeController":
                    RightSwipeController.transform.localPosition = new Vector3(7.25f, 0, 0);
                    break;
            }
        }

        void ResetSFX()
        {
            // Stopping every SFX also ends the looped swing sound, so the water loop is started
            // again.
            AudioManager.StopSFX();
            AudioManager.PlaySFX("CommonWater", 0.0f, 1.0f, true);
        }

        void SwipeControllerHandler(ButtonHandler eventObject, ButtonState buttonState)
        {
            // A Down that arrives during the cooldown is dropped, so no hold or stroke can start
            // from it.
            if (rowingCompetition.currentState != GameState.Finish && cooldown <= 0f)
            {
                if (buttonState == ButtonState.Down)
                {
                    isHolding = true;
                    isPressed = true;
                    isReleasedLeft = false;
                    isReleasedRight = false;

                    // A new press restarts the release delay and clears both drag values, so only
                    // this press's drag decides the release.
                    timer = 0.4f;
                    leftYPos = 0f;
                    rightYPos = 0f;

                    holdTimer = holdTimerDuration;
                    eventName = eventObject.name;
                }

                else if (buttonState == ButtonState.Moved)
                {
                    switch (eventObject.name)
                    {
                        case "LeftSwipeController":
                            // Screen delta is divided by 50, so dragging 100 units down moves the
                            // handle 2 down before clamping to ±4.5.
                            leftYPos = LeftSwipeController.transform.localPosition.y + (eventObject.deltaPos.y / 50);
                            LeftSwipeController.transform.localPosition = new Vector3(-7.25f,
                                Mathf.Clamp(leftYPos, -4.5f, 4.5f), 0f);
                            break;
                        case "RightSwipeController":
                            rightYPos = RightSwipeController.transform.localPosition.y + (eventObject.deltaPos.y / 50);
                            RightSwipeController.transform.localPosition = new Vector3(7.25f,
                                Mathf.Clamp(rightYPos, -4.5f, 4.5f), 0f);
                            break;
                    }
                }

                else if (buttonState == ButtonState.Up || buttonState == ButtonState.Exit)
                {
                    // Restarting the cooldown here spaces out strokes by SwipeCooldown seconds.
                    cooldown = rowingCompetition.SwipeCooldown;
                    isHolding = false;
                    eventName = string.Empty;

                    // leftYPos and rightYPos are cleared on each press, so only this stroke's swipe
                    // counts. A negative value makes this branch count as a downward stroke.
                    if (leftYPos < 0 || rightYPos < 0)
                    {
                        // A downward swipe after a hold only cancels the hold and snaps the handle
                        // back; it does not count as a stroke.
                        if (isHoldLeft || isHoldRight)
                        {
                            ResetSFX();
                            ResetButtonHandler(eventObject.name);
                            ResetSwipeHandler(eventObject.name);
                            switch (eventObject.name)
                            {
                                case "LeftSwipeController":
                                    LeftSwipeController.transform.localPosition = new Vector3(-7.25f, 0, 0);
                                    break;
                                case "RightSwipeController":
                                    RightSwipeController.transform.localPosition = new Vector3(7.25f, 0, 0);
                                    break;
                            }
                        }
                        else
                        {
                            // A downward swipe without a hold is a stroke. It adds a full boost
                            // and speeds up the stroke animation, and the TouchLeft/TouchRight
                            // flag makes RowingCompetition play the stroke and turn the boat.
                            AudioManager.PlaySFX("RowingPaddleSwing", 0.0f, 1.0f);
                            Debug.Log("INCREASE SPEED !!");
                            rowingCompetition.IncreaseSpeed(1f);

                            if (currentAnimationSpeed < 5f)
                            {
                                currentAnimationSpeed += animSpeedIncreaseRate;
                            }

                            rowingCompetition.character.SetAnimationSpeed("KayakPedalLeft", currentAnimationSpeed);
                            rowingCompetition.character.SetAnimationSpeed("KayakPedalRight", currentAnimationSpeed);

                            switch (eventObject.name)
                            {
                                case "LeftSwipeController":
                                    rowingCompetition.TouchLeft = true;
                                    LeftSwipeController.transform.localPosition = new Vector3(-7.25f, 0, 0);
                                    break;
                                case "RightSwipeController":
                                    rowingCompetition.TouchRight = true;
                                    RightSwipeController.transform.localPosition = new Vector3(7.25f, 0, 0);
                                    break;
                            }

                            ResetSwipeHandler(eventObject.name);
                        }
                    }
                    else if (leftYPos == 0 || rightYPos == 0)
                    {
                        if (isHoldLeft || isHoldRight)
                        {
                            ResetSFX();
                        }

                        ResetButtonHandler(eventObject.name);

                        ResetSwipeHandler(eventObject.name);
                    }
                    else if (leftYPos > 0 || rightYPos > 0)
                    {
                        // Upward swipes on both handles are treated like a tap: the hold ends and
                        // the handle resets without any stroke.
                        if (isHoldLeft || isHoldRight)
                        {
                            ResetSFX();
                        }

                        ResetButtonHandler(eventObject.name);

                        ResetSwipeHandler(eventObject.name);
                    }
                }
            }
        }
    }
}

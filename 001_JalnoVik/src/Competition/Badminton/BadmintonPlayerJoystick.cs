/*
 * Acts as a virtual joystick for one finger. The first touch-down is tracked by id, and
 * joystickDeltaPos is the finger's offset from an origin that is dragged along to stay within 5
 * units. Each change is broadcast through Messenger under eventName as a ButtonState. TrackedTouch
 * is -1 while no finger is held; BadmintonHitDetector reads it to ignore the joystick finger.
 */
using CyroNix.Utility;
using CyroNix.UI;
using UnityEngine;

namespace JalnoVik.Competition.Badminton
{
    public class BadmintonPlayerJoystick : TouchableObject
    {
        public Vector2 joystickDeltaPos = Vector2.zero;
        [SerializeField]
        protected string eventName = "ButtonEvent";

        [SerializeField]
        public Transform simulateObject;
        private float joystickDeltaLimit = 5f;

        /// <summary>
        /// Holds -1 when free. OnTouchDown accepts a new finger only at that value.
        /// </summary>
        private int trackedTouch = -1;

        public int TrackedTouch
        {
            get { return trackedTouch; }
        }

        public override void OnTouchDown(Vector3 touchPosition, int touchID)
        {
            if (isActive && isClickable && !isClicking)
            {
                if (trackedTouch == -1)
                {
                    trackedTouch = touchID;

                    isClicking = true;
                    isCheckHold = true;
                    currHoldTime = 0f;
                    startPos = touchPosition;
                    currPos = startPos;

                    // reset delta position
                    joystickDeltaPos = Vector2.zero;

                    DoTouchDownEvent();
                }
            }
        }

        public override void OnTouchUp(int touchID)
        {
            if (isActive)
            {
                if (touchID == trackedTouch)
                {
                    if (isClicking)
                    {
                        trackedTouch = -1;

                        isClicking = false;
                        // Release also clears isClickable. OnTouchDown requires it, so a new press
                        // is refused until it is set again.
                        isClickable = false;
                        isCheckHold = false;

                        DoTouchUpEvent();
                    }
                }
            }
        }

        public override void OnTouchOver(Vector3 touchPosition, int touchID)
        {
            if (isActive)
            {
                if (touchID == trackedTouch)
                {
                    if (isClicking)
                    {
                        // check delta
                        currPos = touchPosition;

                        // the current position can't exceed joystick's limit
                        if (Vector2.Distance(startPos, currPos) > joystickDeltaLimit)
                        {
                            // The origin is pulled toward the finger so the finger sits exactly 5
                            // units from it. For example, start (0,0) and finger (8,0) give dir
                            // (-8,0), a new start of (3,0) and a delta of (5,0).
                            Vector3 dir = (startPos - currPos);
                            Vector3 newDir = dir.normalized * joystickDeltaLimit;
                            startPos = currPos + newDir;
                        }

                        // The marker is placed from the delta of the previous move event, because
                        // the new delta is computed after this line.
                        simulateObject.transform.localPosition = joystickDeltaPos;

                        // calculate delta position
                        joystickDeltaPos = currPos - startPos;

                        DoTouchMoveEvent();
                    }
                }
            }
        }

        public override void OnTouchExit()
        {
            if (isActive)
            {
                if (isClicking)
                {
                    // Exit frees the finger and sends Exit only if a press was active, but it
                    // leaves isClickable unchanged.
                    trackedTouch = -1;
                    DoTouchExitEvent();
                }

                isClicking = false;
                isCheckHold = false;
            }
        }

        protected override void Update()
        {
            // check hold
            base.Update();
        }

        protected override void DoTouchDownEvent()
        {
            Messenger.Broadcast(eventName, this, ButtonState.Down);
        }

        protected override void DoTouchUpEvent()
        {
            Messenger.Broadcast(eventName, this, ButtonState.Up);
        }

        protected override void DoTouchMoveEvent()
        {
            Messenger.Broadcast(eventName, this, ButtonState.Moved);
        }

        protected override void DoTouchExitEvent()
        {
            Messenger.Broadcast(eventName, this, ButtonState.Exit);
        }

        protected override void DoTouchHoldEvent()
        {
            Messenger.Broadcast(eventName, this, ButtonState.Hold);
        }
    }
}

/*
 * Base touch logic for interactive UI objects, driven by calls from CanvasTouchHandler. It tracks
 * a press, tells a tap from a drag, fires a hold event after a held press, and blocks new presses
 * for a short cooldown after release. Subclasses respond by overriding the empty Do hooks. They
 * read startPos, currDeltaPos and deltaPos for pointer movement. Every entry point does nothing
 * while the object is inactive or out of position.
 */
using CyroNix.UI.Canvas;
using CyroNix.Utility;
using UnityEngine;

namespace CyroNix.UI
{
    public class TouchableObject : MonoBehaviour, ITouchable
    {
        [SerializeField]
        public int objectID;

        //is clicked
        protected bool isClicking = false;
        /// <summary>
        /// Stays true only while the press has neither moved too far nor left the object; a tap
        /// event is fired only if it is still true at release.
        /// </summary>
        protected bool isAsButton = false;

        public bool isActive = true;
        public bool isOutOfPosition = false;

        protected bool isClickable = true;
        protected float clickDelayTime = 0;
        /// <summary>
        /// After release, a new press waits until the accumulated frame time exceeds this. At 60
        /// fps that is two frames: about 0.017 s, then 0.033 s.
        /// </summary>
        protected const float clickCooldownTime = 0.02f;
        //HoldEvent
        protected float currHoldTime;
        public float CurrHoldTime { get { return currHoldTime; } }
        /// <summary>
        /// Seconds a press must be held without turning into a drag before DoTouchHoldEvent fires
        /// once.
        /// </summary>
        protected float holdTimeEvent = 3;
        protected bool isCheckHold = false;

        //position
        [HideInInspector]
        public Vector3 startPos;
        [HideInInspector]
        public Vector3 currPos;
        /// <summary>
        /// The pointer position from the last move. deltaPos is the change since the previous one,
        /// which scroll views add up.
        /// </summary>
        [HideInInspector]
        public Vector3 currDeltaPos;
        [HideInInspector]
        public Vector3 deltaPos;

        #region Touch methods

        public virtual void OnTouchDown(Vector3 touchPosition, int touchID)
        {
            // A press is ignored while one is already in progress, so a second finger does not
            // restart it.
            if (isActive && !isOutOfPosition && isClickable && !isClicking)
            {
                isClicking = true;
                isAsButton = true;

                isCheckHold = true;
                currHoldTime = 0;
                startPos = touchPosition;
                currPos = startPos;
                currDeltaPos = startPos;

                DoTouchDownEvent();
            }
        }

        public virtual void OnTouchUp(int touchID)
        {
            if (isActive && !isOutOfPosition && isClicking)
            {
                if (isAsButton)
                {
                    DoTouchUpAsButtonEvent();
                }
                isAsButton = false;
                isClicking = false;
                // Starts the cooldown that Update counts down.
                isClickable = false;
                isCheckHold = false;

                DoTouchUpEvent();
            }
        }

        public virtual void OnTouchOver(Vector3 touchPosition, int touchID)
        {
            if (isActive && !isOutOfPosition)
            {
                if (isClicking)
                {
                    // For example, moving from (100,100) to (130,100) gives a deltaPos of (30,0).
                    deltaPos = touchPosition - currDeltaPos;
                    currDeltaPos = touchPosition;
                    DoTouchMoveEvent();
                }
                if (isAsButton)
                {
                    currPos = touchPosition;
                    // More than 20 units from the press point turns the tap into a drag, and the
                    // hold timer stops too. In the example above, 30 > 20, so no tap event
                    // follows.
                    if (Vector3.Distance(startPos, currPos) > 20)
                    {
                        isAsButton = false;
                        isCheckHold = false;
                    }
                }
            }
        }

        public virtual void OnTouchEnter(int touchID)
        {
            if (isActive && !isOutOfPosition)
            {
                DoTouchEnterEvent();
            }
        }

        public virtual void OnTouchExit()
        {
            if (isActive && !isOutOfPosition)
            {
                // The exit event is sent only for a press in progress; an exit after release just
                // clears the already cleared flags.
                if (isClicking)
                {
                    DoTouchExitEvent();
                }

                isClicking = false;
                isAsButton = false;
                isCheckHold = false;
            }
        }



        #endregion

        #region Internal Methods

        protected virtual void Update()
        {
            if (isActive && !isOutOfPosition)
            {
                if (!isClickable)
                {
                    clickDelayTime += Time.deltaTime;
                    if (clickDelayTime > clickCooldownTime)
                    {
                        clickDelayTime = 0;
                        isClickable = true;
                    }
                }
                if (isCheckHold && isClicking)
                {
                    currHoldTime = currHoldTime + Time.deltaTime;
                    // Once the hold event fires, the hold check is switched off, so it fires only
                    // once per press.
                    if (currHoldTime >= holdTimeEvent)
                    {
                        isCheckHold = false;
                        currHoldTime = 0;
                        DoTouchHoldEvent();
                    }
                }
            }
        }

        #endregion

        protected virtual void DoTouchDownEvent() { }
        protected virtual void DoTouchUpEvent() { }
        protected virtual void DoTouchUpAsButtonEvent() { }
        protected virtual void DoTouchEnterEvent() { }
        protected virtual void DoTouchMoveEvent() { }
        protected virtual void DoTouchExitEvent() { }
        protected virtual void DoTouchHoldEvent() { }

        /// <summary>
        /// Only flips the flag. A press in progress keeps its state, and every handler simply
        /// ignores input until the object is activated again.
        /// </summary>
        public virtual void DeactivateObject()
        {
            isActive = false;
        }

        public virtual void ActivateObject()
        {
            isActive = true;
        }
    }
}

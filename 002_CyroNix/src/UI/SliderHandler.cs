/*
 * Moves a slider handle to follow the pointer inside fixed local bounds on the slider's canvas. It
 * also reports a normalized value for horizontal sliders and can broadcast up, move and exit
 * events under eventName. The handle follows the pointer only while this object holds a press,
 * which TouchableObject tracks.
 */
using CyroNix.UI.Canvas;
using CyroNix.Utility;
using UnityEngine;

namespace CyroNix.UI
{
    [RequireComponent(typeof(BoxCollider))]
    public class SliderHandler : TouchableObject
    {
        [SerializeField]
        private bool verticalSlide;
        [SerializeField]
        private bool horizontalSlide;

        [Header("")]
        [SerializeField]
        private CanvasComponent sliderHandlerCanvas;
        [SerializeField]
        private CanvasComponent handleCanvas;

        private Vector3 handlePosition;

        private Vector3 targetPosition;

        /// <summary>
        /// These bounds are in the slider canvas's local space, the same space as the handle's
        /// localPosition.
        /// </summary>
        [SerializeField]
        private float minYPos;
        [SerializeField]
        private float maxYPos;
        [SerializeField]
        private float minXPos;
        [SerializeField]
        private float maxXPos;

        private Camera uiCamera;

        [Header("Event Broadcast")]
        [SerializeField]
        protected bool broadcastUpEvent;
        [SerializeField]
        protected bool broadcastExitEvent;
        [SerializeField]
        protected bool broadcastMoveEvent;
        [SerializeField]
        protected string eventName = "ButtonEvent";

        /// <summary>
        /// Maps the handle's x between the bounds to a value from 0 to 1. For example, with bounds
        /// -2 and 2 and x at 1, the value is 0.75. A slider that is not horizontal always reports
        /// 0.
        /// </summary>
        public float SliderValue
        {
            get
            {
                if (horizontalSlide)
                {
                    return (handleCanvas.transform.localPosition.x - minXPos) / (maxXPos - minXPos);
                }
                else
                {
                    return 0;
                }
            }
        }

        public void Start()
        {
            // The camera comes from the canvas's camera handler, so that canvas must be set before
            // Start runs.
            uiCamera = sliderHandlerCanvas.cameraHandler.GetComponent<Camera>();
        }

        /// <summary>
        /// The inverse of SliderValue: with bounds -2 and 2, a value of 0.75 gives x = -2 + 4 ×
        /// 0.75 = 1. The value is used as given and is not clamped.
        /// </summary>
        public void SetSliderValue(float value)
        {
            handlePosition = handleCanvas.transform.localPosition;
            if (horizontalSlide)
            {
                handlePosition.x = minXPos + (maxXPos - minXPos) * value;
            }
            handleCanvas.transform.localPosition = handlePosition;
        }
        protected override void Update()
        {
            base.Update();
            if (isActive && isClicking)
            {

                handlePosition = handleCanvas.transform.localPosition;
                // currDeltaPos holds the latest pointer screen position. It is taken into world
                // space and then into the slider's local space, so it can be compared with the
                // bounds.
                Vector3 newHandlePosition = uiCamera.ScreenToWorldPoint(currDeltaPos);
                newHandlePosition = sliderHandlerCanvas.transform.InverseTransformPoint(newHandlePosition);

                // X and Y are taken from the pointer first, then each is restored if sliding on
                // its axis is off.
                targetPosition.x = newHandlePosition.x;
                targetPosition.y = newHandlePosition.y;
                if (horizontalSlide == false)
                {
                    targetPosition.x = handlePosition.x;
                }
                if (verticalSlide == false)
                {
                    targetPosition.y = handlePosition.y;
                }
                if (horizontalSlide)
                {
                    targetPosition.x = Mathf.Clamp(targetPosition.x, minXPos, maxXPos);
                }

                if (verticalSlide)
                {
                    targetPosition.y = Mathf.Clamp(targetPosition.y, minYPos, maxYPos);
                }
                handleCanvas.transform.localPosition = targetPosition;
            }
        }

        /// <summary>
        /// Each broadcast is gated by its own inspector flag, so a slider sends only the events it
        /// opts into.
        /// </summary>
        protected override void DoTouchUpEvent()
        {
            if (broadcastUpEvent)
            {
                Messenger.Broadcast(eventName, this, ButtonState.Up);
            }
        }
        protected override void DoTouchMoveEvent()
        {
            if (broadcastMoveEvent)
            {
                Messenger.Broadcast(eventName, this, ButtonState.Moved);
            }
        }
        protected override void DoTouchExitEvent()
        {
            if (broadcastExitEvent)
            {
                Messenger.Broadcast(eventName, this, ButtonState.Exit);
            }
        }
    }
}

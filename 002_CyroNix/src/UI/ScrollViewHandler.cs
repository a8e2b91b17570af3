/*
 * Drags a content object around inside a viewport while the pointer is held, then eases it back
 * within bounds after release. While dragging, the content may overshoot its bounds by overScroll
 * scaled by the canvas DPI. When the pointer is not pressing, SmoothDamp pulls the content to the
 * nearest in-bounds position. Movement uses deltaPos, which TouchableObject updates as the pointer
 * moves.
 */
using CyroNix.UI.Canvas;
using UnityEngine;

namespace CyroNix.UI
{
    [RequireComponent(typeof(BoxCollider))]
    public class ScrollViewHandler : TouchableObject
    {
        [Header("")]
        [SerializeField]
        private bool horizontalScroll;
        [Header("")]
        [SerializeField]
        private CanvasComponent scrollViewCanvas;
        /// <summary>
        /// The content that moves. Its start local position is the resting point, and the bounds
        /// are measured from it.
        /// </summary>
        [SerializeField]
        private CanvasComponent scrollViewComponent;

        [SerializeField]
        private bool verticalScroll = true;
        [SerializeField]
        private int scrollSpeed = 1;
        [SerializeField]
        private float overScroll = 150f;

        private Vector3 scrollViewPosition;
        private Vector3 startingScrollViewPosition;
        private Vector3 targetPosition;

        private float minYPos, maxYPos, minXPos, maxXPos;
        private Vector3 snapBackVelocity;


        /// <summary>
        /// Returns the content to its start position and drops any press in progress, so the next
        /// frame begins idle with nothing to snap back from.
        /// </summary>
        public void RefreshScrollView()
        {
            isClicking = false;
            isAsButton = false;
            isCheckHold = false;
            scrollViewComponent.transform.localPosition = startingScrollViewPosition;
            scrollViewPosition = scrollViewComponent.transform.localPosition;
            targetPosition = scrollViewComponent.transform.localPosition;
        }

        private void Reset()
        {
            scrollViewCanvas = gameObject.GetComponent<CanvasComponent>();
        }

        /// <summary>
        /// The start position must be captured here before any drag, because every bound is
        /// measured from it.
        /// </summary>
        private void Start()
        {
            startingScrollViewPosition = scrollViewComponent.transform.localPosition;
        }

        protected override void Update()
        {
            // Unlike ScrollViewButton, the base update runs even when the view is inactive.
            base.Update();
            if(isActive)
            {
                if (isClicking)
                {
                    scrollViewPosition = scrollViewComponent.transform.localPosition;
                    // Converts the pixel delta to a local offset. For example, a 30 px drag with
                    // speed 1, screen height 1080 and DPI 100 gives 30 / 10800 × 100 ≈ 0.28 units.
                    targetPosition = scrollViewPosition + (deltaPos * scrollSpeed / (Screen.height * 10) * scrollViewCanvas.DPI);
                    if(horizontalScroll == false)
                    {
                        targetPosition.x = scrollViewPosition.x;
                    }
                    if(verticalScroll == false)
                    {
                        targetPosition.y = scrollViewPosition.y;
                    }
                    if (horizontalScroll)
                    {
                        // Content moves left to reveal more. The far bound is at least the
                        // overscroll, so content smaller than the viewport still has a little
                        // give.
                        minXPos = startingScrollViewPosition.x - Mathf.Max(overScroll / scrollViewCanvas.DPI, (scrollViewComponent.size.x - scrollViewCanvas.size.x + overScroll) / scrollViewCanvas.DPI);
                        maxXPos = startingScrollViewPosition.x + overScroll / scrollViewCanvas.DPI;
                        targetPosition.x = Mathf.Clamp(targetPosition.x, minXPos, maxXPos);
                    }

                    if (verticalScroll)
                    {
                        minYPos = startingScrollViewPosition.y - overScroll / scrollViewCanvas.DPI;
                        // Vertical content moves up, so y grows toward the bottom of the list. For
                        // example, with content 1000 and viewport 400 in size, overScroll 150 and
                        // DPI 100, the limit is start + max(1.5, 7.5) = start + 7.5.
                        maxYPos = startingScrollViewPosition.y + Mathf.Max(overScroll / scrollViewCanvas.DPI, (scrollViewComponent.size.y - scrollViewCanvas.size.y + overScroll) / scrollViewCanvas.DPI);
                        targetPosition.y = Mathf.Clamp(targetPosition.y, minYPos, maxYPos);
                    }
                    scrollViewComponent.transform.localPosition = targetPosition;
                }
                else
                {
                    // The resting bounds drop the overscroll. In the example above, y is then
                    // clamped to the range from start to start + 6.
                    minXPos = startingScrollViewPosition.x - Mathf.Max(0, (scrollViewComponent.size.x - scrollViewCanvas.size.x) / scrollViewCanvas.DPI);
                    maxXPos = startingScrollViewPosition.x;
                    minYPos = startingScrollViewPosition.y;
                    maxYPos = startingScrollViewPosition.y + Mathf.Max(0, (scrollViewComponent.size.y - scrollViewCanvas.size.y) / scrollViewCanvas.DPI);

                    Vector3 snapBackTargetPosition = new Vector3(
                        Mathf.Clamp(scrollViewComponent.transform.localPosition.x, minXPos, maxXPos),
                        Mathf.Clamp(scrollViewComponent.transform.localPosition.y, minYPos, maxYPos),
                        scrollViewComponent.transform.localPosition.z);
                    // A 0.05 s smoothing time; snapBackVelocity carries the easing state from
                    // frame to frame.
                    scrollViewComponent.transform.localPosition = Vector3.SmoothDamp(scrollViewComponent.transform.localPosition, snapBackTargetPosition, ref snapBackVelocity, 0.05f);
                }
            }
        }
    }
}

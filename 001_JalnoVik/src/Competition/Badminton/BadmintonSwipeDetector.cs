/*
 * Measures a swipe between a begin and an end touch forwarded by BadmintonInputManager, using the
 * UI camera's world points. It broadcasts "PlayerSwipeHitEvent" with the stroke vector and a
 * distance value. A swipe left open for 0.5 seconds expires in Update and sends nothing.
 */
using CyroNix.Utility;
using UnityEngine;

namespace JalnoVik.Competition.Badminton
{
    public class BadmintonSwipeDetector : MonoBehaviour
    {
        [SerializeField]
        private Camera uiCam;
        public bool isSwiping;

        private Vector2 startPos;
        private Vector2 currentPos;
        private Vector3 hitDirection;
        private float hitDistance;

        private float currentSwipeDuration;
        private float swipeDurationLimit = 0.5f;

        private void OnMouseDown()
        {
            
        }

        private void OnMouseUp()
        {
            
        }

        private void OnMouseExit()
        {
            
        }

        private void Update()
        {
            if (isSwiping)
            {
                currentSwipeDuration += Time.deltaTime;
                if (currentSwipeDuration >= swipeDurationLimit)
                {
                    isSwiping = false;
                }
            }
        }

        public void OnTouchBegan(Touch _touch)
        {
            if (!isSwiping)
            {
                // The start is stored as a Vector2, so the world point's z is dropped.
                startPos = uiCam.ScreenToWorldPoint(_touch.position);
                currentSwipeDuration = 0f;

                isSwiping = true;
            }
        }

        public void OnTouchEnded(Touch _touch)
        {
            if (isSwiping)
            {
                isSwiping = false;

                currentPos = uiCam.ScreenToWorldPoint(_touch.position);
                CalculateDirection();
            }
        }

        private void CalculateDirection()
        {
            hitDirection = currentPos - startPos;

            hitDirection.x *= 0.7f;
            // The end is accepted only before the 0.5 second limit, so the duration lies in [0,
            // 0.5) and the distance in (0.5, 1.5]. For example, a 0.1 second swipe gives 1.3.
            hitDistance = 1.5f - (currentSwipeDuration / swipeDurationLimit);

            Messenger.Broadcast("PlayerSwipeHitEvent", hitDirection, hitDistance);
        }
    }
}

/*
 * Routes touches that land on the collider named "SwipeDetector" to BadmintonSwipeDetector. Each
 * touch's screen position becomes a UI-camera world point, and a ray is cast from it along +z.
 */
using UnityEngine;

namespace JalnoVik.Competition.Badminton
{
    public class BadmintonInputManager : MonoBehaviour
    {
        [SerializeField]
        private Camera uiCam;
        private RaycastHit hit;

        [SerializeField]
        private BadmintonPlayerJoystick playerJoystick;
        [SerializeField]
        private BadmintonSwipeDetector swipeDetector;

        private int joystickTouchId = -1;
        private int swipeTouchId = -1;

        private void Update()
        {
            if (Input.touchCount > 0)
            {
                foreach (Touch t in Input.touches)
                {
                    // swipe check
                    if (Physics.Raycast(uiCam.ScreenToWorldPoint(t.position), Vector3.forward, out hit))
                    {
                        // Only the object's name is compared, so any collider with that name takes
                        // the swipe.
                        if (hit.collider != null && hit.collider.name == "SwipeDetector")
                        {
                            CheckSwipeTouch(t);
                        }
                    }
                }
            }
        }

        private void CheckSwipeTouch(Touch _trackedTouch)
        {
            if (_trackedTouch.phase == TouchPhase.Began)
            {
                // Only one swipe runs at a time. The finger that starts it is remembered so that
                // only its end or cancel closes the swipe.
                if (swipeDetector.isSwiping == false)
                {
                    swipeTouchId = _trackedTouch.fingerId;
                    swipeDetector.OnTouchBegan(_trackedTouch);
                }
            }
            else if (_trackedTouch.phase == TouchPhase.Canceled || _trackedTouch.phase == TouchPhase.Ended)
            {
                // The end is forwarded only while the finger is still over the detector collider,
                // because the raycast above filters every phase.
                if (_trackedTouch.fingerId == swipeTouchId)
                {
                    swipeDetector.OnTouchEnded(_trackedTouch);
                }
            }
        }
    }
}

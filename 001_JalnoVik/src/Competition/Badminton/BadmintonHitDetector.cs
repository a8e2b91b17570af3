/*
 * Turns a quick tap on this object's collider into a world-space target broadcast as
 * "PlayerTapHitEvent", which BadmintonPlayer uses to start a swing. Each frame it raycasts every
 * touch except the finger the joystick tracks. A press that begins on the collider and ends on it
 * within 0.5 seconds sends the hit point. A single isPressed flag is shared by all fingers, so a
 * second Began is ignored while one press is open.
 */
using CyroNix.Utility;
using UnityEngine;

namespace JalnoVik.Competition.Badminton
{
    public class BadmintonHitDetector : MonoBehaviour
    {
        [SerializeField]
        private Camera cam;
        [SerializeField]
        private BadmintonPlayerJoystick playerJoystick;

        private bool isPressed;
        private float currentPressDuration;
        private float pressDurationLimit = 0.5f;

        private float rayDistance;
        [SerializeField]
        private LayerMask layerMask;

        public Vector3 hitTarget;

        private bool isDebugRayActive;
        private Vector3 debugRayStart;
        private Vector3 debugRayStop;

        private void Start()
        {
            // The far clip plane is used as the ray length, so the ray reaches anything the camera
            // renders.
            rayDistance = cam.farClipPlane;
        }

        private void Update()
        {
            if (Input.touchCount > 0)
            {
                for (int i = 0; i < Input.touchCount; i++)
                {
                    // if it's not joystick
                    if (Input.GetTouch(i).fingerId != playerJoystick.TrackedTouch)
                    {
                        Ray ray = cam.ScreenPointToRay(Input.GetTouch(i).position);
                        RaycastHit[] hits = Physics.RaycastAll(ray, rayDistance, layerMask.value);
                        if (hits.Length > 0)
                        {
                            for (int j = 0; j < hits.Length; j++)
                            {
                                // RaycastAll returns every collider on the masked layers along the
                                // ray. Only hits on this object are handled.
                                if (hits[j].collider.gameObject == gameObject)
                                {
                                    // on tap down
                                    if (Input.touches[i].phase == TouchPhase.Began)
                                    {
                                        if (!isPressed)
                                        {
                                            currentPressDuration = 0f;
                                            isPressed = true;
                                        }
                                    }

                                    // on tap up
                                    else if (Input.touches[i].phase == TouchPhase.Ended)
                                    {
                                        if (isPressed)
                                        {
                                            isPressed = false;
                                            // The point where the ray meets this collider becomes
                                            // the target. It is in world space, so the receiver
                                            // converts it.
                                            hitTarget = hits[j].point;

                                            Messenger.Broadcast("PlayerTapHitEvent", hitTarget);

                                            debugRayStart = ray.origin;
                                            Debug.DrawLine(debugRayStart, hitTarget, Color.red, 5f);
                                        }
                                    }

                                    // on tap exit
                                    else if (Input.touches[i].phase == TouchPhase.Canceled)
                                    {
                                        if (isPressed)
                                        {
                                            isPressed = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // if pressed for more than a while, automatically un-press
            if (isPressed)
            {
                // An open press expires after 0.5 seconds, so a long hold or slow drag ending on
                // the collider sends nothing.
                currentPressDuration += Time.deltaTime;
                if (currentPressDuration >= pressDurationLimit)
                {
                    isPressed = false;
                }
            }
        }
    }
}

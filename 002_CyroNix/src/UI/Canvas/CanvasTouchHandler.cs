/*
 * Turns each frame's touches, or the left mouse button when no touches exist, into calls on
 * ITouchable components hit by physics rays from the camera on this object. Update clears the
 * current-frame list and calls HandleTouch once per touch. HandleTouch raycasts and dispatches
 * down, up, cancel, enter or over according to the phase, recording which objects are still under
 * a pointer. Update then sends OnTouchExit to objects seen last frame but not this one, and copies
 * the current list into the last-frame list for the next frame.
 */
using CyroNix.UI.Canvas;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CyroNix.UI.Canvas
{
    public class CanvasTouchHandler : MonoBehaviour
    {
        /// <summary>
        /// Reset fills this with the object's own layer, and only colliders on these layers are
        /// raycast.
        /// </summary>
        [SerializeField]
        private LayerMask layerMask;
        /// <summary>
        /// Taken from a Camera on this same object. Awake fetches it if Reset never ran, and
        /// rayDistance copies its far clip plane so rays reach everything the camera can draw.
        /// </summary>
        private Camera uiCamera;
        private float rayDistance;

        /// <summary>
        /// Scratch field reused for each hit inside HandleTouch; its value means nothing between
        /// calls.
        /// </summary>
        private ITouchable touchObject;

        /// <summary>
        /// Objects that received down, over or enter this frame. At the end of Update this list is
        /// copied into lastTouchedGameObject, which HandleTouch uses to tell an enter from an over.
        /// Ended and canceled touches are not added here, so their objects count as left.
        /// </summary>
        private List<ITouchable> currTouchedGameObject = new List<ITouchable>();
        private List<ITouchable> lastTouchedGameObject = new List<ITouchable>();

        private void Reset()
        {
            layerMask = LayerMask.GetMask(LayerMask.LayerToName(gameObject.layer));
            uiCamera = GetComponent<Camera>();
            rayDistance = uiCamera.farClipPlane;
        }

        void Awake()
        {
            currTouchedGameObject = new List<ITouchable>();
            lastTouchedGameObject = new List<ITouchable>();
            if (uiCamera == null)
            {
                uiCamera = GetComponent<Camera>();
            }
            rayDistance = uiCamera.farClipPlane;
        }

        // Update is called once per frame
        void Update()
        {
            if (currTouchedGameObject.Count != 0)
            {
                currTouchedGameObject.Clear();
            }
            if (Input.touchCount > 0)
            {
                for (int i = 0; i < Input.touchCount; i++)
                {
                    HandleTouch(Input.GetTouch(i).position, Input.GetTouch(i).phase, Input.GetTouch(i).fingerId);
                }
            }
            // The mouse is read only when there are no touches. On the press frame both the down
            // check and the held check pass, so the object gets OnTouchDown and then OnTouchEnter
            // in the same frame.
            if (Input.touchCount == 0)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    HandleTouch(Input.mousePosition, TouchPhase.Began, -1);
                }
                if (Input.GetMouseButton(0))
                {
                    HandleTouch(Input.mousePosition, TouchPhase.Moved, -1);
                }
                if (Input.GetMouseButtonUp(0))
                {
                    HandleTouch(Input.mousePosition, TouchPhase.Ended, -1);
                }
            }


            // Anything touched last frame but missing now gets OnTouchExit. On a release frame the
            // object got OnTouchUp but was not re-added, so it also gets OnTouchExit straight
            // after.
            foreach (ITouchable lastClicked in lastTouchedGameObject)
            {
                if (!currTouchedGameObject.Contains(lastClicked))
                {
                    lastClicked.OnTouchExit();
                }
            }
            lastTouchedGameObject.Clear();
            lastTouchedGameObject.AddRange(currTouchedGameObject);
        }

        /// <summary>
        /// touchID is the finger id, or -1 for the mouse.
        /// </summary>
        void HandleTouch(Vector3 touchPosition, TouchPhase touchPhase, int touchID)
        {
            Ray ray = uiCamera.ScreenPointToRay(touchPosition);
            // Every hit that carries an ITouchable gets the event, not only the nearest one, so
            // stacked touchables all respond.
            RaycastHit[] hits = Physics.RaycastAll(ray, rayDistance, layerMask.value);
            if (hits.Length != 0)
            {
                for (int i = 0; i < hits.Length; i++)
                {
                    touchObject = hits[i].transform.gameObject.GetComponent<ITouchable>();
                    if (touchObject != null)
                    {
                        if (touchPhase == TouchPhase.Began)
                        {
                            touchObject.OnTouchDown(touchPosition, touchID);
                            currTouchedGameObject.Add(touchObject);
                        }
                        else if (touchPhase == TouchPhase.Ended)
                        {
                            touchObject.OnTouchUp(touchID);
                        }
                        else if (touchPhase == TouchPhase.Canceled)
                        {
                            touchObject.OnTouchExit();
                        }
                        else if (touchPhase == TouchPhase.Stationary || touchPhase == TouchPhase.Moved)
                        {
                            // If the object was seen last frame, the pointer stayed on it and it
                            // gets an over; otherwise it has just arrived and gets an enter.
                            // Either way it is kept for the next frame.
                            if (lastTouchedGameObject.Contains(touchObject))
                            {
                                touchObject.OnTouchOver(touchPosition, touchID);
                                currTouchedGameObject.Add(touchObject);
                            }
                            else
                            {
                                touchObject.OnTouchEnter(touchID);
                                currTouchedGameObject.Add(touchObject);
                            }
                        }
                    }
                }
            }
        }
    }
}

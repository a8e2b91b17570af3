// Stand-in for the Unity engine: the OnMouse messages (OnMouseDown, OnMouseUp, OnMouseUpAsButton,
// OnMouseDrag, OnMouseEnter, OnMouseOver, OnMouseExit), sent once per frame before Update as Unity
// does. The object under the mouse is the nearest collider hit by Camera.ScreenPointToRay through
// Input.mousePosition, trying the enabled cameras from the highest depth down (each with its
// culling mask, Ignore Raycast excluded); the messages go to the scripts on the hit collider's
// GameObject (or on its Rigidbody's). OnMouseDown goes to the object under the mouse when the left
// button goes down; OnMouseDrag to it each frame while the button is held; OnMouseUp to it when the
// button comes up, plus OnMouseUpAsButton if the mouse is still over it. As in Unity, disabled
// scripts get them too. Nothing is raycast while no live script has an OnMouse message, and while
// none has OnMouseEnter, OnMouseOver or OnMouseExit only when the button goes down or up.
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class MouseEvents
    {
        private static GameObject hovered;
        private static GameObject pressed;

        internal static void Clear()
        {
            hovered = null;
            pressed = null;
        }

        internal static void Step()
        {
            bool hoverListener;
            if (!AnyListener(out hoverListener))
            {
                hovered = null;
                pressed = null;
                return;
            }
            GameObject current = hoverListener || Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0) ? ObjectUnderMouse() : null;

            if (!ReferenceEquals(current, hovered))
            {
                if (Alive(hovered)) Send(hovered, t => t.OnMouseExit);
                hovered = current;
                if (Alive(current)) Send(current, t => t.OnMouseEnter);
            }
            if (Alive(current)) Send(current, t => t.OnMouseOver);

            if (Input.GetMouseButtonDown(0))
            {
                pressed = current;
                if (Alive(pressed)) Send(pressed, t => t.OnMouseDown);
            }
            else if (Input.GetMouseButton(0))
            {
                if (Alive(pressed)) Send(pressed, t => t.OnMouseDrag);
            }
            if (Input.GetMouseButtonUp(0))
            {
                GameObject released = pressed;
                pressed = null;
                if (Alive(released))
                {
                    Send(released, t => t.OnMouseUp);
                    if (ReferenceEquals(released, current) && Alive(released)) Send(released, t => t.OnMouseUpAsButton);
                }
            }
        }

        private static bool Alive(GameObject go)
        {
            return !ReferenceEquals(go, null) && !go.isDestroyed && go.activeInHierarchy;
        }

        private static bool AnyListener(out bool hoverListener)
        {
            bool any = false;
            hoverListener = false;
            foreach (MonoBehaviour b in Engine.behaviours)
            {
                if (b.isDestroyed || b.messages == null || !b.messages.HasMouseMessages) continue;
                any = true;
                if (b.messages.OnMouseEnter != null || b.messages.OnMouseOver != null || b.messages.OnMouseExit != null)
                {
                    hoverListener = true;
                    return true;
                }
            }
            return any;
        }

        private static GameObject ObjectUnderMouse()
        {
            List<Camera> cameras = new List<Camera>();
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (go.isAsset || !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    Camera camera = c as Camera;
                    if (camera != null && !camera.isDestroyed && camera.enabled) cameras.Add(camera);
                }
            }
            // Stable sort: highest depth first, ties in creation order.
            List<Camera> ordered = new List<Camera>();
            foreach (Camera camera in cameras)
            {
                int at = 0;
                while (at < ordered.Count && ordered[at].depth >= camera.depth) at++;
                ordered.Insert(at, camera);
            }
            Vector3 mouse = Input.mousePosition;
            List<KeyValuePair<Collider, Bounds>> colliders = Physics.LiveColliders();
            foreach (Camera camera in ordered)
            {
                Ray ray = camera.ScreenPointToRay(mouse);
                RaycastHit[] hits = Physics.RaycastAll(ray, camera.farClipPlane, camera.cullingMask & Physics.DefaultRaycastLayers, colliders);
                if (hits.Length == 0) continue;
                Collider collider = hits[0].collider;
                Rigidbody body = collider.attachedRigidbody;
                return body != null ? body.gameObject : collider.gameObject;
            }
            return null;
        }

        private static void Send(GameObject go, System.Func<MessageTable, System.Reflection.MethodInfo> pick)
        {
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.isDestroyed || !go.activeInHierarchy || mb.messages == null) continue;
                Engine.Send(mb, pick(mb.messages));
            }
        }
    }
}

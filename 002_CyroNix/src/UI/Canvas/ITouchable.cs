using UnityEngine;

namespace CyroNix.UI.Canvas
{
    /// <summary>
    /// Receives the touches that CanvasTouchHandler finds under a finger or the mouse.
    /// </summary>
    public interface ITouchable
    {
        void OnTouchDown(Vector3 touchPosition, int touchID);
        void OnTouchUp(int touchID);
        void OnTouchOver(Vector3 touchPosition, int touchID);
        void OnTouchEnter(int touchID);
        void OnTouchExit();
    }
}

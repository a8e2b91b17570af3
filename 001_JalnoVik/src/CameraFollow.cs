/*
 * Each frame, moves the camera smoothSpeed of the way toward target plus offset. When no target is
 * set, checkTarget, which BoatController calls, finds the Kayak-Model object.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public BoatController boatController;
    public Transform target;
    public Vector3 offset;
    public float smoothSpeed;

    private void Update()
    {
        Begin();
    }

    public void setTarget(bool enabled = false)
    {
        var isEnabled = true;

        if (!enabled)
            target = null;
        else if (enabled == isEnabled)
            target = GameObject.Find("Kayak-Model").gameObject.transform;
    }

    public void checkTarget()
    {
        if (target == null)
            setTarget(true);
    }

    private void Begin()
    {
        // Needs target to be set. Example: smoothSpeed 0.1 with a 10-unit gap moves the camera 1
        // unit this frame.
        Vector3 desired = target.position + offset;
        Vector3 smoothPos = Vector3.Lerp(transform.position, desired, smoothSpeed);
        transform.position = smoothPos;
    }
}

// Stand-in for the Vuforia Engine SDK: VuforiaBehaviour, the component that runs the camera in a
// scene. Its only use here is `enabled` (inherited). Destroying it stops the camera, which forgets
// the frame formats asked for with CameraDevice.SetFrameFormat (a restarted camera needs them
// again, as in Vuforia).
using UnityEngine;

namespace Vuforia
{
    public class VuforiaBehaviour : MonoBehaviour
    {
        private void OnDestroy()
        {
            CameraDevice.Instance.Stop();
        }
    }
}

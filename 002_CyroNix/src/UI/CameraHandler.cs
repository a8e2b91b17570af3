/*
 * Fits the attached Camera to a target resolution every frame, in edit mode as well as play mode.
 * An orthographic camera gets a size of targetResolution.y / (2 * DPI), blended between keeping
 * the height and keeping the width by matchHeight, then divided by scale. A perspective camera
 * gets a vertical field of view rescaled so its horizontal extent matches the target aspect. Start
 * picks matchHeight from the screen's shape.
 */
using UnityEngine;

namespace CyroNix.UI
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Camera))]
    public class CameraHandler : MonoBehaviour
    {
        private new Camera camera;

        private float targetAspectRatio, orthograpicCameraSize;

        [SerializeField]
        private Vector2 targetResolution = new Vector2(1920f, 1080f);

        [SerializeField]
        [Range(0f , 1f)]
        private float matchHeight = 1f;

        [SerializeField]
        public int DPI = 100;

        [SerializeField]
        public float scale = 1f;

        [SerializeField]
        public float fieldOfView = 60f;

        [SerializeField]
        public float cameraDistance = 5f;

        [SerializeField]
        public bool isCameraOrthograpic = true;

        private void Start()
        {
            // Example: 2560x1080 gives 2.37, so height is kept (1); 1440x1080 gives 1.33, so width
            // is kept (0).
            if (((float)Screen.width / (float)Screen.height) > 1.777778f)
            {
                matchHeight = 1f;
            }
            else
            {
                matchHeight = 0f;
            }
        }

        private void Reset()
        {
            camera = GetComponent<Camera>();
            targetResolution = new Vector2(1920f, 1080f);
            fieldOfView = 60f;
            scale = 1f;
            isCameraOrthograpic = camera.orthographic;
        }

        public void Update()
        {
            if (camera == null)
            {
                camera = GetComponent<Camera>();
            }

            if (camera != null)
            {
                UpdateCameraProperty();
            }
        }

        private void UpdateCameraProperty()
        {
            targetAspectRatio = targetResolution.x / targetResolution.y;
            // The float numerator makes this float division: 1080 / (2 * 100) = 5.4.
            orthograpicCameraSize = targetResolution.y / (2 * DPI);
            isCameraOrthograpic = camera.orthographic;

            if (isCameraOrthograpic)
            {
                if (orthograpicCameraSize > 0f)
                {
                    // Example: with matchHeight 0, target aspect 1.778, camera aspect 1.333 and
                    // scale 1, the result is 1.333 * 5.4 = 7.2. With scale 2 it is 3.6.
                    camera.orthographicSize = ((matchHeight * orthograpicCameraSize) + (1f - matchHeight) * ((targetAspectRatio / camera.aspect) * orthograpicCameraSize)) / scale;
                }
            }
            else
            {
                // Works from the fixed fieldOfView field rather than camera.fieldOfView, so
                // repeated frames do not compound. Half the angle goes to radians, its tangent is
                // scaled by target/camera aspect, and the result is turned back to degrees and
                // doubled. Equal aspects leave 60 unchanged, and a narrower screen gives a wider
                // angle.
                camera.fieldOfView = Mathf.Atan(targetAspectRatio / camera.aspect * Mathf.Tan((fieldOfView / 2f) * Mathf.PI / 180f)) * 180f / Mathf.PI * 2;
            }
        }
    }
}

/*
 * Keeps a frame glued to the camera and publishes nine reference points for top-level
 * CanvasComponents. Each frame it projects the screen corners, edge midpoints and centre to
 * cameraDistance in front of the camera. It stores them in Anchors in this transform's local
 * space, then moves itself to the screen centre at that distance and copies the camera's rotation.
 * Everything runs in edit mode too.
 */
using UnityEngine;

namespace CyroNix.UI.Canvas
{
    [ExecuteInEditMode]
    public class CanvasHandler : MonoBehaviour
    {
        private new Camera camera;
        /// <summary>
        /// Indexed by AnchorPoint. The points are computed before this frame's move, so they use
        /// the pose from the end of the previous frame.
        /// </summary>
        public Vector3[] Anchors = new Vector3[9];

        private CameraHandler cameraManager;
        private float distance;

        private void OnEnable()
        {
            Reset();
        }

        private void Reset()
        {
            // References are set on Reset and OnEnable; without them Update does nothing.
            camera = GetComponentInParent<Camera>();
            cameraManager = GetComponentInParent<CameraHandler>();
        }

        private void Update()
        {
            if (camera != null)
            {
                // Expects a CameraHandler in the parents whenever a Camera was found, because it
                // is read here without a check.
                distance = cameraManager.cameraDistance;
                // The z of each screen point is the distance in front of the camera. Example: at
                // 1920x1080, the top-left corner is screen (0, 1080) at that depth.
                Anchors[(int)AnchorPoint.TopLeftCorner] = transform.InverseTransformPoint(camera.ScreenToWorldPoint(new Vector3(0f, camera.pixelHeight, distance)));
                Anchors[(int)AnchorPoint.TopCenter] = transform.InverseTransformPoint(camera.ScreenToWorldPoint(new Vector3(camera.pixelWidth / 2f, camera.pixelHeight, distance)));
                Anchors[(int)AnchorPoint.TopRightCorner] = transform.InverseTransformPoint(camera.ScreenToWorldPoint(new Vector3(camera.pixelWidth, camera.pixelHeight, distance)));

                Anchors[(int)AnchorPoint.MiddleLeft] = transform.InverseTransformPoint(camera.ScreenToWorldPoint(new Vector3(0f, camera.pixelHeight / 2f, distance)));
                Anchors[(int)AnchorPoint.MiddleCenter] = transform.InverseTransformPoint(camera.ScreenToWorldPoint(new Vector3(camera.pixelWidth / 2f, camera.pixelHeight / 2f, distance)));
                Anchors[(int)AnchorPoint.MiddleRight] = transform.InverseTransformPoint(camera.ScreenToWorldPoint(new Vector3(camera.pixelWidth, camera.pixelHeight / 2f, distance)));

                Anchors[(int)AnchorPoint.BottomLeftCorner] = transform.InverseTransformPoint(camera.ScreenToWorldPoint(new Vector3(0f, 0f, distance)));
                Anchors[(int)AnchorPoint.BottomCenter] = transform.InverseTransformPoint(camera.ScreenToWorldPoint(new Vector3(camera.pixelWidth / 2f, 0f, distance)));
                Anchors[(int)AnchorPoint.BottomRightCorner] = transform.InverseTransformPoint(camera.ScreenToWorldPoint(new Vector3(camera.pixelWidth, 0f, distance)));

                // The frame is moved last, after all anchors have been read relative to its old
                // pose.
                transform.position = camera.ScreenToWorldPoint(new Vector3(camera.pixelWidth / 2f, camera.pixelHeight / 2f, distance));
                transform.rotation = camera.transform.rotation;
            }
        }

        private void OnDrawGizmos()
        {
        }
    }
}

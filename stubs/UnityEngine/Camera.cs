// Stand-in for the Unity engine: Camera as a data holder. Screen and world points are mapped with a
// simple orthographic projection around the camera's position and orientation: the screen
// (Screen.width x Screen.height pixels) covers 2*orthographicSize world units in height, and a
// screen point's z is the distance along the camera's forward axis.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField]
        private bool m_Orthographic;
        [SerializeField]
        private float m_OrthographicSize = 5f;
        [SerializeField]
        private float m_FieldOfView = 60f;
        [SerializeField]
        private float m_NearClipPlane = 0.3f;
        [SerializeField]
        private float m_FarClipPlane = 1000f;
        [SerializeField]
        private float m_Aspect = -1f;
        [SerializeField]
        private int m_CullingMask = -1;
        [SerializeField]
        private float m_Depth;

        /// <summary>The first enabled camera tagged "MainCamera", else the first enabled
        /// camera.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (GameObject go in Engine.AllGameObjects())
                {
                    if (!go.activeInHierarchy) continue;
                    foreach (Component c in go.components)
                    {
                        Camera camera = c as Camera;
                        if (camera == null || camera.isDestroyed || !camera.enabled) continue;
                        if (go.CompareTag("MainCamera")) return camera;
                        if (first == null) first = camera;
                    }
                }
                return first;
            }
        }

        public bool orthographic
        {
            get { return m_Orthographic; }
            set { m_Orthographic = value; }
        }

        public float orthographicSize
        {
            get { return m_OrthographicSize; }
            set { m_OrthographicSize = value; }
        }

        public float fieldOfView
        {
            get { return m_FieldOfView; }
            set { m_FieldOfView = value; }
        }

        public float farClipPlane
        {
            get { return m_FarClipPlane; }
            set { m_FarClipPlane = value; }
        }

        public float aspect
        {
            get { return m_Aspect > 0f ? m_Aspect : (float)pixelWidth / pixelHeight; }
            set { m_Aspect = value; }
        }

        /// <summary>The layers the camera sees (and mouse messages pick on); all by default.</summary>
        public int cullingMask
        {
            get { return m_CullingMask; }
            set { m_CullingMask = value; }
        }

        /// <summary>Drawing order; the highest depth gets mouse messages first.</summary>
        public float depth
        {
            get { return m_Depth; }
            set { m_Depth = value; }
        }

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = m_OrthographicSize;
            float halfWidth = halfHeight * aspect;
            float x = (position.x / pixelWidth * 2f - 1f) * halfWidth;
            float y = (position.y / pixelHeight * 2f - 1f) * halfHeight;
            Transform t = transform;
            return t.position + t.right * x + t.up * y + t.forward * position.z;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float halfHeight = m_OrthographicSize;
            float halfWidth = halfHeight * aspect;
            Transform t = transform;
            Vector3 d = position - t.position;
            float x = Vector3.Dot(d, t.right);
            float y = Vector3.Dot(d, t.up);
            float z = Vector3.Dot(d, t.forward);
            return new Vector3((x / halfWidth + 1f) * 0.5f * pixelWidth, (y / halfHeight + 1f) * 0.5f * pixelHeight, z);
        }

        /// <summary>A ray from the screen point on the near plane along the camera's forward
        /// axis.</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(pos.x, pos.y, m_NearClipPlane)), transform.forward);
        }
    }
}

// Stand-in for the Unity engine: LineRenderer and TrailRenderer as data holders (nothing is drawn):
// the line's points, widths and colours are kept as set; a trail keeps its colours and width, and
// Clear empties its (never recorded) points.
using System;

namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        [SerializeField]
        private Vector3[] m_Positions = new Vector3[0];
        [SerializeField]
        private float m_StartWidth = 1f;
        [SerializeField]
        private float m_EndWidth = 1f;
        [SerializeField]
        private Color m_StartColor = Color.white;
        [SerializeField]
        private Color m_EndColor = Color.white;
        [SerializeField]
        private bool m_UseWorldSpace = true;

        /// <summary>Number of points; growing adds points at the origin, shrinking drops the last
        /// ones.</summary>
        public int positionCount
        {
            get { return m_Positions.Length; }
            set
            {
                int n = Math.Max(0, value);
                Vector3[] resized = new Vector3[n];
                Array.Copy(m_Positions, resized, Math.Min(n, m_Positions.Length));
                m_Positions = resized;
            }
        }

        /// <summary>The old form of positionCount.</summary>
        public void SetVertexCount(int count)
        {
            positionCount = count;
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            m_Positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= m_Positions.Length) return Vector3.zero;
            return m_Positions[index];
        }

        public void SetPositions(Vector3[] positions)
        {
            if (positions == null) throw new ArgumentNullException("positions");
            int n = Math.Min(positions.Length, m_Positions.Length);
            Array.Copy(positions, m_Positions, n);
        }

        public int GetPositions(Vector3[] positions)
        {
            if (positions == null) throw new ArgumentNullException("positions");
            int n = Math.Min(positions.Length, m_Positions.Length);
            Array.Copy(m_Positions, positions, n);
            return n;
        }

        public float startWidth
        {
            get { return m_StartWidth; }
            set { m_StartWidth = value; }
        }

        public float endWidth
        {
            get { return m_EndWidth; }
            set { m_EndWidth = value; }
        }

        public Color startColor
        {
            get { return m_StartColor; }
            set { m_StartColor = value; }
        }

        public Color endColor
        {
            get { return m_EndColor; }
            set { m_EndColor = value; }
        }

        public bool useWorldSpace
        {
            get { return m_UseWorldSpace; }
            set { m_UseWorldSpace = value; }
        }
    }

    public class TrailRenderer : Renderer
    {
        [SerializeField]
        private float m_Time = 5f;
        [SerializeField]
        private float m_StartWidth = 1f;
        [SerializeField]
        private float m_EndWidth = 1f;
        [SerializeField]
        private Color m_StartColor = Color.white;
        [SerializeField]
        private Color m_EndColor = Color.white;

        /// <summary>Seconds a trail point lives.</summary>
        public float time
        {
            get { return m_Time; }
            set { m_Time = value; }
        }

        public float startWidth
        {
            get { return m_StartWidth; }
            set { m_StartWidth = value; }
        }

        public float endWidth
        {
            get { return m_EndWidth; }
            set { m_EndWidth = value; }
        }

        public Color startColor
        {
            get { return m_StartColor; }
            set { m_StartColor = value; }
        }

        public Color endColor
        {
            get { return m_EndColor; }
            set { m_EndColor = value; }
        }

        /// <summary>No points are recorded, so there are always none.</summary>
        public int positionCount { get { return 0; } }

        public void Clear()
        {
        }
    }
}

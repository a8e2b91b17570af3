// Stand-in for the Unity engine: LineRenderer and TrailRenderer as data holders (nothing is drawn):
// the line's points are kept as set; a trail keeps its colours, and Clear empties its (never
// recorded) points.
using System;

namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        [SerializeField]
        private Vector3[] m_Positions = new Vector3[0];

        /// <summary>Sets the number of points; growing adds points at the origin, shrinking drops
        /// the last ones.</summary>
        public void SetVertexCount(int count)
        {
            int n = Math.Max(0, count);
            Vector3[] resized = new Vector3[n];
            Array.Copy(m_Positions, resized, Math.Min(n, m_Positions.Length));
            m_Positions = resized;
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
    }

    public class TrailRenderer : Renderer
    {
        [SerializeField]
        private Color m_StartColor = Color.white;
        [SerializeField]
        private Color m_EndColor = Color.white;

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

        public void Clear()
        {
        }
    }
}

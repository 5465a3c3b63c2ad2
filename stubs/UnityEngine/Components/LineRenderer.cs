// Stand-in for UnityEngine's LineRenderer (engine not available here): its points and widths, nothing drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps a per-instance list of line points, copied when the component turns out to be an
    /// Instantiate copy; widthMultiplier is only stored, while Unity scales the drawn line's width
    /// by it.
    /// </summary>
    public class LineRenderer : Renderer
    {
        private int m_StateOwner;
        private List<Vector3> m_Positions;
        private float m_WidthMultiplier = 1f;

        private List<Vector3> Positions()
        {
            if (m_StateOwner != GetInstanceID())
            {
                // First use (two points at the origin, as a new line has), or a copy by Instantiate.
                m_StateOwner = GetInstanceID();
                m_Positions = m_Positions != null
                    ? new List<Vector3>(m_Positions)
                    : new List<Vector3> { Vector3.zero, Vector3.zero };
            }
            return m_Positions;
        }

        public int positionCount
        {
            get { return Positions().Count; }
            set
            {
                List<Vector3> p = Positions();
                int n = value < 0 ? 0 : value;
                while (p.Count < n)
                {
                    p.Add(Vector3.zero);
                }
                if (p.Count > n)
                {
                    p.RemoveRange(n, p.Count - n);
                }
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            List<Vector3> p = Positions();
            if (index < 0 || index >= p.Count)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            p[index] = position;
        }

        public float widthMultiplier
        {
            get { return m_WidthMultiplier; }
            set { m_WidthMultiplier = value; }
        }
    }
}

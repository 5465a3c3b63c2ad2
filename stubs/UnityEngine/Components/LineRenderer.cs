// Stand-in for UnityEngine's LineRenderer (engine not available here): its points and widths, nothing drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        private int m_StateOwner;
        private List<Vector3> m_Positions;
        private float m_WidthMultiplier = 1f;
        private float m_StartWidth = 1f;
        private float m_EndWidth = 1f;
        private Color m_StartColor = Color.white;
        private Color m_EndColor = Color.white;
        private bool m_UseWorldSpace = true;
        private bool m_Loop;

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

        public int numPositions
        {
            get { return positionCount; }
            set { positionCount = value; }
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

        public Vector3 GetPosition(int index)
        {
            List<Vector3> p = Positions();
            if (index < 0 || index >= p.Count)
            {
                Debug.LogError("LineRenderer.GetPosition index out of bounds!");
                return Vector3.zero;
            }
            return p[index];
        }

        public void SetPositions(Vector3[] positions)
        {
            List<Vector3> p = Positions();
            for (int i = 0; i < positions.Length && i < p.Count; i++)
            {
                p[i] = positions[i];
            }
        }

        public int GetPositions(Vector3[] positions)
        {
            List<Vector3> p = Positions();
            int n = Mathf.Min(p.Count, positions.Length);
            for (int i = 0; i < n; i++)
            {
                positions[i] = p[i];
            }
            return n;
        }

        public float widthMultiplier
        {
            get { return m_WidthMultiplier; }
            set { m_WidthMultiplier = value; }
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

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }
    }
}

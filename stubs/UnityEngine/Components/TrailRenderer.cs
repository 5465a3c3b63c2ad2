// Stand-in for UnityEngine's TrailRenderer (engine not available here): trail settings, nothing drawn.
namespace UnityEngine
{
    // No trail points are recorded; Clear counts the calls (clearCount, not Unity API).
    public class TrailRenderer : Renderer
    {
        private float m_Time = 5f;
        private float m_WidthMultiplier = 1f;
        private float m_StartWidth = 1f;
        private float m_EndWidth = 1f;
        private bool m_Emitting = true;

        public float time
        {
            get { return m_Time; }
            set { m_Time = value; }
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

        public bool emitting
        {
            get { return m_Emitting; }
            set { m_Emitting = value; }
        }

        public int positionCount
        {
            get { return 0; }
        }

        // Not Unity API: how many times Clear was called.
        public int clearCount { get; private set; }

        public void Clear()
        {
            clearCount++;
        }
    }
}

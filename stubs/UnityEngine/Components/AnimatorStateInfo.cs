// Stand-in for UnityEngine's AnimatorStateInfo (engine not available here).
namespace UnityEngine
{
    // A snapshot of an Animator's current state, taken by GetCurrentAnimatorStateInfo.
    public struct AnimatorStateInfo
    {
        private readonly string m_Name;
        private readonly string m_Tag;
        private readonly float m_Length;
        private readonly float m_NormalizedTime;
        private readonly float m_Speed;
        private readonly bool m_Loop;

        internal AnimatorStateInfo(string name, string tag, float length, float normalizedTime, float speed, bool loop)
        {
            m_Name = name ?? "";
            m_Tag = tag ?? "";
            m_Length = length;
            m_NormalizedTime = normalizedTime;
            m_Speed = speed;
            m_Loop = loop;
        }

        // Matches the state's name, alone or with its layer ("Base Layer.Idle").
        public bool IsName(string name)
        {
            if (name == null)
            {
                return false;
            }
            return name == (m_Name ?? "") || name == "Base Layer." + (m_Name ?? "");
        }

        public bool IsTag(string tag)
        {
            return tag != null && tag == (m_Tag ?? "") && tag.Length > 0;
        }
    }
}

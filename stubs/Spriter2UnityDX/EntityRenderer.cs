// Stand-in for Spriter2UnityDX's EntityRenderer component (Spriter2UnityDX not available here).
using UnityEngine;

namespace Spriter2UnityDX
{
    /// <summary>
    /// Sets colour and material on all the SpriteRenderers of a Spriter entity (this object and its children).
    /// </summary>
    public class EntityRenderer : MonoBehaviour
    {
        [SerializeField]
        private Color m_Color = new Color(1f, 1f, 1f, 1f);
        [SerializeField]
        private Material m_Material;

        public Color Color
        {
            get { return m_Color; }
            set
            {
                m_Color = value;
                foreach (SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>(true))
                {
                    sr.color = value;
                }
            }
        }

        /// <summary>The material set last; before any is set, the first child renderer's.</summary>
        public Material Material
        {
            get
            {
                if (m_Material != null)
                {
                    return m_Material;
                }
                SpriteRenderer first = GetComponentInChildren<SpriteRenderer>(true);
                return first != null ? first.material : null;
            }
            set
            {
                m_Material = value;
                foreach (SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>(true))
                {
                    sr.material = value;
                }
            }
        }
    }
}

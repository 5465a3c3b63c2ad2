// Stand-in for UnityEngine.UI's Graphic and MaskableGraphic (engine not available here; nothing is drawn).
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A UI element's tint and material; kept as values.</summary>
    public abstract class Graphic : UIBehaviour
    {
        private Color m_Color = Color.white;
        private Material m_Material;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        /// <summary>The material set on it; null (the default UI material) when none is.</summary>
        public virtual Material material
        {
            get { return m_Material; }
            set { m_Material = value; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}

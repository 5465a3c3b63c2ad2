// Stand-in for Anima2D's SpriteMeshInstance renderer component (Anima2D not available here).
using UnityEngine;

namespace Anima2D
{
    /// <summary>A skinned sprite mesh renderer: keeps its colour, material and sorting. Nothing is drawn.</summary>
    public class SpriteMeshInstance : MonoBehaviour
    {
        [SerializeField]
        private Color m_Color = new Color(1f, 1f, 1f, 1f);
        [SerializeField]
        private Material m_Material;
        [SerializeField]
        private string m_SortingLayerName = "Default";

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public Material sharedMaterial
        {
            get { return m_Material; }
            set { m_Material = value; }
        }

        public string sortingLayerName
        {
            get { return m_SortingLayerName; }
            set { m_SortingLayerName = value; }
        }
    }
}

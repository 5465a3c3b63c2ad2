// Stand-in for UnityEngine's Renderer (engine not available here): material and sorting values, nothing drawn.
namespace UnityEngine
{
    // material hands out the renderer's own copy of its shared material, made on first use (so a
    // change through it reaches this renderer only); sharedMaterial is the asset itself. A material
    // assigned through material is used as is, as the renderer's own.
    public class Renderer : Component
    {
        private bool m_RendererEnabled = true;
        private Material m_SharedMaterial;
        private Material m_OwnMaterial;      // the copy or assignment material handed out
        private int m_OwnerId;               // instance that m_OwnMaterial belongs to
        private string m_SortingLayerName = "Default";
        private int m_SortingOrder;

        public bool enabled
        {
            get { return m_RendererEnabled; }
            set { m_RendererEnabled = value; }
        }

        public Material material
        {
            get
            {
                if (m_OwnerId != GetInstanceID())
                {
                    // First use, or a copy made by Instantiate: the copy makes its own instance.
                    m_OwnerId = GetInstanceID();
                    m_OwnMaterial = null;
                }
                if (m_SharedMaterial == null)
                {
                    return null;
                }
                if (m_OwnMaterial == null || !ReferenceEquals(m_OwnMaterial, m_SharedMaterial))
                {
                    Material copy = new Material(m_SharedMaterial);
                    copy.name = m_SharedMaterial.name + " (Instance)";
                    m_OwnMaterial = copy;
                    m_SharedMaterial = copy;
                }
                return m_OwnMaterial;
            }
            set
            {
                m_OwnerId = GetInstanceID();
                m_SharedMaterial = value;
                m_OwnMaterial = value;
            }
        }

        public string sortingLayerName
        {
            get { return m_SortingLayerName; }
            set { m_SortingLayerName = value ?? "Default"; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }
    }
}

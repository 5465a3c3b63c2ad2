// Stand-in for UnityEngine's CanvasGroup (engine not available here; nothing is drawn).
namespace UnityEngine
{
    /// <summary>
    /// Group settings for the UI below it. alpha is clamped to 0..1; interactable is read by
    /// UnityEngine.UI.Selectable.IsInteractable for every Selectable on this object and below.
    /// </summary>
    public class CanvasGroup : Behaviour
    {
        private float m_Alpha = 1f;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = value < 0f ? 0f : (value > 1f ? 1f : value); }
        }

        public bool interactable { get; set; } = true;

        public bool blocksRaycasts { get; set; } = true;

        public bool ignoreParentGroups { get; set; }
    }
}

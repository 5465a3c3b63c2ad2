// Stand-in for UnityEngine.UI's Text (engine not available here; nothing is drawn).
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        private string m_Text = "";

        /// <summary>The shown string; setting null stores an empty string.</summary>
        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }
}

// Stand-in for TextMeshPro's TextMeshProUGUI UI text component (TextMeshPro not available here).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>A UI text: its string and, from Graphic, its colour. Nothing is drawn.</summary>
    public class TextMeshProUGUI : MaskableGraphic
    {
        [SerializeField]
        private string m_text = "";

        public string text
        {
            get { return m_text; }
            set { m_text = value; }
        }
    }
}

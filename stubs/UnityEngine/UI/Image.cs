// Stand-in for UnityEngine.UI's Image (engine not available here; nothing is drawn).
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }
}

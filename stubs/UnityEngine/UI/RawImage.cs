// Stand-in for UnityEngine.UI's RawImage (engine not available here; nothing is drawn).
using UnityEngine;

namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
    }
}

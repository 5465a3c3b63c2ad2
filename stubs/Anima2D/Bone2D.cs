// Stand-in for Anima2D's Bone2D component (Anima2D not available here).
using UnityEngine;

namespace Anima2D
{
    /// <summary>A bone of a 2D skeleton; the game only parents objects to its transform.</summary>
    public class Bone2D : MonoBehaviour
    {
    }
}

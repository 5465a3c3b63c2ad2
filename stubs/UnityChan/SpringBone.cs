// Stand-in for UnityChan's SpringBone component (UnityChan not available here).
using UnityEngine;

namespace UnityChan
{
    /// <summary>A spring bone; the game reads and flips its stiffness. No spring simulation runs.</summary>
    public class SpringBone : MonoBehaviour
    {
        public float stiffnessForce = 0.01f;
    }
}

// Stand-in for UnityEngine.EventSystems' UIBehaviour, the base of the UI components (engine not available here).
using UnityEngine;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        /// <summary>True while the component is enabled on an object active in the hierarchy.</summary>
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }
}

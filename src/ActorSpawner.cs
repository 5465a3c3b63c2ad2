using UnityEngine;

/// <summary>
/// Has no behaviour; the empty Unity callbacks do nothing.
/// </summary>
public class ActorSpawner : MonoBehaviour
{
    #region Monobehaviours
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    #endregion
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Replaces the dialogue manager's interactable list with this scene's objects; without a
/// DialogueManager it does nothing.
/// </summary>
public class InteractableManager : MonoBehaviour
{
    public List<Interactable> interactableObjects;

    // Start is called before the first frame update
    void Start()
    {
        if (!DialogueManager.instance) return;
        DialogueManager.instance.interactableObjects.Clear();
        DialogueManager.instance.interactableObjects.AddRange(interactableObjects);
    }

   
}

/*
 * At Start, replaces the dialogue manager's trigger-object list with this scene's list, and does
 * nothing when no dialogue manager instance exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventTriggerObjectManager : MonoBehaviour
{
    public List<DialogueEventObject> dialogueEventTriggerObjects;

    // Start is called before the first frame update
    void Start()
    {
        if (!DialogueManager.instance) return;
        DialogueManager.instance.dialogueEventTriggerObjects.Clear();
        DialogueManager.instance.dialogueEventTriggerObjects.AddRange(dialogueEventTriggerObjects);
    }

   
}

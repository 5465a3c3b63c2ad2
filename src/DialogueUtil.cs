using UnityEngine;

public class DialogueUtil : MonoBehaviour
{
    public bool playDialogueOnStart = false;
    public int dialogueToPlayOnStart = 0;

    void Start()
    {
        // Plays only when playDialogueOnStart is set and a DialogueManager instance exists.
        if (playDialogueOnStart && DialogueManager.instance)
            DialogueManager.instance.PlayDialogue(dialogueToPlayOnStart);
    }
   
}

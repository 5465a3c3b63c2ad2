using UnityEngine;

public class DialogueUtil : MonoBehaviour
{
    public bool playDialogueOnStart = false;
    public int dialogueToPlayOnStart = 0;

    void Start()
    {
        // Plays only when a DialogueManager instance exists; the playDialogueOnStart flag is not
        // checked here.
        if (DialogueManager.instance)
            DialogueManager.instance.PlayDialogue(dialogueToPlayOnStart);
    }
   
}

using UnityEngine;

/// <summary>
/// A character in the scene that the dialogue camera can focus on. It is listed with the dialogue
/// manager while it exists, under every name the dialogue data may call it by.
/// </summary>
public class DialogueCharacter : MonoBehaviour
{
    public string[] names;

    void Start()
    {
        if (DialogueManager.instance && DialogueManager.instance.dialogueCharacters != null
            && !DialogueManager.instance.dialogueCharacters.Contains(this))
        {
            DialogueManager.instance.dialogueCharacters.Add(this);
        }
    }

    /// <summary>
    /// Takes itself out of the dialogue manager's list so it holds no destroyed entry.
    /// </summary>
    void OnDestroy()
    {
        if (DialogueManager.instance && DialogueManager.instance.dialogueCharacters != null)
        {
            DialogueManager.instance.dialogueCharacters.Remove(this);
        }
    }
}

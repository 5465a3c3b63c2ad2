using UnityEngine;

/// <summary>
/// The boot scene's dialogue manager and its UI.
/// </summary>
public static partial class Persistent
{
    public static void BuildDialogue(Transform root)
    {
        Ui.Add<DialogueManager>("DialogueManager", root);
    }
}

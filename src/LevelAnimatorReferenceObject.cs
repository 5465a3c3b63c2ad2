using UnityEngine;

/// <summary>
/// Holds a level's scene animators so the boss of that level can trigger them; the Angel fades
/// the level in and out through index 0 with the "Fade In" and "Fade Out" triggers.
/// </summary>
public class LevelAnimatorReferenceObject : MonoBehaviour
{
    public Animator[] levelReferenceAnimators;
}

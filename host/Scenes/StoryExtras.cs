using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The story parts of a level scene (Level_0_HUB and the story levels): dialogue triggers, interactables, characters.
/// </summary>
public static class StoryExtras
{
    public static void Build(Scene scene, Transform levelRoot)
    {
    }
}

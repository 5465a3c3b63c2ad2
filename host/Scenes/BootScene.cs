using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The boot scene (build index 0): the persistent root with every global manager under it, then the preloader.
/// Builders run in Awake order: MainGameController first, the managers that others read in Awake before those.
/// </summary>
public static class BootScene
{
    [SceneBuilder(GameHost.BootSceneName)]
    static void Build(Scene scene)
    {
        Transform root = Ui.Add<MainGameController>("MainGameController").transform;
        Persistent.BuildCore(root);
        Persistent.BuildMenus(root);
        Persistent.BuildDialogue(root);
        Persistent.BuildResults(root);
        Persistent.BuildPreloader();
    }
}

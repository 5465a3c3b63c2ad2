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
        var mainGameController = Ui.Add<MainGameController>("MainGameController");
        // The inspector's debug flag (bosses at 1 HP per phase), off unless GAME_DEBUG_MODE=1.
        mainGameController.debugMode = System.Environment.GetEnvironmentVariable("GAME_DEBUG_MODE") == "1";
        Transform root = mainGameController.transform;
        Persistent.BuildCore(root);
        Persistent.BuildMenus(root);
        Persistent.BuildDialogue(root);
        Persistent.BuildResults(root);
        Persistent.BuildPreloader();
    }
}

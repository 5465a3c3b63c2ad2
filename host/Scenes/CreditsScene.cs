using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// "Credits": the credits roll; holding any key for a second goes back to the title.
/// </summary>
public static class CreditsScene
{
    [SceneBuilder("Credits")]
    static void Build(Scene scene)
    {
        Ui.Add<CreditsManager>("CreditsManager");
        Transform canvas = Ui.Add<Canvas>("Canvas").transform;
        Ui.Tmp("CreditsTitle", canvas, "Credits");
        Ui.Tmp("HoldToReturn", canvas, "Hold any key to return to the title");
    }
}

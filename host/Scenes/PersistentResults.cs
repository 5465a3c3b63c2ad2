using UnityEngine;

/// <summary>
/// The boot scene's result screens: victory and defeat, arcade and boss rush.
/// </summary>
public static partial class Persistent
{
    public static void BuildResults(Transform root)
    {
        Ui.Add<VictoryScreenManager>("VictoryScreenManager", root);
        Ui.Add<ArcadeScreenManager>("ArcadeScreenManager", root);
        Ui.Add<BossRushScreenManager>("BossRushScreenManager", root);
    }
}

using UnityEngine;

/// <summary>
/// The boot scene's core managers: game data, input, audio, time, fades, loading, platform, notices, event system.
/// </summary>
public static partial class Persistent
{
    public static void BuildCore(Transform root)
    {
        Ui.Add<GameDataManager>("GameDataManager", root);
        Ui.Add<InputControlManager>("InputControlManager", root);
        Ui.Add<AudioManager>("AudioManager", root);
        Ui.Add<TimeManager>("TimeManager", root);
        Ui.Add<FadeController>("FadeController", root);
        Ui.Add<LevelLoader>("LevelLoader", root);
        Ui.Add<AchievementManager>("AchievementManager", root);
        Ui.Add<LeaderboardsManager>("LeaderboardsManager", root);
        Ui.Add<EventNotifierManager>("EventNotifierManager", root);
    }

    public static void BuildPreloader()
    {
        Ui.Add<PreloaderManager>("Preloader");
    }
}

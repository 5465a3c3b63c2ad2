using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The boot scene's core managers: game data, input, audio, time, fades, loading, platform, notices, event system.
/// </summary>
public static partial class Persistent
{
    public static void BuildCore(Transform root)
    {
        var gameData = Ui.Add<GameDataManager>("GameDataManager", root);
        // Read as the inspector left it until a system save exists (UnlockLevel indexes it by level).
        gameData.systemLevelsData = Ui.Many(13, i => new LevelData());
        // The options' default frame rate, until a system save says otherwise.
        gameData.is60FPS = true;

        Ui.Add<InputControlManager>("InputControlManager", root);
        BuildAudio(root);
        Ui.Add<TimeManager>("TimeManager", root);
        BuildFade(root);
        Ui.Add<LevelLoader>("LevelLoader", root);
        Ui.Add<AchievementManager>("AchievementManager", root);
        Ui.Add<LeaderboardsManager>("LeaderboardsManager", root);
        BuildNotifier(root);

        // The event system the persistent menus use; a scene with its own takes over while it is loaded.
        Ui.Add<EventSystem>("EventSystem", root).gameObject.AddComponent<EventSystemManager>();
    }

    /// <summary>
    /// The audio manager with its seven sources and its clip banks, sized by the highest index the game plays:
    /// music 22 (main menu), round-robin SFX 22 (achievement notice), ambience 14 (Level_12), stoppable SFX 0.
    /// </summary>
    static void BuildAudio(Transform root)
    {
        var audio = Ui.Add<AudioManager>("AudioManager", root);
        Transform t = audio.transform;
        audio.musicSource = Ui.Source("Music", t);
        audio.sfxSource = Ui.Source("SFX", t);
        audio.ambientMusicSource = Ui.Source("Ambient", t);
        audio.ambientMusicSource.loop = true;
        audio.voiceSource = Ui.Source("Voice", t);
        audio.stoppableSFXSource = Ui.Source("StoppableSFX", t);
        audio.rumbleLoopSource = Ui.Source("RumbleLoop", t);
        audio.rumbleLoopSource.loop = true;
        audio.rumbleLoopSource.clip = Ui.Clip("Rumble");
        audio.nonLoopingMusicSource = Ui.Source("NonLoopingMusic", t);

        audio.musicVolume = 1f;
        audio.sfxVolume = 1f;
        audio.ambientMusicVolume = 1f;
        audio.voiceVolume = 1f;

        audio.musicClips = Ui.Clips("Music", 23);
        audio.roundRobinSFX = Ui.Many(23, i => new RoundRobinAudio { name = "SFX " + i, audioClips = Ui.Clips("SFX " + i, 3) });
        audio.ambientMusicClips = Ui.Clips("Ambient", 15);
        audio.stoppableSFX = Ui.Clips("StoppableSFX", 2);
        audio.phasedMusic = Ui.Many(2, i => new PhasedMusic
        {
            track = Ui.Clip("PhasedMusic " + i, 180f),
            phases = 3,
            phaseLoop = Ui.Many(3, p => new BattleMusicPhase { minLoop = p * 60f, maxloop = p * 60f + 55f })
        });
    }

    /// <summary>
    /// The full-screen overlay, opaque at start: the preloader fades the logo in from black.
    /// </summary>
    static void BuildFade(Transform root)
    {
        var fade = Ui.Add<FadeController>("FadeController", root);
        fade.fadeCanvasGroup = Ui.Group("FadeOverlay", fade.transform, 1f);
        fade.fadeImage = Ui.Image("FadeImage", fade.fadeCanvasGroup.transform);
        fade.fadeImage.color = Color.black;
    }

    /// <summary>
    /// The notice box, hidden until a message is queued; its animation, played each time it is switched on, calls
    /// NotifierHelper's events: the achievement sound at its start, EndNotify (hidden two seconds later) at its end.
    /// </summary>
    static void BuildNotifier(Transform root)
    {
        var notifier = Ui.Add<EventNotifierManager>("EventNotifierManager", root);
        notifier.notifierObject = Ui.Obj("Notifier", notifier.transform, false);
        notifier.notifierObject.AddComponent<NotifierHelper>();
        var controller = new RuntimeAnimatorController { defaultState = "Notify" };
        controller.State("Notify", 3f).Event(0f, "PlayAchievementSound").Event(3f, "EndNotify");
        notifier.notifierObject.AddComponent<Animator>().runtimeAnimatorController = controller;
        Ui.Image("NotifierBox", notifier.notifierObject.transform);
        notifier.notifierText = Ui.Tmp("NotifierText", notifier.notifierObject.transform);
    }

    public static void BuildPreloader()
    {
        var preloader = Ui.Add<PreloaderManager>("Preloader");
        preloader.logo = Ui.Image("Logo", preloader.transform, false).gameObject;
        preloader.mimevioIntro = Ui.Source("LogoSound", preloader.transform);
        preloader.mimevioIntro.clip = Ui.Clip("Logo jingle", 4f);
    }
}

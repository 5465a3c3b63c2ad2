/*
 * Drives the game end to end with the keys a player uses and checks the options, controls, pause,
 * assist, audio and control tips against manager singletons, Unity's static state (Screen, Time,
 * Application) and the system data read back from disk. Each test first boots to the title through
 * BootToTitle, directly or through OpenOptionsFromTitle or ToBattle, because menus take no keys
 * before the title's first item is selected. Menu items are reached by name: MoveTo presses arrows
 * until the EventSystem's selected object has that name, and Choose then presses Return. MoveTo
 * and Choose are internal, so other test classes can walk the same menus.
 */
using System;
using System.Linq;
using InControl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Options, controls, pause and assist menus, control tips and audio, driven with the
/// keys a player uses: arrows move, Return clicks, Left/Right change a value, Escape is the menu key, Tab the tips.
/// </summary>
public class OptionsTests : World
{
    // ------------------------------------------------------------------ jobs

    [Fact]
    public void OptionsFromTheTitleChangeApplyAndSaveGameVideoAndAudio()
    {
        OpenOptionsFromTitle();

        // Entering Audio selects the Music row, so Left needs no MoveTo; one step of ten from 100
        // gives 90, which the source takes as 0.9.
        Choose("Audio");
        Press(KeyCode.LeftArrow);
        Assert.Equal(0.9f, AudioManager.instance.musicSource.volume, 3);
        Assert.Equal("90", OptionsManager.instance.musicVolumeValue.text);
        Choose("Back");

        Choose("Video");
        // The framerate row toggles between 30 and 60, so the expected rate is read from the
        // starting value and the test holds for either save.
        bool was60 = GameDataManager.instance.is60FPS;
        // This Right acts on the row that Video selects on entry, before any MoveTo.
        Press(KeyCode.RightArrow);
        MoveTo("Resolution");
        Press(KeyCode.LeftArrow);
        MoveTo("Framerate");
        Press(KeyCode.RightArrow);
        MoveTo("VSync");
        Press(KeyCode.RightArrow);
        Choose("Apply");
        Assert.Equal(1600, Screen.width);
        Assert.False(Screen.fullScreen);
        Assert.Equal(was60 ? 30 : 60, Application.targetFrameRate);
        Assert.Equal(1, QualitySettings.vSyncCount);
        Choose("Back");

        Choose("Game");
        MoveTo("Screen Shake");
        Press(KeyCode.RightArrow);
        Assert.Equal("Disabled", OptionsManager.instance.screenShakeValue.text);

        // Loading the save from disk proves that each change was written out, not only applied in
        // memory.
        TowertaleSystemData saved = SaveLoadManager.LoadSystemData(GameDataManager.instance);
        Assert.Equal(90f, saved.musicValue);
        Assert.Equal(!was60, saved.is60FPS);
        Assert.True(saved.vsyncEnabled);
        Assert.False(saved.isFullscreen);
        Assert.False(saved.isScreenShakeEnabled);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ARebindShowsTheNewKeyAndIsKeptAfterARestart()
    {
        OpenOptionsFromTitle();
        Choose("Controls");
        // Controls opens on the Move Left row, so Return below rebinds that action.
        Assert.Equal("Move Left", Selected);

        // Return starts listening for a key, and keyBindNotifier shows while it waits.
        Press(KeyCode.Return);
        Assert.True(OptionsManager.instance.keyBindNotifier.activeInHierarchy);
        Press(KeyCode.P);

        Assert.False(OptionsManager.instance.keyBindNotifier.activeInHierarchy);
        // The new key is added as a second binding, and LeftArrow stays first.
        Assert.Equal(new[] { "LeftArrow", "P" }, KeyNames(Actions.LeftPC));
        // Slot 1 of moveLeftPCPositions is the label for the second binding.
        Assert.Equal("P", OptionsManager.instance.moveLeftPCPositions[1].GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
        Assert.Equal("Move Left", Selected);

        // Booting again on the same save folder makes the bindings come from the saved data and
        // not from the live objects.
        BootToTitle();
        Assert.Equal(new[] { "LeftArrow", "P" }, KeyNames(Actions.LeftPC));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheMenuKeyPausesTheBattleAndResumesIt()
    {
        ToBattle();
        PauseMenuManager pause = PauseMenuManager.instance;

        Press(KeyCode.Escape);
        Assert.True(pause.battlePauseMenu.activeInHierarchy);
        Assert.Equal("Resume", Selected);
        // With timeScale at 0, Time.time must not move during a second of engine time, which shows
        // the freeze is real.
        Assert.Equal(0f, Time.timeScale);
        float time = Time.time;
        Engine.Run(1f);
        Assert.Equal(time, Time.time);

        Press(KeyCode.Escape);
        Assert.False(pause.battlePauseMenu.activeInHierarchy);
        Assert.Equal(1f, Time.timeScale);

        // The Resume button must end the pause exactly as a second Escape does.
        Press(KeyCode.Escape);
        Choose("Resume");
        Assert.False(pause.battlePauseMenu.activeInHierarchy);
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AssistRaisesTheHeroAndTheBossAndTheGameSpeed()
    {
        ToBattle();
        PlayerControl hero = Object.FindObjectOfType<PlayerControl>();
        EnemyBase boss = Object.FindObjectOfType<BattleManager>().enemyBase;
        float heroHealth = hero.maxHealth;
        float bossHealth = boss.maxHealth;

        Press(KeyCode.Escape);
        Choose("Assist");
        Assert.True(AssistManager.instance.assistMenuPanel.activeInHierarchy);
        MoveTo("Player HP");
        // Each press moves an assist value by a quarter: Right takes Player HP from 100% to 125%
        // and scales maxHealth by 1.25, and Left takes Enemy HP to 75%.
        Press(KeyCode.RightArrow);
        MoveTo("Enemy HP");
        Press(KeyCode.LeftArrow);
        MoveTo("Game Speed");
        Press(KeyCode.RightArrow);

        Assert.Equal("125%", AssistManager.instance.playerHPMultiplierValueText.text);
        Assert.Equal(heroHealth * 1.25f, hero.maxHealth, 3);
        Assert.Equal("75%", AssistManager.instance.enemyHPMultiplierValueText.text);
        Assert.Equal(bossHealth * 0.75f, boss.maxHealth, 3);
        Assert.Equal("125%", AssistManager.instance.gameTimeValueText.text);

        Choose("Back");
        Assert.True(PauseMenuManager.instance.battlePauseMenu.activeInHierarchy);
        // The game speed waits while the menu is paused; only on resume does timeScale become 1.25
        // instead of 1.
        Press(KeyCode.Escape);
        Assert.Equal(1.25f, Time.timeScale);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TitleMusicAndAmbienceThenTheBossMusicInItsPhase()
    {
        BootToTitle();
        AudioManager audio = AudioManager.instance;
        // The title plays music clip 22, looped, with ambient clip 0 beside it.
        Assert.Same(audio.musicClips[22], audio.musicSource.clip);
        Assert.True(audio.musicSource.isPlaying && audio.musicSource.loop);
        Assert.Same(audio.ambientMusicClips[0], audio.ambientMusicSource.clip);
        Assert.True(audio.ambientMusicSource.isPlaying);

        EnterBattle(1);
        // A battle switches the ambience to clip 3 and plays its music on BattleMusicManager's own
        // source, so the AudioManager music must stop within five seconds.
        Assert.Same(audio.ambientMusicClips[3], audio.ambientMusicSource.clip);
        BattleMusicManager music = Object.FindObjectOfType<BattleMusicManager>();
        Assert.Same(music.battleMusic[0].track, music.musicSource.clip);
        Assert.True(music.musicSource.isPlaying);
        Assert.True(RunUntil(() => !audio.musicSource.isPlaying, 5f));

        music.ChangePhase(1);
        BattleMusicPhase phase = music.battleMusic[0].phaseLoop[1];
        // Setting the position to the phase's maxloop and stepping once must send playback back to
        // within 0.1 s of minLoop.
        music.musicSource.time = phase.maxloop;
        Engine.Step();
        Assert.InRange(music.musicSource.time, phase.minLoop, phase.minLoop + 0.1f);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheTitleMusicAskedForDuringItsFadeOutPlaysOn()
    {
        BootToTitle();
        AudioManager audio = AudioManager.instance;
        // PlayMusic(22) asks for the clip that is already fading; it comes half a second into the
        // fade.
        audio.FadeoutMusic();
        Engine.Run(0.5f);
        float time = audio.musicSource.time;
        audio.PlayMusic(22);

        Engine.Run(3f);
        // The fade is cut short: the clip keeps playing, its volume is back at musicVolume to one
        // decimal, and its position has moved on from the one read mid-fade.
        Assert.True(audio.musicSource.isPlaying);
        Assert.Equal(audio.musicVolume, audio.musicSource.volume, 1);
        Assert.True(audio.musicSource.time > time);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheTipsKeyShowsTheHerosBindingsAndPauses()
    {
        ToBattle();
        GameControlTips tips = InputControlManager.instance.gameControlTips.GetComponent<GameControlTips>();

        Press(KeyCode.Tab);
        Assert.True(tips.gameObject.activeInHierarchy);
        // The default hero is the Paladin, so only the Paladin's panel shows.
        Assert.True(tips.paladinActionsPanel.activeSelf);
        Assert.False(tips.mageActionsPanel.activeSelf);
        Assert.Equal("A", tips.moveLeftKeyboard1.buttonText.text);
        Assert.Equal("LeftArrow", tips.moveLeftKeyboard2.buttonText.text);
        Assert.Equal("Space", tips.jumpKeyboard1.buttonText.text);
        // Jump has one keyboard binding (Space), so the second slot is hidden and not left empty.
        Assert.False(tips.jumpKeyboard2.gameObject.activeSelf);
        Assert.Equal(0f, Time.timeScale);

        Press(KeyCode.Tab);
        Assert.False(tips.gameObject.activeInHierarchy);
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(Engine.Errors);
    }

    // ------------------------------------------------------------------ options and controls

    [Theory]
    [InlineData("Music", 3, 0, 70f)]
    [InlineData("SFX", 12, 0, 0f)]
    [InlineData("Ambient", 2, 5, 100f)]
    [InlineData("Voice", 1, 0, 90f)]
    public void EachVolumeStepsByTenWithinZeroToHundredReachesItsSourceAndIsSaved(string row, int lefts, int rights, float expected)
    {
        OpenOptionsFromTitle();
        Choose("Audio");
        // The theory rows start at 100. Music: 3 Lefts give 70. SFX: 12 Lefts would reach −20, but
        // the value stops at 0. Ambient: 2 Lefts give 80, and 5 Rights would reach 130, but the
        // value stops at 100. Voice: 1 Left gives 90.
        MoveTo(row);
        for (int i = 0; i < lefts; i++)
            Press(KeyCode.LeftArrow);
        for (int i = 0; i < rights; i++)
            Press(KeyCode.RightArrow);

        AudioManager audio = AudioManager.instance;
        // Picks the AudioSource for the row; any row not matched earlier falls through to the
        // voice source.
        AudioSource source = row == "Music" ? audio.musicSource : row == "SFX" ? audio.sfxSource
            : row == "Ambient" ? audio.ambientMusicSource : audio.voiceSource;
        Assert.Equal(expected / 100f, source.volume, 3);
        TowertaleSystemData saved = SaveLoadManager.LoadSystemData(GameDataManager.instance);
        float[] values = { saved.musicValue, saved.sfxValue, saved.ambientValue, saved.voicevalue };
        // The names array is in the same order as values, so the row's index picks its saved
        // field.
        Assert.Equal(expected, values[Array.IndexOf(new[] { "Music", "SFX", "Ambient", "Voice" }, row)]);
    }

    [Fact]
    public void VideoChangesLeftUnappliedAreDroppedWhenTheMenuReopens()
    {
        OpenOptionsFromTitle();
        Choose("Video");
        int width = Screen.width, frameRate = Application.targetFrameRate;
        string frameRateLabel = OptionsManager.instance.framerateValue.text;
        MoveTo("Resolution");
        Press(KeyCode.LeftArrow);
        MoveTo("Framerate");
        Press(KeyCode.RightArrow);
        // Leaving with Back and no Apply must discard the pending resolution and framerate.
        Choose("Back");

        Choose("Video");
        // On reopening, the framerate label shows the applied value again, not the one chosen
        // before Back.
        Assert.Equal(frameRateLabel, OptionsManager.instance.framerateValue.text);
        Choose("Apply");
        // Applying the reopened menu keeps the width and rate read before any change.
        Assert.Equal(width, Screen.width);
        Assert.Equal(frameRate, Application.targetFrameRate);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EscapeCancelsARebindAndResetRestoresTheDefaults()
    {
        OpenOptionsFromTitle();
        Choose("Controls");
        MoveTo("Jump");

        Press(KeyCode.Return);
        // Escape while listening cancels the rebind, leaving Space as the only Jump binding.
        Press(KeyCode.Escape);
        Assert.Equal(new[] { "Space" }, KeyNames(Actions.JumpPC));
        Assert.False(OptionsManager.instance.keyBindNotifier.activeSelf);
        // The cancel must leave the menu's EventSystem enabled and the Jump row selected, so the
        // arrows work again.
        Assert.True(InputControlManager.instance.currentEventSystem.enabled);
        Assert.Equal("Jump", Selected);

        Press(KeyCode.Return);
        Press(KeyCode.E);
        Assert.Equal(new[] { "Space", "E" }, KeyNames(Actions.JumpPC));

        Choose("Reset");
        Assert.Equal(new[] { "Space" }, KeyNames(Actions.JumpPC));
        // Reset also writes to disk: the saved bindings must equal the serialized default
        // bindings.
        Assert.Equal(Actions.Save(), SaveLoadManager.LoadSystemData(GameDataManager.instance).keyBindingsData);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SavedSettingsAreAppliedAfterARelaunchAndTheFirstPressChangesAToggle()
    {
        OpenOptionsFromTitle();
        Choose("Video");
        MoveTo("Framerate");
        // From a fresh save this Right sets the rate to 30, which the battle below expects.
        Press(KeyCode.RightArrow);
        MoveTo("Postprocessing");
        Press(KeyCode.RightArrow);
        Choose("Apply");
        Choose("Back");
        Choose("Game");
        MoveTo("Show FPS");
        Press(KeyCode.RightArrow);
        MoveTo("Screen Shake");
        Press(KeyCode.RightArrow);

        // ToBattle boots again, so the battle must apply the saved settings: 30 FPS, the FPS
        // counter shown and post-processing off.
        ToBattle();
        Assert.Equal(30, Application.targetFrameRate);
        Assert.Equal("FPS: 30", OptionsManager.instance.screenFPSDisplay.text);
        Assert.False(Object.FindObjectOfType<UnityEngine.PostProcessing.PostProcessingBehaviour>().enabled);

        Press(KeyCode.Escape);
        Choose("Options");
        Choose("Video");
        // Applying the Video menu opened from the pause keeps 30 FPS, so the menu loaded the saved
        // rate and not a default.
        Choose("Apply");
        Assert.False(SaveLoadManager.LoadSystemData(GameDataManager.instance).is60FPS);
        Choose("Back");
        Choose("Game");
        MoveTo("Screen Shake");
        // The toggle shows the saved Disabled state, so the first Right turns Screen Shake back
        // on.
        Press(KeyCode.RightArrow);
        Assert.Equal("Enabled", OptionsManager.instance.screenShakeValue.text);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void OptionsFromTheBattlePauseMenuHideTheHudAndTheMenuKeyStillResumes()
    {
        ToBattle();
        BattleUIHandler hud = Object.FindObjectOfType<BattleUIHandler>();

        Press(KeyCode.Escape);
        Choose("Options");
        Choose("Game");
        MoveTo("Battle UI");
        // Turning the Battle UI off fades the HUD's dynamic canvas group to alpha 0 within two
        // seconds.
        Press(KeyCode.RightArrow);
        Assert.True(RunUntil(() => hud.dynamicCanvasGroup.alpha <= 0f, 2f));
        Choose("Back");
        // Return leaves the options for the pause menu, and selection comes back to its Options
        // button.
        Choose("Return");
        Assert.True(PauseMenuManager.instance.battlePauseMenu.activeInHierarchy);
        Assert.Equal("Options", Selected);

        Press(KeyCode.Escape);
        Assert.False(PauseMenuManager.instance.battlePauseMenu.activeInHierarchy);
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void BackAtTheTitleThroughThePauseMenuTheOptionsStillTakeTheirKeys()
    {
        ToBattle(1, GameDataManager.GAMEMODES.ARCADE);
        Press(KeyCode.Escape);
        // Main Menu asks for confirmation with a yes/no prompt before leaving the battle.
        Choose("Main Menu");
        Assert.Equal("Return to Title Screen?", PauseMenuManager.instance.yesNoPromptText.text);
        Choose("Yes");
        Assert.True(RunUntil(TitleTakesKeys, 10f));

        MainMenuController menu = Object.FindObjectOfType<MainMenuController>();
        // The title reached through the pause menu must still hand its keys to the options menu; a
        // Left that sets the music to 90 proves this.
        MoveTo(menu.optionsButton.name);
        Press(KeyCode.Return);
        Choose("Audio");
        Press(KeyCode.LeftArrow);
        Assert.Equal("90", OptionsManager.instance.musicVolumeValue.text);
        Choose("Back");
        // Escape closes the options panel from the Audio level's parent.
        Press(KeyCode.Escape);
        Assert.False(OptionsManager.instance.optionsMainPanel.activeInHierarchy);
        Assert.Empty(Engine.Errors);
    }

    // ------------------------------------------------------------------ pause

    [Theory]
    [InlineData("Level_1", GameDataManager.GAMEMODES.FREE, "Retry", "Level_1")]
    [InlineData("Level_1", GameDataManager.GAMEMODES.FREE, "Level Select", "Level Select")]
    [InlineData("Level Select", GameDataManager.GAMEMODES.FREE, "Main Menu", "MainMenu")]
    [InlineData("Level Select", GameDataManager.GAMEMODES.FREE, "Exit", null)]
    [InlineData("Tutorial", GameDataManager.GAMEMODES.STORY, null, "Level_0_HUB")]
    public void PauseMenuItemsGoWhereTheySay(string scene, GameDataManager.GAMEMODES mode, string item, string next)
    {
        BootToTitle();
        GameDataManager.instance.currentGameMode = mode;
        GameDataManager.instance.SetCurrentBoss(1);
        // Loads the scene directly, with the mode and boss set first so that the level reads them.
        LevelLoader.instance.LoadLevel(scene);
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == scene && !InputControlManager.instance.isLoadingLevel, 5f));
        // Eight seconds let the level finish its start before the pause.
        Engine.Run(8f);
        // A behaviour from the starting scene is kept. Once its scene unloads it compares equal to
        // null, which tells a Retry apart from no change even though the scene name stays Level_1.
        Object first = Object.FindObjectsOfType<MonoBehaviour>().First(b => b.gameObject.scene == SceneManager.GetActiveScene());

        Press(KeyCode.Escape);
        if (item != null)
            Choose(item);
        // Some items ask for confirmation; Yes is chosen whenever the yes/no menu is open.
        if (PauseMenuManager.instance.yesNoMenu.activeInHierarchy)
            Choose("Yes");

        if (next == null)
        {
            Assert.True(Engine.QuitRequested);
            return;
        }
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == next && first == null, 12f));
        Assert.False(InputControlManager.instance.isLoadingLevel);
        // The pause set timeScale to 0, so the new scene must start with time running again.
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void UnpluggingAControllerOpensThePauseMenuInABattleOnly()
    {
        BootToTitle();
        var pad = new InputDevice("Pad");
        InputManager.AttachDevice(pad);
        // At the title, losing a controller must not open a menu.
        InputManager.DetachDevice(pad);
        Engine.Step();
        Assert.False(InputControlManager.instance.isMenuActive);

        EnterBattle(1);
        InputManager.AttachDevice(pad);
        // In a battle, the same detach must pause the game.
        InputManager.DetachDevice(pad);
        Engine.Step();
        Assert.True(PauseMenuManager.instance.battlePauseMenu.activeInHierarchy);
        Assert.Equal(0f, Time.timeScale);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// Plugging in a controller keeps a key rebound before: it still presses its action.
    /// </summary>
    [Fact]
    public void PluggingInAControllerKeepsAReboundKey()
    {
        OpenOptionsFromTitle();
        Choose("Controls");
        Press(KeyCode.Return);
        Press(KeyCode.P);

        InputManager.AttachDevice(new InputDevice("Pad"));
        Engine.Step();
        Assert.Equal(new[] { "LeftArrow", "P" }, KeyNames(Actions.LeftPC));
        // With a controller attached, holding the rebound P must still press Move Left.
        Input.Hold(KeyCode.P);
        Engine.Step();
        Assert.True(Actions.LeftPC.IsPressed);
        Assert.Empty(Engine.Errors);
    }

    // ------------------------------------------------------------------ assist

    [Theory]
    [InlineData("Player HP", KeyCode.RightArrow, 20, "500%")]
    [InlineData("Enemy Damage", KeyCode.LeftArrow, 5, "25%")]
    [InlineData("Game Speed", KeyCode.RightArrow, 20, "300%")]
    [InlineData("Infinite Stamina", KeyCode.RightArrow, 3, "Enabled")]
    public void AssistValuesMoveByQuartersWithinTheirLimits(string row, KeyCode key, int presses, string label)
    {
        ToBattle();
        Press(KeyCode.Escape);
        Choose("Assist");
        MoveTo(row);
        // The press counts overshoot on purpose. Player HP: 100 + 20×25 would be 600, shown 500%.
        // Enemy Damage: 100 − 5×25 is below the floor, shown 25%. Game Speed: 20 Rights stop at
        // 300%. Three Rights on Infinite Stamina end on Enabled.
        for (int i = 0; i < presses; i++)
            Press(key);
        // Reads the label from the selected row's child object, which has the same name as the
        // row.
        Assert.Equal(label, EventSystem.current.currentSelectedGameObject.transform.Find(row).GetComponent<TMPro.TextMeshProUGUI>().text);

        // Reset returns game speed, the HP multiplier and infinite stamina to their defaults, and
        // the label to 100%.
        Choose("Reset");
        Assert.Equal(1f, GameDataManager.instance.gameTime);
        Assert.Equal(1f, GameDataManager.instance.playerHPMultiplier);
        Assert.False(GameDataManager.instance.isInfiniteStamina);
        Assert.Equal("100%", AssistManager.instance.playerHPMultiplierValueText.text);
    }

    [Theory]
    [InlineData(GameDataManager.GAMEMODES.ARCADE)]
    [InlineData(GameDataManager.GAMEMODES.BOSSRUSH)]
    public void AssistIsBlockedInArcadeAndBossRush(GameDataManager.GAMEMODES mode)
    {
        ToBattle(1, mode);
        Press(KeyCode.Escape);
        Assert.False(PauseMenuManager.instance.battleAssistButton.interactable);
        MoveTo("Main Menu");
        // Navigating up from Main Menu lands on Options, never on the disabled Assist button.
        Press(KeyCode.UpArrow);
        Assert.Equal("Options", Selected);

        // A direct call to the handler for the Player HP row must still change nothing and must
        // not mark assists as used.
        AssistManager.instance.assistMenuIndex = 1;
        AssistManager.instance.AssistMenuItem("+");
        Assert.Equal(1f, GameDataManager.instance.playerHPMultiplier);
        Assert.Equal("100%", AssistManager.instance.playerHPMultiplierValueText.text);
        Assert.False(GameDataManager.instance.assistUsed);
    }

    [Fact]
    public void AnArcadeRunStartsWithoutTheAssistsSetInFreeMode()
    {
        ToBattle();
        Press(KeyCode.Escape);
        Choose("Assist");
        MoveTo("Player HP");
        Press(KeyCode.RightArrow);
        Press(KeyCode.RightArrow);
        MoveTo("Enemy HP");
        Press(KeyCode.LeftArrow);
        Choose("Back");
        Press(KeyCode.Escape);
        // Assists set in free mode stay in GameDataManager when the test goes back to the title
        // through the level loader.
        LevelLoader.instance.LoadLevel("MainMenu");
        Assert.True(RunUntil(TitleTakesKeys, 10f));

        // This key path starts an Arcade run from the title, as the mode check below confirms.
        foreach (KeyCode key in new[] { KeyCode.Return, KeyCode.DownArrow, KeyCode.Return, KeyCode.Return, KeyCode.Return })
            Press(key);
        Assert.True(RunUntil(() => BattleSetup.Hero && !BattleSetup.Hero.isOnHold && !BattleSetup.Boss.isOnHold, 30f));
        Engine.Run(0.5f);
        Assert.Equal(GameDataManager.GAMEMODES.ARCADE, GameDataManager.instance.currentGameMode);
        // The maxima match the unassisted values, so an Arcade run starts with the assists set in
        // free mode cleared.
        Assert.Equal(100f, BattleSetup.Hero.maxHealth);
        Assert.Equal(480f, BattleSetup.Boss.maxHealth, 3);
        Assert.Empty(Engine.Errors);
    }

    // ------------------------------------------------------------------ audio and tips

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    public void PhasedMusicLoopsInsideTheCurrentPhase(int phase)
    {
        BootToTitle();
        AudioManager audio = AudioManager.instance;
        audio.PlayPhasedMusic(0);
        audio.phasedMusic[0].currentPhase = phase;
        BattleMusicPhase loop = audio.phasedMusic[0].phaseLoop[phase];

        // Half a second before maxloop, 0.4 s of play must not jump early, and 0.2 s more must
        // cross maxloop and jump back to minLoop.
        audio.musicSource.time = loop.maxloop - 0.5f;
        Engine.Run(0.4f);
        Assert.True(audio.musicSource.time > loop.maxloop - 0.2f);
        Engine.Run(0.2f);
        Assert.InRange(audio.musicSource.time, loop.minLoop, loop.minLoop + 0.1f);
        Assert.Same(audio.phasedMusic[0].track, audio.musicSource.clip);
        // The source does not loop, so the wrap comes from AudioManager's code and not from
        // AudioSource.loop.
        Assert.False(audio.musicSource.loop);
    }

    [Fact]
    public void RoundRobinSoundsPlayOneOfTheirClipsOnTheSfxSource()
    {
        BootToTitle();
        AudioManager audio = AudioManager.instance;
        audio.SetSFXVolume(0.5f);
        int played = audio.sfxSource.oneShotsPlayed.Count;

        audio.PlayRoundRobinSFX(21);
        Assert.Contains(audio.sfxSource.oneShotsPlayed.Last(), audio.roundRobinSFX[21].audioClips);
        // A one-shot plays at the SFX volume set above, as its volume scale.
        Assert.Equal(0.5f, audio.sfxSource.lastOneShotVolumeScale);

        var sounds = new GameObject("Sounds").AddComponent<PlayAudio>();
        // The object is turned off while its fields are set, so OnEnable plays only once
        // everything is set up.
        sounds.gameObject.SetActive(false);
        sounds.roundRobinAudioClips = new[] { new RoundRobinAudio { name = "Steps", audioClips = new[] { new AudioClip("Step 1", 1f), new AudioClip("Step 2", 1f) } } };
        sounds.playAudioOnEnable = true;
        sounds.isOnEnableAudioRoundRobin = true;
        sounds.gameObject.SetActive(true);
        sounds.PlayRoundRobinAudio(0);

        // Three one-shots are expected: PlayRoundRobinSFX(21), the play on enable, and
        // PlayRoundRobinAudio(0).
        Assert.Equal(played + 3, audio.sfxSource.oneShotsPlayed.Count);
        // Skips the first new shot (from roundRobinSFX) and checks that the other two come from
        // the Steps clips.
        Assert.All(audio.sfxSource.oneShotsPlayed.Skip(played + 1), clip => Assert.Contains(clip, sounds.roundRobinAudioClips[0].audioClips));
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(GameDataManager.CHARACTERS.Archer)]
    [InlineData(GameDataManager.CHARACTERS.Mage)]
    [InlineData(GameDataManager.CHARACTERS.Assassin)]
    public void ControlTipsShowTheHerosPanelAndAKeyReboundAtTheTitle(GameDataManager.CHARACTERS hero)
    {
        OpenOptionsFromTitle();
        Choose("Controls");
        MoveTo("Dodge");
        Press(KeyCode.Return);
        Press(KeyCode.X);
        Choose("Back");
        Choose("Return");

        EnterBattle(1, GameDataManager.GAMEMODES.FREE, hero);
        GameControlTips tips = InputControlManager.instance.gameControlTips.GetComponent<GameControlTips>();
        Press(KeyCode.Tab);
        GameObject[] panels = { tips.paladinActionsPanel, tips.archerActionsPanel, tips.mageActionsPanel, tips.assassinActionsPanel };
        // Exactly one panel shows, at the hero's enum value; this relies on CHARACTERS numbering
        // Paladin, Archer, Mage and Assassin as 0 to 3, the order of the panels array.
        Assert.Equal(new[] { (int)hero }, Enumerable.Range(0, 4).Where(i => panels[i].activeSelf));
        Assert.Equal("LeftShift", tips.dodgeKeyboard1.buttonText.text);
        // The Dodge key rebound at the title reaches the tips as the second keyboard slot, after
        // the default LeftShift.
        Assert.Equal("X", tips.dodgeKeyboard2.buttonText.text);
        Assert.True(tips.dodgeKeyboard2.gameObject.activeSelf);
    }

    // ------------------------------------------------------------------ helpers

    static PlayerControllerActions Actions
    {
        get { return InputControlManager.instance.playerControllerActions; }
    }

    static string Selected
    {
        get
        {
            // Null when there is no EventSystem or nothing is selected, so callers can compare
            // names without checks.
            GameObject selected = EventSystem.current == null ? null : EventSystem.current.currentSelectedGameObject;
            return selected == null ? null : selected.name;
        }
    }

    static string[] KeyNames(PlayerAction action)
    {
        // Binding names in binding order, so default keys come before added ones.
        return action.Bindings.Select(b => b.Name).ToArray();
    }

    /// <summary>
    /// Boots (again, on the same save folder: a restart) and runs until the title takes the keys.
    /// </summary>
    static MainMenuController BootToTitle()
    {
        GameHost.Boot();
        Assert.True(RunUntil(TitleTakesKeys, 20f));
        return Object.FindObjectOfType<MainMenuController>();
    }

    static bool TitleTakesKeys()
    {
        MainMenuController menu = Object.FindObjectOfType<MainMenuController>();
        // True only once the title exists, the preloader is done and the title's first item is
        // selected; before then key presses do not reach the menu.
        return menu != null && !InputControlManager.instance.isInPreloader && Selected == menu.titleScreenFirstSelected.name;
    }

    static void OpenOptionsFromTitle()
    {
        MainMenuController menu = BootToTitle();
        MoveTo(menu.optionsButton.name);
        Press(KeyCode.Return);
        // Checks that the options panel opened, so a failure to reach Options shows here and not
        // in the test.
        Assert.True(OptionsManager.instance.optionsMainPanel.activeInHierarchy);
    }

    /// <summary>
    /// From the title, a battle with the mode, boss and hero the menus would have set, until the fight is on.
    /// </summary>
    static void ToBattle(int level = 1, GameDataManager.GAMEMODES mode = GameDataManager.GAMEMODES.FREE)
    {
        BootToTitle();
        EnterBattle(level, mode);
    }

    static void EnterBattle(int level, GameDataManager.GAMEMODES mode = GameDataManager.GAMEMODES.FREE,
        GameDataManager.CHARACTERS hero = GameDataManager.CHARACTERS.Paladin)
    {
        // Mode, boss and hero go into GameDataManager before the load, because the level reads
        // them as it starts.
        GameDataManager.instance.currentGameMode = mode;
        GameDataManager.instance.SetCurrentBoss(level);
        GameDataManager.instance.currentCharacter = hero;
        LevelLoader.instance.LoadLevelFromIndex(level);
        // Waits up to 30 s for the player and the boss to leave their on-hold state, that is, for
        // the fight to begin.
        Assert.True(RunUntil(() =>
        {
            PlayerControl player = Object.FindObjectOfType<PlayerControl>();
            BattleManager battle = Object.FindObjectOfType<BattleManager>();
            return player != null && !player.isOnHold && battle != null && !battle.enemyBase.isOnHold;
        }, 30f));
        // The boss's first pattern sets its stats for the difficulty as it starts.
        Engine.Run(0.5f);
    }

    /// <summary>
    /// Presses Down, then Up (then Right, then Left, for a row of buttons), until the named item is selected.
    /// </summary>
    internal static void MoveTo(string item)
    {
        foreach (KeyCode key in new[] { KeyCode.DownArrow, KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.LeftArrow })
        {
            // At most 12 presses for each direction, stopping once the item is selected, so a
            // wrong name fails the assert after 48 presses at most.
            for (int i = 0; i < 12 && Selected != item; i++)
                Press(key);
        }
        Assert.Equal(item, Selected);
    }

    internal static void Choose(string item)
    {
        MoveTo(item);
        Press(KeyCode.Return);
    }
}

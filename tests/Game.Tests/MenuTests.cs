/*
 * Tests the boot sequence and the main menu by pressing keys in the scenes the host builds, then
 * reading panels, the current UI selection, saved files and GameDataManager. BootToMenu boots and
 * waits for "MainMenu". Keys presses keys in order. Selected reads the name of the EventSystem's
 * selected object, and Menu looks up the MainMenuController again on every access. WriteSave must
 * run after BootToMenu, since it writes through GameDataManager.instance: it resets the data,
 * applies the caller's changes, then forces story mode and the slot before saving. The "jobs"
 * tests walk whole menu flows, while the "rules" tests pin single behaviours with theories.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Platform;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The start and the main menu, driven by keys through the scenes the host builds.
/// </summary>
public class MenuTests : World
{
    // ---- jobs ----

    [Fact]
    public void BootShowsTheLogoThenLoadsTheMainMenu()
    {
        GameHost.Boot();
        var preloader = Object.FindObjectOfType<PreloaderManager>();

        // Within 3 seconds the logo must show and the intro clip must be recorded as played as a
        // one-shot.
        Assert.True(RunUntil(() => preloader.logo.activeSelf, 3f));
        Assert.Contains(preloader.mimevioIntro.clip, preloader.mimevioIntro.oneShotsPlayed);
        Assert.True(RunUntil(() => FadeController.instance.fadeCanvasGroup.alpha <= 0f, 2f));
        Assert.True(RunUntil(() => ActiveScene == "MainMenu", 8f));
        // Reaching the menu before 9 seconds of simulated time would mean the preloader cut its
        // sequence short.
        Assert.True(Time.time >= 9f);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TitleAndMainMenu()
    {
        BootToMenu();
        var audio = AudioManager.instance;
        Assert.True(audio.musicSource.isPlaying && audio.musicSource.clip == audio.musicClips[22]);
        Assert.True(audio.ambientMusicSource.isPlaying && audio.ambientMusicSource.clip == audio.ambientMusicClips[0]);

        // Return on the title opens the mode panel. Boss rush starts locked, so its canvas is
        // dimmed to 0.5 and the lock icon shows.
        Press(KeyCode.Return);
        Assert.True(Menu.gameModePanel.activeSelf);
        Assert.False(Menu.titleScreenCanvasGroup.gameObject.activeSelf);
        Assert.Equal(0.5f, Menu.bossRushCanvas.alpha);
        Assert.True(Menu.bossRushLock.activeSelf);
        // Three Downs land on boss rush. Return leaves the mode panel open because boss rush is
        // still locked.
        Keys(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
        Assert.Equal("BossRushButton", Selected);
        Assert.True(Menu.gameModePanel.activeSelf);

        Keys(KeyCode.DownArrow, KeyCode.Return, KeyCode.DownArrow, KeyCode.DownArrow);
        Assert.Equal("ExtrasButton", Selected);
        Press(KeyCode.Return);
        Assert.True(Menu.mainMenuSubMenuObject.activeSelf);
        // Output captures the console text written while the keys are pressed; the achievements
        // button reports a platform overlay there rather than opening a panel.
        string overlay = Output(() => Keys(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return));
        Assert.Contains("Platform overlay: achievements", overlay);

        Assert.Equal("AchievementsButton", Selected);
        Keys(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
        Assert.True(Menu.titleScreenCanvasGroup.gameObject.activeSelf);
        // From the title, three Downs and Return reach the quit entry, which sets
        // Engine.QuitRequested instead of closing the process.
        Keys(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
        Assert.True(Engine.QuitRequested);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SaveSlotsShowEmptySavedAndCorrupted()
    {
        BootToMenu();
        // Slot 1 gets 65 seconds played and Nightmare difficulty, while slot 2 gets a GameData
        // built from null, written directly with BinaryFormatter.
        WriteSave(1, data =>
        {
            data.timeElapsed = 65f;
            data.currentDifficulty = GameDataManager.DIFFICULTY.Nightmare;
        });
        using (var stream = new FileStream(Application.persistentDataPath + "TTSav2.boi", FileMode.Create))
            new BinaryFormatter().Serialize(stream, new GameData(null));

        Keys(KeyCode.Return, KeyCode.Return);
        SaveSlot[] slots = Slots();
        Assert.True(slots[0].emptySaveSlotLabel.gameObject.activeSelf);
        Assert.False(slots[0].saveSlotLabel.gameObject.activeSelf);
        // The label is the 1-based slot number padded to two digits, then the unpadded
        // hours:minutes:seconds and the difficulty: 65 s gives 0 h, 1 min, 5 s, so "0:1:5
        // Nightmare".
        Assert.Equal("02\n0:1:5 Nightmare", slots[1].saveSlotLabel.text);
        Assert.All(slots[1].charactersIcons, icon => Assert.True(icon.activeSelf));
        // The slot that holds the null-built GameData is reported as corrupted.
        Assert.Equal("03\nSAVE FILE CORRUPTED.", slots[2].saveSlotLabel.text);

        Keys(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
        Assert.True(Menu.startMenuPanel.activeSelf);
        // Loading the saved second slot copies its time and difficulty into GameDataManager before
        // the hero panel opens.
        Keys(KeyCode.UpArrow, KeyCode.Return);
        Assert.True(Menu.characterSelectPanel.activeSelf);
        Assert.Equal(65f, GameDataManager.instance.timeElapsed);
        Assert.Equal(GameDataManager.DIFFICULTY.Nightmare, GameDataManager.instance.currentDifficulty);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DeleteASaveSlot()
    {
        BootToMenu();
        WriteSave(0, data => data.timeElapsed = 10f);
        Keys(KeyCode.Return, KeyCode.Return);
        Assert.True(Slots()[0].hasSave);

        // The Delete key on the selected slot asks for confirmation and names the slot 1-based, so
        // slot 0 shows as "Slot 1".
        Press(KeyCode.Delete);
        Assert.True(PauseMenuManager.instance.yesNoMenu.activeInHierarchy);
        Assert.Equal("Delete Save Data on Slot 1?", PauseMenuManager.instance.yesNoPromptText.text);
        Press(KeyCode.Return);
        // One engine step lets the confirmed deletion and the refresh of the panel take effect.
        Engine.Step();

        Assert.False(File.Exists(Application.persistentDataPath + "TTSav0.boi"));
        Assert.True(Menu.startMenuPanel.activeSelf);
        Assert.True(Slots()[0].emptySaveSlotLabel.gameObject.activeSelf);
        Assert.Equal("SaveSlot1", Selected);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void HeroAndDifficultyThenTheIntro()
    {
        BootToMenu();
        // Title, story, empty slot 1, one Right to the Archer, then Return opens the difficulty
        // panel.
        Keys(KeyCode.Return, KeyCode.Return, KeyCode.Return, KeyCode.RightArrow, KeyCode.Return);
        Assert.True(Menu.difficultySelectPanel.activeSelf);
        Keys(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);

        Assert.True(RunUntil(() => ActiveScene == "Intro", 4f));
        var data = GameDataManager.instance;
        Assert.Equal(GameDataManager.CHARACTERS.Archer, data.currentCharacter);
        Assert.Equal(GameDataManager.DIFFICULTY.Nightmare, data.currentDifficulty);
        // Dialoguer global float 0 holds the hero index, here 1 for the Archer, matching how the
        // story tests set it.
        Assert.Equal(1f, Dialoguer.GetGlobalFloat(0));
        Assert.Equal(2f, Dialoguer.GetGlobalFloat(2));
        Assert.True(data.isGameActive && data.hasSelectedDifficulty);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SettingsAreKeptAcrossTwoLaunches()
    {
        BootToMenu();
        // Settings go to a system save file, separate from the TTSav slot files.
        Assert.True(File.Exists(Application.persistentDataPath + "TTSystemSav.boi"));
        var actions = InputControlManager.instance.playerControllerActions;
        string defaultBindings = actions.Save();
        // ListenForBinding makes the next key press, L, the Jump binding, so the saved bindings
        // string differs from the defaults.
        actions.JumpPC.ListenForBinding();
        Press(KeyCode.L);
        string bindings = actions.Save();
        var data = GameDataManager.instance;
        data.musicValue = 40f;
        data.isScreenShakeEnabled = false;
        data.EnableBossRushMode();
        AchievementManager.instance.UnlockAchievement(3);

        // A second boot simulates a new launch, and every setting below must be read back from
        // disk.
        BootToMenu();
        data = GameDataManager.instance;
        Assert.NotEqual(defaultBindings, bindings);
        Assert.Equal(bindings, InputControlManager.instance.playerControllerActions.Save());
        Assert.Equal(40f, data.musicValue);
        // The stored value of 40 becomes a source volume of 0.4, that is, value / 100.
        Assert.Equal(0.4f, AudioManager.instance.musicVolume, 3);
        Assert.False(data.isScreenShakeEnabled);
        Assert.True(data.bossRushEnabled);
        Assert.True(data.GetAchievementState(3));
        // The platform achievement is named "ACH_" plus the index passed to UnlockAchievement.
        Assert.True(PlatformServices.GetAchievement("ACH_3"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void CreditsReturnToTheMainMenu()
    {
        BootToMenu();
        Keys(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return, KeyCode.DownArrow, KeyCode.Return);
        Assert.True(RunUntil(() => ActiveScene == "Credits", 4f));
        // A step lets the credits scene start its music before the clip is checked.
        Engine.Step();
        Assert.Equal(AudioManager.instance.musicClips[15], AudioManager.instance.musicSource.clip);

        // Holding Space for 1.2 s skips the credits; the scene then returns to the main menu.
        Input.Hold(KeyCode.Space);
        Engine.Run(1.2f);
        Input.Release(KeyCode.Space);
        Assert.True(RunUntil(() => ActiveScene == "MainMenu", 6f));
        Assert.False(InputControlManager.instance.isInCredits);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void OpenALink()
    {
        BootToMenu();
        Keys(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
        Keys(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow);
        Assert.Equal("WebsiteButton", Selected);
        // OpenURL is seen only through its console line, checked for an https address.
        Assert.Contains("OpenURL: https://", Output(() => Press(KeyCode.Return)));
    }

    [Fact]
    public void GiveawayPicksAWinner()
    {
        BootToMenu();
        var giveaway = Object.FindObjectOfType<TwitterGiveaway>();
        // F5 shows a name from the list at once. After 5.1 s the confetti plays, and one more
        // second must leave that winner unchanged.
        Press(KeyCode.F5);
        Assert.Contains(giveaway.winnerText.text, giveaway.twitternames);
        Engine.Run(5.1f);
        string winner = giveaway.winnerText.text;
        Assert.True(giveaway.confetti.isPlaying);
        Engine.Run(1f);
        Assert.Equal(winner, giveaway.winnerText.text);
    }

    [Fact]
    public void DemoHotkeysLoadTheBootSceneOrTheMainMenu()
    {
        BootToMenu();
        var firstMenu = Menu;
        Press(KeyCode.F2);
        Assert.Equal("MainMenu", ActiveScene);
        // F2 reloads the main menu in the same call. The old controller is destroyed, and Unity's
        // overloaded == makes a destroyed object compare equal to null.
        Assert.True(firstMenu == null && Menu != null);

        Press(KeyCode.F1);
        Assert.Equal("Boot", ActiveScene);
        Assert.True(RunUntil(() => ActiveScene == "MainMenu", 10f));
        Engine.Step();
        // After F1 reloads Boot and the game comes back to the menu, exactly one
        // MainGameController must exist.
        Assert.Single(Object.FindObjectsOfType<MainGameController>());
        Assert.Empty(Engine.Errors);
    }

    // ---- rules the jobs rest on ----

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void BossRushIsDimmedAndRefusedUntilUnlocked(bool unlocked)
    {
        BootToMenu();
        GameDataManager.instance.bossRushEnabled = unlocked;
        Press(KeyCode.Return);
        Assert.Equal(unlocked ? 1f : 0.5f, Menu.bossRushCanvas.alpha);
        Assert.Equal(!unlocked, Menu.bossRushLock.activeSelf);

        Keys(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
        // The same three Downs and Return open hero select only when boss rush is unlocked;
        // otherwise the mode panel stays.
        Assert.Equal(unlocked, Menu.characterSelectPanel.activeSelf);
        Assert.Equal(!unlocked, Menu.gameModePanel.activeSelf);
    }

    /// <summary>
    /// Arcade, Free and Boss Rush from the mode panel, with the first hero and difficulty where asked.
    /// </summary>
    [Theory]
    [InlineData(1, "Level_0")]
    [InlineData(2, "Level Select")]
    [InlineData(3, null)]
    public void EachModeLoadsItsFirstScene(int modeDowns, string scene)
    {
        BootToMenu();
        GameDataManager.instance.bossRushEnabled = true;
        Press(KeyCode.Return);
        for (int i = 0; i < modeDowns; i++)
            Press(KeyCode.DownArrow);
        Press(KeyCode.Return);
        // Modes that ask for a hero get two Returns, which take the first hero and the first
        // difficulty.
        if (Menu.characterSelectPanel.activeSelf)
            Keys(KeyCode.Return, KeyCode.Return);

        Assert.True(RunUntil(() => ActiveScene != "MainMenu", 4f));
        if (scene == null)
        {
            var bossRush = BossRushScreenManager.instance;
            // Boss rush has no fixed first scene: it is "Level_" plus the entry at
            // bossRushLevelIndex in bossRushLevels.
            scene = "Level_" + bossRush.bossRushLevels[bossRush.bossRushLevelIndex];
            Assert.True(bossRush.bossRushStarted);
        }
        Assert.Equal(scene, ActiveScene);
    }

    /// <summary>
    /// A saved story slot goes straight to its hero's next scene: the intro until it is played, then the hero's
    /// opening (tutorial or CG scene), then the level the hero last reached.
    /// </summary>
    [Theory]
    [InlineData(0, false, false, "Intro")]
    [InlineData(0, true, false, "Tutorial")]
    [InlineData(1, true, false, "Fain_CG_Scene1")]
    [InlineData(2, true, false, "Fritz_CG_Scene1")]
    [InlineData(3, true, true, "Level_3")]
    public void ASavedStorySlotContinuesWhereTheHeroLeftOff(int hero, bool playedIntro, bool tutorialPlayed, string scene)
    {
        BootToMenu();
        WriteSave(0, data =>
        {
            data.hasSelectedDifficulty = true;
            data.hasPlayedIntro = playedIntro;
            data.SetCurrentCharacter(hero);
            data.charactersData[hero].isTutorialPlayed = tutorialPlayed;
            data.lastLevelLoaded = "Level_3";
        });

        Keys(KeyCode.Return, KeyCode.Return, KeyCode.Return);
        // The hero index in the save doubles as the number of Right presses needed to reach that
        // hero.
        for (int i = 0; i < hero; i++)
            Press(KeyCode.RightArrow);
        Press(KeyCode.Return);

        Assert.True(RunUntil(() => ActiveScene != "MainMenu", 4f));
        Assert.Equal(scene, ActiveScene);
        // Loading the slot must also set the dialogue global float 0 to the hero's index.
        Assert.Equal((float)hero, Dialoguer.GetGlobalFloat(0));
    }

    [Fact]
    public void ALockedHeroShowsQuestionMarksAndIgnoresClicks()
    {
        BootToMenu();
        // Only hero 2 is locked in this save; the other heroes keep their reset state.
        WriteSave(0, data => data.charactersData[2].isUnlocked = false);
        Keys(KeyCode.Return, KeyCode.Return, KeyCode.Return);
        CharacterSelectCharacter mage = Menu.characterSelectCharacters[2];
        Assert.Equal("???", mage.charNameText.text);
        Assert.Equal(Color.black, mage.charImage.color);
        Assert.True(mage.lockObject.activeSelf);
        Assert.Equal("Archer", Menu.characterSelectCharacters[1].charNameText.text);

        // Return on the locked hero is ignored, so hero select stays open and difficulty never
        // opens.
        Keys(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.Return);
        Assert.True(Menu.characterSelectPanel.activeSelf);
        Assert.False(Menu.difficultySelectPanel.activeSelf);
    }

    /// <summary>
    /// Story progress per hero comes from the slot's dialogue flags; the furthest milestone set wins.
    /// </summary>
    [Theory]
    [InlineData(0, new int[0], "0%")]
    [InlineData(0, new[] { 3 }, "8%")]
    [InlineData(0, new[] { 3, 6 }, "18%")]
    [InlineData(1, new[] { 49 }, "6%")]
    [InlineData(3, new[] { 146, 202 }, "100%")]
    public void StoryProgressFollowsTheSlotsDialogueFlags(int hero, int[] flags, string progress)
    {
        BootToMenu();
        WriteSave(0, data =>
        {
            // The flags are set inside the setup, after the reset and before SaveGame, so they are
            // saved with the slot.
            foreach (int flag in flags)
                Dialoguer.SetGlobalBoolean(flag, true);
        });
        Keys(KeyCode.Return, KeyCode.Return, KeyCode.Return);
        Assert.Equal(progress, Menu.characterSelectCharacters[hero].progressText.text);
    }

    [Fact]
    public void BackButtonsWalkThePanelsBackToTheTitle()
    {
        BootToMenu();
        Keys(KeyCode.Return, KeyCode.Return, KeyCode.Return, KeyCode.Return);
        Assert.True(Menu.difficultySelectPanel.activeSelf);

        // In each panel the back entry sits at the bottom, so each step presses Down up to it and
        // then Return.
        Keys(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
        Assert.True(Menu.characterSelectPanel.activeSelf && !Menu.difficultySelectPanel.activeSelf);
        Keys(KeyCode.DownArrow, KeyCode.Return);
        Assert.True(Menu.startMenuPanel.activeSelf && PauseMenuManager.instance.isSaveLoadMenuActive);
        Keys(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
        Assert.True(Menu.gameModePanel.activeSelf && !PauseMenuManager.instance.isSaveLoadMenuActive);
        Keys(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
        Assert.True(Menu.titleScreenCanvasGroup.gameObject.activeSelf);
        Assert.Equal("StartButton", Selected);
        Assert.Empty(Engine.Errors);
    }

    // ---- helpers ----

    static string ActiveScene
    {
        get { return SceneManager.GetActiveScene().name; }
    }

    static MainMenuController Menu
    {
        // The controller is looked up on every access, so after a scene reload this returns the
        // new controller, or null while none exists.
        get { return Object.FindObjectOfType<MainMenuController>(); }
    }

    static string Selected
    {
        // This throws if nothing is selected, which turns a lost selection into a test failure.
        get { return EventSystem.current.currentSelectedGameObject.name; }
    }

    /// <summary>
    /// Boots and runs until the main menu has started.
    /// </summary>
    static void BootToMenu()
    {
        GameHost.Boot();
        Assert.True(RunUntil(() => ActiveScene == "MainMenu", 10f));
        // The extra step lets the menu objects finish starting before a test reads them.
        Engine.Step();
    }

    static void Keys(params KeyCode[] keys)
    {
        foreach (KeyCode key in keys)
            Press(key);
    }

    static SaveSlot[] Slots()
    {
        // FindObjectsOfType gives no set order, so the slots are sorted so that index 0 is slot 0.
        return Object.FindObjectsOfType<SaveSlot>().OrderBy(s => s.saveSlotIndex).ToArray();
    }

    /// <summary>
    /// Writes a story save in the slot from a fresh game state changed by the setup.
    /// </summary>
    static void WriteSave(int slot, Action<GameDataManager> setup)
    {
        var data = GameDataManager.instance;
        // The reset keeps state from the boot, or from an earlier write, out of the save.
        data.ResetGameDataManager();
        setup(data);
        // Mode and slot are set after setup, so setup cannot change where or how the save is
        // written. For example, WriteSave(1, ...) writes slot 1.
        data.currentGameMode = GameDataManager.GAMEMODES.STORY;
        data.currentSaveSlot = slot;
        data.SaveGame();
    }
}

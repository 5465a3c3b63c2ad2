/*
 * Plays victories, defeats, Arcade and Boss Rush runs, achievements, notices and the leaderboards
 * view, then checks the result screens, the saved high scores and PlatformServices' achievements
 * and leaderboards. BattleSetup starts a level; Win or BattleEnd(false) ends it. Each screen is
 * awaited with RunUntil and a timeout, and after a second of engine time Return confirms it.
 * Dialogue-driven cases write their own dialogue file with UseDialogues before booting, and the
 * assist case reuses OptionsTests' menu helpers.
 */
using System;
using System.IO;
using System.Linq;
using Platform;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Results and runs: victory (16), defeat (17), the arcade run (18), the boss rush run (19),
/// achievements and notices (27), the leaderboards view (28), then the rules they rest on.
/// </summary>
public class ResultsTests : World
{

    // ---- one test per job ----

    [Fact]
    public void VictoryCountsUpSavesTheHighScoreAndGoesToLevelSelect()
    {
        BattleSetup.Fight(0);
        var victory = VictoryScreenManager.instance;
        float bossScore = BattleSetup.Boss.enemyData.bossScore;
        BattleSetup.Win();

        Assert.True(RunUntil(() => victory.victoryScreenPanelObject.activeSelf, 5f));
        // Catches the count-up mid-way: the boss score text is not empty yet not at its final
        // value.
        Assert.True(RunUntil(() => victory.bossScoreText.text != "" && victory.bossScoreText.text != bossScore.ToString(), 3f));
        Assert.True(RunUntil(() => victory.victoryConfirmUI.activeSelf, 15f));
        Assert.Equal(bossScore.ToString(), victory.bossScoreText.text);
        Assert.Matches(@"^0:0:\d+$", victory.totalTimeText.text);
        Assert.Equal("100%", victory.remainingHealthText.text);
        // The expected total is (boss score plus 20%) × 2 × 2. A boss score of 1000, for example,
        // gives 1200 × 4 = 4800.
        int total = (int)((bossScore + bossScore * 0.2f) * 2f * 2f);
        Assert.Equal(Score(total), victory.totalScoreText.text);
        Assert.Equal(Score(total), victory.highScoreText.text);
        // Level 0's total is saved as wolfHighscore; on a fresh save it is also the high score
        // shown.
        Assert.Equal(total, SaveLoadManager.LoadHighscores(GameDataManager.instance).wolfHighscore);

        // A second passes before Return so the confirm UI is taking input.
        Engine.Run(1f);
        Press(KeyCode.Return);
        Assert.False(victory.victoryScreenPanelObject.activeSelf);
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "Level Select", 4f));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DefeatWindowTriesTheLevelAgain()
    {
        BattleSetup.Fight(3);
        var victory = VictoryScreenManager.instance;
        BattleManager level = BattleSetup.Manager;
        level.BattleEnd(false);

        Assert.True(RunUntil(() => victory.defeatCanvasGroup.gameObject.activeSelf && victory.defeatCanvasGroup.alpha >= 1f, 5f));
        // Defeat plays music clip 10 on the non-looping source.
        Assert.Equal(AudioManager.instance.musicClips[10], AudioManager.instance.nonLoopingMusicSource.clip);
        Assert.True(victory.levelSelectButton.activeSelf);
        Assert.False(victory.mainMenuButton.activeSelf);
        Press(KeyCode.Return);

        // The old BattleManager compares equal to null once destroyed, and a new one exists, so
        // the level really reloaded.
        Assert.True(RunUntil(() => level == null && BattleSetup.Manager != null, 4f));
        Assert.Equal("Level_3", SceneManager.GetActiveScene().name);
        Assert.False(victory.defeatCanvasGroup.gameObject.activeSelf);
        Assert.True(RunUntil(() => BattleSetup.Hero != null && !BattleSetup.Hero.isOnHold, 30f));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ArcadeRunGoesThroughTheBossesInOrderToTheResults()
    {
        BootToMenu();
        // Title keys that start an Arcade run.
        Keys(KeyCode.Return, KeyCode.DownArrow, KeyCode.Return, KeyCode.Return, KeyCode.Return);
        GameDataManager data = GameDataManager.instance;
        Assert.Equal(GameDataManager.GAMEMODES.ARCADE, data.currentGameMode);
        var victory = VictoryScreenManager.instance;

        for (int level = 0; level < 13; level++)
        {
            Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "Level_" + level, 10f));
            Assert.Equal(LevelScene.LevelBosses[level], data.currentBoss);
            Assert.True(RunUntil(() => BattleSetup.Boss != null && !BattleSetup.Boss.isOnHold, 30f));
            BattleSetup.Win();
            Assert.True(RunUntil(() => victory.victoryConfirmUI.activeSelf, 20f));
            Engine.Run(1f);
            Press(KeyCode.Return);
            // Only the first 12 levels are checked here; after the last confirm the Arcade results
            // take over, and the total below covers level 12.
            if (level < 12)
                Assert.Equal(4800, data.GetArcadeScore(level));
        }

        var arcade = ArcadeScreenManager.instance;
        Assert.True(arcade.arcadeFinishedPanel.activeSelf);
        Assert.True(data.bossRushEnabled);
        Assert.Equal("Boss Rush Mode Unlocked!", EventNotifierManager.instance.notifierText.text);
        Assert.True(PlatformServices.GetAchievement("ACH_15"));
        int total = data.GetTotalAradeScore();
        Assert.Equal(13 * 4800, total);
        // The total counts up on the results panel, so the test waits for the final formatted
        // value.
        Assert.True(RunUntil(() => arcade.total_Score.text == Score(total), 6f));
        Assert.Equal("4,800", arcade.level_5_Score.text);

        Engine.Run(1f);
        Press(KeyCode.Return);
        Assert.False(arcade.arcadeFinishedPanel.activeSelf);
        // Confirming the results uploads the run total once to the Arcade leaderboard, under the
        // player's name.
        Assert.Equal(("Player", total), PlatformServices.GetScores("Arcade").Single());
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// A fight of over 5 minutes has a time multiplier of 500 / its seconds: the arcade score kept for the level is
    /// the total the victory screen showed, however long the screen stays open.
    /// </summary>
    [Fact]
    public void ALongArcadeFightKeepsTheTotalTheVictoryScreenShowed()
    {
        BattleSetup.Enter(0, mode: GameDataManager.GAMEMODES.ARCADE);
        Assert.True(RunUntil(() => !BattleSetup.Boss.isOnHold, 30f));
        // Holding the boss for 300 s pushes the fight past five minutes without the boss acting.
        BattleSetup.Boss.isOnHold = true;
        Engine.Run(300f);
        BattleSetup.Boss.isOnHold = false;
        BattleSetup.Win();
        var victory = VictoryScreenManager.instance;
        Assert.True(RunUntil(() => victory.victoryConfirmUI.activeSelf, 20f));
        Assert.Matches(@"^0:5:\d+$", victory.totalTimeText.text);
        int shown = int.Parse(victory.totalScoreText.text.Replace(",", ""));
        // The range allows for the exact seconds past five minutes in the time multiplier.
        Assert.InRange(shown, 3600, 4000);

        // Ten more seconds on the open screen must not change the score kept when it is confirmed.
        Engine.Run(10f);
        Press(KeyCode.Return);
        Assert.Equal(shown, GameDataManager.instance.GetArcadeScore(0));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void BossRushRunChainsShuffledBossesUntilADefeat()
    {
        BootToMenu();
        GameDataManager data = GameDataManager.instance;
        // Boss Rush must be unlocked before the menu path below can select it.
        data.EnableBossRushMode();
        Keys(KeyCode.Return, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return, KeyCode.Return, KeyCode.Return);
        Assert.Equal(GameDataManager.GAMEMODES.BOSSRUSH, data.currentGameMode);
        var bossRush = BossRushScreenManager.instance;
        int[] levels = bossRush.bossRushLevels;
        // The run's level order is a shuffle of 0 to 12: each level appears once.
        Assert.Equal(Enumerable.Range(0, 13), levels.OrderBy(l => l));
        var victory = VictoryScreenManager.instance;

        // The first boss is beaten: its total joins the run, and the boss rush screen leads on.
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "Level_" + levels[0], 10f));
        Assert.Equal(LevelScene.LevelBosses[levels[0]], data.currentBoss);
        Assert.True(RunUntil(() => BattleSetup.Boss != null && !BattleSetup.Boss.isOnHold, 30f));
        BattleSetup.Win();
        Assert.True(RunUntil(() => victory.victoryConfirmUI.activeSelf, 20f));
        Engine.Run(1f);
        Press(KeyCode.Return);
        Assert.True(bossRush.bossRushFinishedPanel.activeSelf);
        Assert.Equal("1", bossRush.bossesDefeatedText.text);
        Assert.True(RunUntil(() => bossRush.totalScoreText.text == "4,800", 5f));
        Engine.Run(3f);
        Press(KeyCode.Return);

        // The hero falls to the second boss: a tenth of its score joins the run, which ends in the
        // main menu.
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "Level_" + levels[1], 4f));
        Assert.Equal(LevelScene.LevelBosses[levels[1]], data.currentBoss);
        Assert.True(RunUntil(() => BattleSetup.Boss != null && !BattleSetup.Boss.isOnHold, 30f));
        BattleSetup.Manager.BattleEnd(false);
        Assert.True(RunUntil(() => bossRush.bossRushFinishedPanel.activeSelf, 5f));
        Assert.Equal("1", bossRush.bossesDefeatedText.text);
        // The defeat adds 100 (a tenth of the boss score) to the 4800 from the win, and the
        // bosses-defeated count stays at 1.
        Assert.True(RunUntil(() => bossRush.totalScoreText.text == "4,900", 5f));
        Engine.Run(3f);
        Press(KeyCode.Return);
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 4f));
        // The run's total becomes the saved Boss Rush high score.
        Assert.Equal(4900, SaveLoadManager.LoadHighscores(data).bossRushHighscore);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AchievementIsKeptAcrossLaunchesAndNoticesShowInTurn()
    {
        // A dialogue whose only message unlocks achievement 3 once it plays.
        UseDialogues("dialogue 1\n    message UNLOCKACHIEVEMENT|3\n");
        BootToMenu();
        DialogueManager.instance.StartDialogue(1);
        Engine.Step();
        Assert.Equal(new[] { "ACH_3" }, PlatformServices.ListAchievements());

        // The next launch starts from a blank platform account and sends it the saved unlock.
        BootToMenu();
        Assert.True(GameDataManager.instance.GetAchievementState(3));
        Assert.Equal(new[] { "ACH_3" }, PlatformServices.ListAchievements());
        // Output captures the console text printed while the achievements panel opens.
        Assert.Contains("unlocked: ACH_3", Output(() => AchievementManager.instance.OpenAchievementsPanel()));

        var notifier = EventNotifierManager.instance;
        notifier.StartNotify("Boss Rush Mode Unlocked!");
        // The second notice waits in turn; it must not replace the first while the first shows.
        notifier.StartNotify("Second notice");
        Engine.Step();
        Assert.True(notifier.notifierObject.activeSelf);
        Assert.Equal("Boss Rush Mode Unlocked!", notifier.notifierText.text);
        Engine.Run(1f);
        Assert.Equal("Boss Rush Mode Unlocked!", notifier.notifierText.text);
        Assert.True(RunUntil(() => !notifier.notifierObject.activeSelf, 5f));
        Assert.True(RunUntil(() => notifier.notifierText.text == "Second notice", 1f));
        // Showing the second notice plays a one-shot from round-robin sound 22.
        Assert.Contains(AudioManager.instance.sfxSource.oneShotsPlayed.Last(), AudioManager.instance.roundRobinSFX[22].audioClips);
        Assert.True(notifier.notifierObject.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void LeaderboardsViewListsThePlatformScores()
    {
        BootToMenu();
        // A rival score is uploaded straight to the platform, and the player's score goes through
        // the game's manager.
        PlatformServices.UploadScore("Arcade", "Rival", 90000);
        LeaderboardsManager.instance.AddScoreToLeaderboards(12345);

        // Title keys that lead to the leaderboards item; the Return below opens the platform
        // overlay, whose text is captured.
        Keys(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow);
        string shown = Output(() => Press(KeyCode.Return));

        Assert.Contains("Platform overlay: Arcade", shown);
        int first = shown.IndexOf("1. Rival 90000");
        // Rows are ranked by score, highest first.
        Assert.True(first >= 0 && first < shown.IndexOf("2. Player 12345"));
        Assert.Empty(Engine.Errors);
    }

    // ---- rules and branches ----

    /// <summary>
    /// Each boss has its own high score: a better total is shown and saved as the new one, a lower
    /// total leaves the saved one shown and kept.
    /// </summary>
    [Theory]
    [InlineData(5, "sandwormHighscore", 0)]
    [InlineData(5, "sandwormHighscore", 1000000)]
    [InlineData(12, "creatorHighscore", 1000000)]
    public void VictorySavesTheBossHighScoreOnlyWhenItIsBeaten(int level, string field, int saved)
    {
        BattleSetup.Fight(level);
        GameDataManager data = GameDataManager.instance;
        // Reflection writes the preset high score to the named field, and SaveHighscores puts it
        // on disk before the win.
        typeof(GameDataManager).GetField(field).SetValue(data, saved);
        data.SaveHighscores();
        var victory = VictoryScreenManager.instance;
        BattleSetup.Win();
        Assert.True(RunUntil(() => victory.victoryConfirmUI.activeSelf, 20f));

        // These bosses' victories total 1200 × 2 × 2 = 4800. A saved 0 is beaten and replaced; a
        // saved 1000000 stays shown and saved.
        int total = (int)(1200f * 2f * 2f);
        int best = Math.Max(total, saved);
        Assert.Equal(Score(total), victory.totalScoreText.text);
        Assert.Equal(Score(best), victory.highScoreText.text);
        Assert.Equal(best, typeof(TowertaleScoreData).GetField(field).GetValue(SaveLoadManager.LoadHighscores(data)));
    }

    /// <summary>
    /// A lost arcade or boss rush fight still records a tenth of the boss score, raised by the
    /// difficulty, and opens that mode's results screen.
    /// </summary>
    [Theory]
    [InlineData(GameDataManager.GAMEMODES.ARCADE, GameDataManager.DIFFICULTY.Novice, 100)]
    [InlineData(GameDataManager.GAMEMODES.ARCADE, GameDataManager.DIFFICULTY.Nightmare, 150)]
    [InlineData(GameDataManager.GAMEMODES.BOSSRUSH, GameDataManager.DIFFICULTY.Heroic, 120)]
    public void DefeatInARunRecordsATenthOfTheBossScore(GameDataManager.GAMEMODES mode, GameDataManager.DIFFICULTY difficulty, int score)
    {
        BattleSetup.Enter(2, GameDataManager.CHARACTERS.Paladin, mode, difficulty);
        Assert.True(RunUntil(() => !BattleSetup.Boss.isOnHold, 30f));
        BattleSetup.Manager.BattleEnd(false);
        // Four seconds let the defeat reach the mode's results screen.
        Engine.Run(4f);

        GameDataManager data = GameDataManager.instance;
        if (mode == GameDataManager.GAMEMODES.ARCADE)
        {
            // Novice records 100, Heroic 120 and Nightmare 150, so the tenth is scaled by 1.2 and
            // 1.5 on those difficulties.
            Assert.Equal(score, data.GetArcadeScore(2));
            Assert.True(ArcadeScreenManager.instance.arcadeFinishedPanel.activeSelf);
            Assert.Equal(score.ToString(), ArcadeScreenManager.instance.level_2_Score.text);
        }
        else
        {
            Assert.Equal(score, data.GetTotalBossRushScore());
            Assert.True(BossRushScreenManager.instance.bossRushFinishedPanel.activeSelf);
        }
        // In these modes the usual defeat window stays hidden.
        Assert.False(VictoryScreenManager.instance.defeatCanvasGroup.gameObject.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// Out of free mode the defeat window offers the main menu instead of the level select; the
    /// arrows pass over the hidden button.
    /// </summary>
    [Theory]
    [InlineData(GameDataManager.GAMEMODES.FREE, "Level Select")]
    [InlineData(GameDataManager.GAMEMODES.STORY, "MainMenu")]
    public void DefeatWindowLeadsToTheModesMenu(GameDataManager.GAMEMODES mode, string scene)
    {
        BattleSetup.Fight(1);
        // The mode is changed after the fight starts, so the defeat window reads the mode only
        // when it opens.
        GameDataManager.instance.currentGameMode = mode;
        BattleSetup.Manager.BattleEnd(false);
        var victory = VictoryScreenManager.instance;
        Assert.True(RunUntil(() => victory.defeatCanvasGroup.alpha >= 1f, 5f));

        // Down then Return reaches the one visible second button; the hidden one is skipped.
        Keys(KeyCode.DownArrow, KeyCode.Return);
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == scene, 4f));
        Assert.False(victory.defeatCanvasGroup.gameObject.activeSelf);
    }

    [Fact]
    public void StoryVictoryPlaysThePostBattleDialogueAndSaves()
    {
        WinStoryFight(1, GameDataManager.CHARACTERS.Paladin);
        var dialogue = DialogueManager.instance;
        string save = Application.persistentDataPath + "TTSav" + GameDataManager.instance.currentSaveSlot + ".boi";
        // The save file is deleted first, so its presence afterwards proves the victory confirm
        // wrote it.
        File.Delete(save);
        Engine.Run(1f);
        Press(KeyCode.Return);

        Assert.True(dialogue.isDialogueActive);
        Assert.Equal(21, dialogue.currentlyPlayingDialogue);
        // The post-battle dialogue is number 21, and it sets global boolean 3.
        Assert.True(Dialoguer.GetGlobalBoolean(3));
        Assert.True(File.Exists(save));
        NextLine();
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "Level_2", 10f));
        Assert.Equal(GameDataManager.BOSSES.Minotaur, GameDataManager.instance.currentBoss);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// A story level's fight, as the story plays it: its opening dialogue, then (after the setup, if any) the boss's last
    /// blow; returns once the victory screen asks for confirmation.
    /// </summary>
    static void WinStoryFight(int level, GameDataManager.CHARACTERS hero, Action setup = null)
    {
        BattleSetup.Enter(level, hero, GameDataManager.GAMEMODES.STORY);
        var dialogue = DialogueManager.instance;
        Assert.True(RunUntil(() => dialogue.isDialogueActive, 10f));
        // Presses through the opening dialogue until it ends, as a player would, so the fight can
        // begin.
        while (dialogue.isDialogueActive)
            NextLine();
        Assert.True(RunUntil(() => BattleSetup.Manager.isInBattle && !BattleSetup.Boss.isOnHold, 30f));
        // Setup runs once the fight has begun and before the win, for example to use assists
        // mid-fight.
        setup?.Invoke();
        BattleSetup.Win();
        Assert.True(RunUntil(() => VictoryScreenManager.instance.victoryConfirmUI.activeSelf, 20f));
    }

    /// <summary>
    /// The Assassin's last victory plays the story's ending: boss rush opens, its notice shows and hides by itself,
    /// and the hero's achievement unlocks, with the story's last (19) only when no assist was used.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void StoryEndingUnlocksBossRushAndTheHerosAchievements(bool assistUsed)
    {
        WinStoryFight(12, GameDataManager.CHARACTERS.Assassin, assistUsed ? () =>
        {
            Press(KeyCode.Escape);
            // Raising Player HP in the Assist menu marks assists as used for the rest of the run.
            OptionsTests.Choose("Assist");
            OptionsTests.MoveTo("Player HP");
            Press(KeyCode.RightArrow);
            OptionsTests.Choose("Back");
            Press(KeyCode.Escape);
        } : null);
        var dialogue = DialogueManager.instance;
        Engine.Run(1f);
        Press(KeyCode.Return);
        // Confirming the final victory plays ending dialogue 223.
        Assert.Equal(223, dialogue.currentlyPlayingDialogue);
        NextLine();

        var notifier = EventNotifierManager.instance;
        Assert.True(RunUntil(() => notifier.notifierObject.activeSelf, 1f));
        Assert.Equal("Boss Rush Mode Unlocked!", notifier.notifierText.text);
        Assert.True(RunUntil(() => !notifier.notifierObject.activeSelf, 6f));
        Assert.True(GameDataManager.instance.bossRushEnabled);
        // ACH_3 unlocks either way; ACH_19 is added only when no assist was used.
        Assert.Equal(assistUsed ? new[] { "ACH_3" } : new[] { "ACH_3", "ACH_19" }, PlatformServices.ListAchievements());
        Assert.Equal("Credits", SceneManager.GetActiveScene().name);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// The arcade's last boss unlocks the hero's arcade achievement and boss rush; the notice shows
    /// only on the first unlock. The results play their music to the end.
    /// </summary>
    [Theory]
    [InlineData(GameDataManager.CHARACTERS.Archer, 16, false)]
    [InlineData(GameDataManager.CHARACTERS.Mage, 17, true)]
    [InlineData(GameDataManager.CHARACTERS.Assassin, 18, false)]
    public void ArcadeEndUnlocksTheHerosAchievement(GameDataManager.CHARACTERS hero, int achievement, bool bossRushWasOpen)
    {
        BattleSetup.Enter(12, hero, GameDataManager.GAMEMODES.ARCADE);
        GameDataManager data = GameDataManager.instance;
        // Presets whether Boss Rush was already open, which decides whether the unlock notice
        // shows.
        data.bossRushEnabled = bossRushWasOpen;
        Assert.True(RunUntil(() => !BattleSetup.Boss.isOnHold, 30f));
        BattleSetup.Win();
        Assert.True(RunUntil(() => VictoryScreenManager.instance.victoryConfirmUI.activeSelf, 20f));
        Engine.Run(1f);
        Press(KeyCode.Return);

        Assert.Equal(new[] { "ACH_" + achievement }, PlatformServices.ListAchievements());
        Assert.True(data.bossRushEnabled);
        Assert.Equal(!bossRushWasOpen, EventNotifierManager.instance.notifierObject.activeSelf);
        Assert.True(ArcadeScreenManager.instance.arcadeFinishedPanel.activeSelf);

        // The results music goes on past the fade that stopped the victory music.
        Engine.Run(3f);
        AudioManager audio = AudioManager.instance;
        Assert.True(audio.nonLoopingMusicSource.isPlaying);
        // Music clip 9 is still playing on the non-looping source three seconds later.
        Assert.Same(audio.musicClips[9], audio.nonLoopingMusicSource.clip);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void BeatingTheLastUnbeatenBossUnlocksTheAllBossesAchievement()
    {
        BattleSetup.Fight(1);
        GameDataManager data = GameDataManager.instance;
        // Reflection sets every bool field ending in "Defeated", except slimeKingDefeated, to true
        // before this fight.
        foreach (var flag in typeof(GameDataManager).GetFields().Where(f => f.Name.EndsWith("Defeated") && f.FieldType == typeof(bool)))
            flag.SetValue(data, flag.Name != "slimeKingDefeated");
        var drive = new BossDriver(BattleSetup.Boss);
        // BossDriver plays the fight until victory, within 60 s.
        Assert.True(drive.RunUntilVictory(60f));

        Assert.True(PlatformServices.GetAchievement("ACH_12"));
        // The unlock is kept both on the platform and in the saved system data.
        Assert.True(SaveLoadManager.LoadSystemData(data).achievementsUnlocked[12]);
        Assert.True(RunUntil(() => VictoryScreenManager.instance.victoryScreenOpen, 10f));
    }

    [Theory]
    [InlineData(3, false, true)]
    [InlineData(19, false, true)]
    [InlineData(19, true, false)]
    public void DialogueUnlocksAnAchievementUnlessAssistIsUsedForTheLast(int achievement, bool assistUsed, bool unlocked)
    {
        UseDialogues("dialogue 1\n    message UNLOCKACHIEVEMENT|" + achievement + "\n");
        BootToMenu();
        GameDataManager.instance.assistUsed = assistUsed;
        DialogueManager.instance.StartDialogue(1);
        Engine.Step();

        // The platform and the save must agree on whether the achievement unlocked.
        Assert.Equal(unlocked, PlatformServices.GetAchievement("ACH_" + achievement));
        Assert.Equal(unlocked, SaveLoadManager.LoadSystemData(GameDataManager.instance).achievementsUnlocked[achievement]);
    }

    [Fact]
    public void AnAchievementOnlyThePlatformHoldsIsSavedAtTheMenuStart()
    {
        GameHost.Boot();
        // The platform holds ACH_7 before the main menu starts, while the save does not.
        PlatformServices.SetAchievement("ACH_7");
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 15f));
        Engine.Step();

        // At the menu start the platform's unlock is copied into the save.
        Assert.True(SaveLoadManager.LoadSystemData(GameDataManager.instance).achievementsUnlocked[7]);
        Assert.Equal(new[] { "ACH_7" }, PlatformServices.ListAchievements());
    }

    /// <summary>
    /// The boss rush screen goes on to the next level while every boss so far was beaten and a level
    /// is left; a defeat or the last level ends the run in the main menu, keeping its high score.
    /// </summary>
    [Theory]
    [InlineData(1, 0, true)]
    [InlineData(5, 4, true)]
    [InlineData(0, 0, false)]
    [InlineData(4, 4, false)]
    [InlineData(13, 12, false)]
    public void BossRushScreenLeadsToTheNextBossOrEndsTheRun(int bossesDefeated, int levelIndex, bool goesOn)
    {
        BootToMenu();
        GameDataManager data = GameDataManager.instance;
        var bossRush = BossRushScreenManager.instance;
        data.currentGameMode = GameDataManager.GAMEMODES.BOSSRUSH;
        data.bossRushBossesDefeated = bossesDefeated;
        data.currentDifficulty = GameDataManager.DIFFICULTY.Novice;
        // Sets the run's score directly; the screen must show it, formatted, as 2,500.
        data.AddBossRushScore(2500);
        bossRush.bossRushLevelIndex = levelIndex;
        bossRush.bossRushStarted = true;

        bossRush.StartBossRushScreen();
        Engine.Run(5f);
        Assert.Equal(bossesDefeated.ToString(), bossRush.bossesDefeatedText.text);
        Assert.Equal("2,500", bossRush.totalScoreText.text);
        Press(KeyCode.Return);

        // The run goes on only when bossesDefeated equals levelIndex + 1 and a level remains.
        // (1,0) and (5,4) go on. (0,0) and (4,4) mean the boss at that index was not beaten.
        // (13,12) is the last level.
        string next = goesOn ? "Level_" + bossRush.bossRushLevels[levelIndex + 1] : "MainMenu";
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == next && !bossRush.bossRushFinishedPanel.activeSelf, 5f));
        // The level index moves forward only when the run goes on.
        Assert.Equal(goesOn ? levelIndex + 1 : levelIndex, bossRush.bossRushLevelIndex);
        if (goesOn)
            Assert.Equal(LevelScene.LevelBosses[bossRush.bossRushLevels[levelIndex + 1]], data.currentBoss);
        // In every case the run's score is saved as the Boss Rush high score.
        Assert.Equal(2500, SaveLoadManager.LoadHighscores(data).bossRushHighscore);
    }

    // ---- helpers ----

    static void BootToMenu()
    {
        GameHost.Boot();
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 15f));
        // One step after the scene loads lets the menu finish its start.
        Engine.Step();
    }

    static string Score(int score)
    {
        // Thousands are grouped with the current culture's separator, which these asserts expect
        // to be a comma: 4800 becomes "4,800" and 0 becomes "0".
        return string.Format("{0:#,###0}", score);
    }

    /// <summary>
    /// Waits for the current line to be shown, then presses a key to go on.
    /// </summary>
    static void NextLine()
    {
        // Waits until the line is fully shown, or the dialogue has ended, so the press acts on a
        // shown line.
        Assert.True(RunUntil(() => DialogueManager.instance.textHasBeenDisplayed || !DialogueManager.instance.isDialogueActive, 5f));
        Press(KeyCode.Return);
    }

    static void Keys(params KeyCode[] keys)
    {
        foreach (KeyCode key in keys)
            Press(key);
    }

    /// <summary>
    /// Dialogue data for one test: the shipped globals, then the given dialogues.
    /// </summary>
    void UseDialogues(string dialogues)
    {
        string shipped = Path.Combine(AppContext.BaseDirectory, "Data", "dialogues.txt");
        // Keeps the shipped file's lines before its first "dialogue " line, which hold the
        // globals.
        string globals = string.Join("\n", File.ReadLines(shipped).TakeWhile(line => !line.StartsWith("dialogue ")));
        string path = Path.Combine(dataPath, "dialogues.txt");
        File.WriteAllText(path, globals + "\n" + dialogues);
        // Dialoguer reads this test's file from the data folder.
        Dialoguer.DataPath = path;
    }
}

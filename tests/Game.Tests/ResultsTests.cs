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
public class ResultsTests : World, IDisposable
{
    void IDisposable.Dispose()
    {
        Dialoguer.DataPath = null;
        Dispose();
    }

    // ---- one test per job ----

    [Fact]
    public void Job27_AchievementIsKeptAcrossLaunchesAndNoticesShowInTurn()
    {
        UseDialogues("dialogue 1\n    message UNLOCKACHIEVEMENT|3\n");
        BootToMenu();
        DialogueManager.instance.StartDialogue(1);
        Engine.Step();
        Assert.Equal(new[] { "ACH_3" }, PlatformServices.ListAchievements());

        // The next launch starts from a blank platform account and sends it the saved unlock.
        BootToMenu();
        Assert.True(GameDataManager.instance.GetAchievementState(3));
        Assert.Equal(new[] { "ACH_3" }, PlatformServices.ListAchievements());
        Assert.Contains("unlocked: ACH_3", Output(() => AchievementManager.instance.OpenAchievementsPanel()));

        var notifier = EventNotifierManager.instance;
        notifier.StartNotify("Boss Rush Mode Unlocked!");
        notifier.StartNotify("Second notice");
        Engine.Step();
        Assert.True(notifier.notifierObject.activeSelf);
        Assert.Equal("Boss Rush Mode Unlocked!", notifier.notifierText.text);
        Engine.Run(1f);
        Assert.Equal("Boss Rush Mode Unlocked!", notifier.notifierText.text);
        notifier.notifierObject.GetComponent<NotifierHelper>().EndNotify(); // the notice animation's last event
        Assert.True(RunUntil(() => notifier.notifierText.text == "Second notice", 3f));
        Assert.True(notifier.notifierObject.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void Job28_LeaderboardsViewListsThePlatformScores()
    {
        BootToMenu();
        PlatformServices.UploadScore("Arcade", "Rival", 90000);
        LeaderboardsManager.instance.AddScoreToLeaderboards(12345);

        Keys(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow);
        string shown = Output(() => Press(KeyCode.Return));

        Assert.Contains("Platform overlay: Arcade", shown);
        Assert.True(shown.IndexOf("1. Rival 90000") < shown.IndexOf("2. Player 12345"));
        Assert.True(shown.IndexOf("1. Rival 90000") >= 0);
        Assert.Empty(Engine.Errors);
    }

    // ---- rules and branches ----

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

        Assert.Equal(unlocked, PlatformServices.GetAchievement("ACH_" + achievement));
        Assert.Equal(unlocked, SaveLoadManager.LoadSystemData(GameDataManager.instance).achievementsUnlocked[achievement]);
    }

    [Fact]
    public void AnAchievementOnlyThePlatformHoldsIsSavedAtTheMenuStart()
    {
        GameHost.Boot();
        PlatformServices.SetAchievement("ACH_7");
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 15f));
        Engine.Step();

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
        data.AddBossRushScore(2500);
        bossRush.bossRushLevelIndex = levelIndex;
        bossRush.bossRushStarted = true;

        bossRush.StartBossRushScreen();
        Engine.Run(5f);
        Assert.Equal(bossesDefeated.ToString(), bossRush.bossesDefeatedText.text);
        Assert.Equal("2,500", bossRush.totalScoreText.text);
        Press(KeyCode.Return);

        string next = goesOn ? "Level_" + bossRush.bossRushLevels[levelIndex + 1] : "MainMenu";
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == next && !bossRush.bossRushFinishedPanel.activeSelf, 5f));
        Assert.Equal(goesOn ? levelIndex + 1 : levelIndex, bossRush.bossRushLevelIndex);
        if (goesOn)
            Assert.Equal(LevelScene.LevelBosses[bossRush.bossRushLevels[levelIndex + 1]], data.currentBoss);
        Assert.Equal(2500, SaveLoadManager.LoadHighscores(data).bossRushHighscore);
    }

    // ---- helpers ----

    static void BootToMenu()
    {
        GameHost.Boot();
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 15f));
        Engine.Step();
    }

    static void Keys(params KeyCode[] keys)
    {
        foreach (KeyCode key in keys)
            Press(key);
    }

    /// <summary>
    /// What the game prints while the action runs.
    /// </summary>
    static string Output(Action action)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    /// <summary>
    /// Dialogue data for one test: the shipped globals, then the given dialogues.
    /// </summary>
    void UseDialogues(string dialogues)
    {
        string shipped = Path.Combine(AppContext.BaseDirectory, "Data", "dialogues.txt");
        string globals = string.Join("\n", File.ReadLines(shipped).TakeWhile(line => !line.StartsWith("dialogue ")));
        string path = Path.Combine(dataPath, "dialogues.txt");
        File.WriteAllText(path, globals + "\n" + dialogues);
        Dialoguer.DataPath = path;
    }
}

/*
 * Tests the free-mode level select and entering a stage. The tests drive the game with simulated
 * key presses through Press, advance simulated time with Engine.Run or RunUntil, and then read
 * scene objects and GameDataManager state. OpenLevelSelect boots the host, puts the game data into
 * free mode with a chosen unlock ceiling, loads the "Level Select" scene and returns its
 * LevelSelector. The stage tests use BattleSetup.Enter to go straight into a stage. Most tests end
 * by asserting that Engine.Errors is empty.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The free-mode level select and entering a stage.
/// </summary>
public class LevelTests : World
{
    /// <summary>Boots into "Level Select" in free mode with levels 0..maxLevel unlocked, as the main menu leads there.</summary>
    static LevelSelector OpenLevelSelect(int maxLevel)
    {
        GameHost.Boot();
        // The two fields below are set after Initialize, so any values Initialize gives them are
        // replaced by these.
        GameDataManager.instance.Initialize();
        GameDataManager.instance.maxFreeModeEnabled = maxLevel;
        GameDataManager.instance.currentGameMode = GameDataManager.GAMEMODES.FREE;
        LevelLoader.instance.LoadLevel("Level Select");
        // The selector is looked up only after one simulated second, giving the scene load time to
        // finish; earlier, FindObjectOfType would find nothing.
        Engine.Run(1f);
        return Object.FindObjectOfType<LevelSelector>();
    }

    [Fact]
    public void FreeModeLevelSelectLoadsTheChosenStageWithTheChosenHero()
    {
        LevelSelector tower = OpenLevelSelect(2);
        var controller = Object.FindObjectOfType<LevelSelectController>();

        // The cursor climbs over the unlocked stages only; the others show their lock.
        for (int i = 0; i < 4; i++)
            Press(KeyCode.UpArrow);
        // Four presses would go past the unlocked range, yet the index stops at 2, the ceiling
        // passed to OpenLevelSelect.
        Assert.Equal(2, tower.currentLevelIndex);
        Assert.True(tower.lockedObjects[3].activeSelf);
        Assert.False(tower.lockedObjects[2].activeSelf);

        // Accept opens the difficulty panel with the boss's stats; moving down picks Heroic.
        Press(KeyCode.Return);
        Engine.Run(1f);
        Assert.Equal(1f, controller.difficultySelectCanvasGroup.alpha);
        // Accepting stage 2 sets the current boss to the Minotaur.
        Assert.Equal(GameDataManager.BOSSES.Minotaur, GameDataManager.instance.currentBoss);
        Assert.Equal("Minotaur", controller.bossName.text);
        Assert.Contains("<sprite=0>", controller.bossStats.text);
        Press(KeyCode.DownArrow);
        // A single Down moves the difficulty to Heroic, and the boss name shown gains the
        // difficulty as a prefix.
        Assert.Equal(GameDataManager.DIFFICULTY.Heroic, GameDataManager.instance.currentDifficulty);
        Assert.Contains("Heroic Minotaur", controller.bossName.text);

        // Then the hero panel: down twice is the Mage, Return loads the stage with that hero.
        Press(KeyCode.Return);
        Engine.Run(1f);
        Assert.Equal(1f, controller.characterSelectCanvasGroup.alpha);
        Press(KeyCode.DownArrow);
        Press(KeyCode.DownArrow);
        Press(KeyCode.Return);
        // RunUntil polls for up to 10 simulated seconds until a PlayerControl exists, which means
        // the stage has loaded.
        Assert.True(RunUntil(() => Object.FindObjectOfType<PlayerControl>() != null, 10f));
        Assert.Equal("Level_2", SceneManager.GetActiveScene().name);
        Assert.Equal(PlayerControl.CHARACTERCLASS.Mage, Object.FindObjectOfType<PlayerControl>().currentClass);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EnteringAStoryStageSavesUnlocksPlacesHeroAndBossAndOpensWithDialogue()
    {
        BattleSetup.Enter(3, GameDataManager.CHARACTERS.Archer, GameDataManager.GAMEMODES.STORY);
        var level = Object.FindObjectOfType<LevelManager>();
        var battle = BattleSetup.Manager;

        Assert.Equal("Level_3", GameDataManager.instance.lastLevelLoaded);
        // The path is joined with no separator: persistentDataPath + "TTSav" + slot + ".boi", so
        // slot 0 gives "...TTSav0.boi".
        Assert.True(System.IO.File.Exists(Application.persistentDataPath + "TTSav" + GameDataManager.instance.currentSaveSlot + ".boi"));
        Assert.True(GameDataManager.instance.levelsData[3].isUnlocked);
        // The hero's GameObject lives in a loaded scene named after the chosen hero.
        Assert.Equal("Archer", BattleSetup.Hero.gameObject.scene.name);

        Assert.True(RunUntil(() => DialogueManager.instance.isDialogueActive, 5f));
        // The positions are compared to one decimal place, xUnit's precision argument.
        Assert.Equal(level.initialPlayerStartLocation.position.x, BattleSetup.Hero.transform.position.x, 1);
        Assert.Equal(battle.enemyStart.position.x, BattleSetup.Boss.transform.position.x, 1);
        Assert.True(RunUntil(() => FadeController.instance.fadeCanvasGroup.alpha <= 0f, 5f));
        // In story the fight waits for the dialogue's STARTLEVELBATTLE.
        Assert.False(battle.isInBattle);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(GameDataManager.GAMEMODES.FREE)]
    [InlineData(GameDataManager.GAMEMODES.ARCADE)]
    [InlineData(GameDataManager.GAMEMODES.BOSSRUSH)]
    public void BattleModesStartTheFightAtTheStartMarksWithoutDialogue(GameDataManager.GAMEMODES mode)
    {
        BattleSetup.Enter(6, GameDataManager.CHARACTERS.Assassin, mode);
        BattleManager battle = BattleSetup.Manager;

        Assert.True(RunUntil(() => battle.isInBattle, 5f));
        Assert.Equal(battle.playerStart.position.x, BattleSetup.Hero.transform.position.x, 1);
        Assert.Equal(battle.enemyStart.position.x, BattleSetup.Boss.transform.position.x, 1);
        // The boss must target the very same hero object, not just any PlayerControl.
        Assert.Same(BattleSetup.Hero, BattleSetup.Boss.TargetController);
        Assert.False(DialogueManager.instance.isDialogueActive);
        Assert.True(InputControlManager.instance.isInBattle);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TutorialKeyOnTheHeroPanelLoadsTheTutorialAndRemembersTheStage()
    {
        // This unlocks stages 0 and 1. Up, Return and Return then pick stage 1, accept the
        // difficulty panel and reach the hero panel.
        OpenLevelSelect(1);
        Press(KeyCode.UpArrow);
        Press(KeyCode.Return);
        Engine.Run(1f);
        Press(KeyCode.Return);
        Engine.Run(1f);

        // T on the hero panel loads the tutorial. The stage that was chosen, 1, is stored so the
        // game can return to it.
        Press(KeyCode.T);
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "Tutorial", 5f));
        Assert.True(PauseMenuManager.instance.isTutorialFromFreeMode);
        Assert.Equal(1, PauseMenuManager.instance.levelAfterTutorialFreeMode);
    }

    [Fact]
    public void TappingAnUnlockedStageOnTheTowerOpensItsDifficultyPanel()
    {
        OpenLevelSelect(5);
        var controller = Object.FindObjectOfType<LevelSelectController>();
        // A tap (mouse up on the stage, no drag) selects it, as the Up/Down cursor and Accept do.
        Object.FindObjectsOfType<LevelAreaButton>().Single(b => b.levelIndex == 4).OnMouseUp();
        Engine.Run(1f);
        Assert.Equal(GameDataManager.BOSSES.Golem, GameDataManager.instance.currentBoss);
        // The label shows a display name that differs from the enum name Golem.
        Assert.Equal("Ethereal Guardian", controller.bossName.text);
        Assert.Equal(1f, controller.difficultySelectCanvasGroup.alpha);
        // While the difficulty panel is open, the tower no longer takes input.
        Assert.False(controller.levelTowerInteractable);
        Assert.Empty(Engine.Errors);
    }
}

using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Gets a test to a running battle as the game does: boot, the mode, boss, hero and difficulty the menus would set,
/// then the level through LevelLoader (as LevelSelectController does).
/// </summary>
public static class BattleSetup
{
    /// <summary>Boots and loads Level_n; returns after the level and the hero scene are built.</summary>
    public static void Enter(int level, GameDataManager.CHARACTERS hero = GameDataManager.CHARACTERS.Paladin,
        GameDataManager.GAMEMODES mode = GameDataManager.GAMEMODES.FREE,
        GameDataManager.DIFFICULTY difficulty = GameDataManager.DIFFICULTY.Novice)
    {
        GameHost.Boot();
        GameDataManager data = GameDataManager.instance;
        // The main menu's start (MainMenuController.Start) reads the save files this way.
        data.Initialize();
        data.currentGameMode = mode;
        data.SetCurrentBoss(level);
        data.currentCharacter = hero;
        data.currentDifficulty = difficulty;
        LevelLoader.instance.LoadLevelFromIndex(level);
        Run(() => Object.FindObjectOfType<PlayerControl>() != null, 5f);
    }

    /// <summary>Enters Level_n and runs until the intro has released the boss and the hero.</summary>
    public static void Fight(int level, GameDataManager.CHARACTERS hero = GameDataManager.CHARACTERS.Paladin,
        GameDataManager.DIFFICULTY difficulty = GameDataManager.DIFFICULTY.Novice)
    {
        Enter(level, hero, GameDataManager.GAMEMODES.FREE, difficulty);
        Run(() => Boss && !Boss.isOnHold && Hero && !Hero.isOnHold, 30f);
    }

    public static PlayerControl Hero { get { return Object.FindObjectOfType<PlayerControl>(); } }
    public static EnemyBase Boss { get { return Object.FindObjectOfType<BattleManager>()?.enemyBase; } }
    public static BattleManager Manager { get { return Object.FindObjectOfType<BattleManager>(); } }
    public static BattleUIHandler Hud { get { return Object.FindObjectOfType<BattleUIHandler>(); } }

    /// <summary>Runs frames until the condition holds or the game time runs out; returns whether it held.</summary>
    public static bool Run(Func<bool> condition, float seconds)
    {
        float end = Time.unscaledTime + seconds;
        while (!condition())
        {
            if (Time.unscaledTime > end)
                return false;
            Engine.Step();
        }
        return true;
    }
}

public class BattleTests : World
{
    [Theory]
    [InlineData(0)] [InlineData(1)] [InlineData(2)] [InlineData(3)] [InlineData(4)] [InlineData(5)] [InlineData(6)]
    [InlineData(7)] [InlineData(8)] [InlineData(9)] [InlineData(10)] [InlineData(11)] [InlineData(12)]
    public void Scratch(int level)
    {
        foreach (GameDataManager.CHARACTERS c in new[] { GameDataManager.CHARACTERS.Paladin, GameDataManager.CHARACTERS.Mage })
        {
            BattleSetup.Fight(level, c);
            var b = BattleSetup.Boss;
            Vector3 p0 = b.transform.position;
            Engine.Run(4f);
            Console.WriteLine($"L{level} {c} released={!b.isOnHold} moved={(b.transform.position - p0).magnitude:F2} errs={Engine.Errors.Count}");
            foreach (var e in Engine.Errors.Select(e => e.ToString().Split('\n').Take(3).Aggregate((x, y) => x + " | " + y)).Distinct().Take(3)) Console.WriteLine("   " + e);
        }
    }
}

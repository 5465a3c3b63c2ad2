using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The boot scene's result screens: victory and defeat, arcade and boss rush.
/// </summary>
public static partial class Persistent
{
    public static void BuildResults(Transform root)
    {
        BuildVictoryScreen(root);
        BuildArcadeScreen(root);
        BuildBossRushScreen(root);
    }

    /// <summary>
    /// The victory panel (its texts count up, the confirm prompt shows at the end) and the defeat
    /// window, which PopUpManager opens as window 2.
    /// </summary>
    static void BuildVictoryScreen(Transform root)
    {
        var victory = Ui.Add<VictoryScreenManager>("VictoryScreenManager", root);

        GameObject panel = Ui.Obj("VictoryPanel", victory.transform, false);
        victory.victoryScreenPanelObject = panel;
        victory.bossScoreText = Ui.Tmp("Boss Score", panel.transform);
        victory.totalTimeText = Ui.Tmp("Time", panel.transform);
        victory.remainingHealthText = Ui.Tmp("Remaining Health", panel.transform);
        victory.bonusScoreText = Ui.Tmp("Bonus Score", panel.transform);
        victory.totalScoreText = Ui.Tmp("Total Score", panel.transform);
        victory.highScoreText = Ui.Tmp("High Score", panel.transform);
        victory.rewardGoldText = Ui.Tmp("Reward Gold", panel.transform);
        victory.victoryConfirmUI = Ui.Obj("Confirm Prompt", panel.transform, false);
        victory.confirmButton = Ui.Button("ConfirmButton", victory.victoryConfirmUI.transform, victory.VictoryConfirmButton, "Continue");

        CanvasGroup defeat = Ui.Group("DefeatWindow", victory.transform, 0f, false);
        victory.defeatCanvasGroup = defeat;
        Ui.Tmp("Defeat Title", defeat.transform, "DEFEAT");
        Button tryAgain = Ui.Button("TryAgainButton", defeat.transform, victory.DefeatTryAgainButton, "Try Again");
        Button levelSelect = Ui.Button("LevelSelectButton", defeat.transform, victory.DefeatLevelSelectButton, "Level Select");
        Button mainMenu = Ui.Button("MainMenuButton", defeat.transform, victory.DefeatMainMenuButton, "Main Menu");
        victory.levelSelectButton = levelSelect.gameObject;
        victory.mainMenuButton = mainMenu.gameObject;
        Ui.Chain(false, tryAgain, levelSelect, mainMenu);
        // The window opens on Try Again, so the keys work at once.
        defeat.gameObject.AddComponent<OnEnableEvent>().onEnable.AddListener(tryAgain.Select);

        // Windows 1 (Victory) and 2 (Defeat) of the menus' PopUpManager show these panels.
        PopUpManager popUps = root.GetComponentInChildren<PopUpManager>(true);
        popUps.popupWindows[1].objectToEnable = panel;
        popUps.popupWindows[2].objectToEnable = defeat.gameObject;
        popUps.popupWindows[2].windowCanvasGroup = defeat;
    }

    /// <summary>
    /// The arcade results: the score of each level and the run's total.
    /// </summary>
    static void BuildArcadeScreen(Transform root)
    {
        var arcade = Ui.Add<ArcadeScreenManager>("ArcadeScreenManager", root);
        GameObject panel = Ui.Obj("ArcadeFinishedPanel", arcade.transform, false);
        arcade.arcadeFinishedPanel = panel;
        TextMeshProUGUI[] levels = Ui.Many(13, i => Ui.Tmp("Level " + i + " Score", panel.transform));
        arcade.level_0_Score = levels[0];
        arcade.level_1_Score = levels[1];
        arcade.level_2_Score = levels[2];
        arcade.level_3_Score = levels[3];
        arcade.level_4_Score = levels[4];
        arcade.level_5_Score = levels[5];
        arcade.level_6_Score = levels[6];
        arcade.level_7_Score = levels[7];
        arcade.level_8_Score = levels[8];
        arcade.level_9_Score = levels[9];
        arcade.level_10_Score = levels[10];
        arcade.level_11_Score = levels[11];
        arcade.level_12_Score = levels[12];
        arcade.total_Score = Ui.Tmp("Total Score", panel.transform);
    }

    /// <summary>
    /// The boss rush screen, shown between bosses and at the run's end.
    /// </summary>
    static void BuildBossRushScreen(Transform root)
    {
        var bossRush = Ui.Add<BossRushScreenManager>("BossRushScreenManager", root);
        GameObject panel = Ui.Obj("BossRushFinishedPanel", bossRush.transform, false);
        bossRush.bossRushFinishedPanel = panel;
        bossRush.bossesDefeatedText = Ui.Tmp("Bosses Defeated", panel.transform);
        bossRush.totalScoreText = Ui.Tmp("Total Score", panel.transform);
        bossRush.highScoreText = Ui.Tmp("High Score", panel.transform);
    }
}

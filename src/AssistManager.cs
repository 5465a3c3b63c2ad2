/*
 * Drives the assist settings menu. A menu selection stores a row index, and AssistMenuItem routes
 * a direction string to the setter for that row. Each setter does nothing in ARCADE and BOSSRUSH
 * modes. Otherwise it steps a GameDataManager value by 0.25 within a clamp and mirrors it as a
 * percentage label. For HP and damage multipliers it also asks the live player or one enemy to
 * re-read its stats when a battle is running. ResetAssistValues restores every default, and
 * BackFromAssist hides the menu and reopens the pause menu.
 */
using UnityEngine;
using TMPro;

public class AssistManager : MonoBehaviour
{
    public static AssistManager instance { get; private set; }

    public GameObject assistMenuPanel;
    public GameObject[] assistMenuSelections;

    /// <summary>
    /// Active assist row, set by AssistSettingSelected and read by AssistMenuItem's switch: 0
    /// stamina, 1 player HP, 2 player damage, 3 enemy HP, 4 enemy damage, 5 game time.
    /// </summary>
    public int assistMenuIndex = 0;


    public TextMeshProUGUI infiniteStaminaValueText;

    public TextMeshProUGUI playerHPMultiplierValueText;
    public TextMeshProUGUI playerDmgMultiplierValueText;

    public TextMeshProUGUI enemyHPMultiplierValueText;
    public TextMeshProUGUI enemyDmgMultiplierValueText;

    public TextMeshProUGUI gameTimeValueText;

    #region Monobehaviours
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }
    #endregion

    #region Main Assist Menu Toggling
    public void AssistSettingSelected(int value)
    {
        AudioManager.instance.PlayRoundRobinSFX(2);

        assistMenuIndex = value;
    }

    public void BackFromAssist()
    {
        AudioManager.instance.PlayRoundRobinSFX(7);

        InputControlManager.instance.isInAssistMenu = false;

        for (int i = 0; i < assistMenuSelections.Length; i++)
        {
            assistMenuSelections[i].SetActive(false);
        }

        assistMenuPanel.SetActive(false);

        PauseMenuManager.instance.OpenPauseMenu();
    }
    #endregion

    #region Main Assist Menu Item Actions
    public void AssistMenuItem(string value)
    {
        AudioManager.instance.PlayRoundRobinSFX(10);

        // Any index outside 0-5 changes no setting, but the sound above still plays and assistUsed
        // is still updated below.
        switch (assistMenuIndex)
        {
            case 0:
                SetInfiniteStamina();
                break;
            case 1:
                SetPlayerHPMultiplierValue(value);
                break;
            case 2:
                SetPlayerDmgMultiplierValue(value);
                break;
            case 3:
                SetEnemyHPMultiplier(value);
                break;
            case 4:
                SetEnemyDmgMultiplier(value);
                break;
            case 5:
                SetGameTime(value);
                break;
        }

        // The |= makes the flag sticky: once it is set in a mode other than ARCADE or BOSSRUSH,
        // later presses never clear it. It is set even when the press changed nothing, for example
        // when a value was already at its clamp.
        GameDataManager.instance.assistUsed |= GameDataManager.instance.currentGameMode != GameDataManager.GAMEMODES.ARCADE && GameDataManager.instance.currentGameMode != GameDataManager.GAMEMODES.BOSSRUSH;
    }
    #endregion

    #region Assist Handlers
    public void SetInfiniteStamina()
    {
        if (GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.ARCADE || GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.BOSSRUSH)
        {
            return; // do not allow assists in arcade mode
        }
        else
        {
            // This setting toggles rather than steps, so the direction string is not used for it.
            GameDataManager.instance.isInfiniteStamina = !GameDataManager.instance.isInfiniteStamina;

            if (GameDataManager.instance.isInfiniteStamina)
            {
                infiniteStaminaValueText.text = "Enabled";
            }
            else
            {
                infiniteStaminaValueText.text = "Disabled";
            }
        }
    }

    public void SetPlayerHPMultiplierValue(string dir)
    {
        if (GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.ARCADE || GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.BOSSRUSH)
        {
            return; // do not allow assists in arcade mode
        }
        else
        {
            float playerHPValue = GameDataManager.instance.playerHPMultiplier;
            playerHPValue = ProcessValue(dir, playerHPValue);

            // The label shows the multiplier as a percentage; for example, 1.25 becomes "125%".
            playerHPMultiplierValueText.text = (playerHPValue * 100f).ToString() + "%";

            // The value is stored before ApplyPlayerChanges runs, so a live refresh happens after
            // GameDataManager already holds the new multiplier.
            GameDataManager.instance.playerHPMultiplier = playerHPValue;

            ApplyPlayerChanges();
        }
    }

    public void SetPlayerDmgMultiplierValue(string dir)
    {
        if (GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.ARCADE || GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.BOSSRUSH)
        {
            return; // do not allow assists in arcade mode
        }
        else
        {
            float playerDmgValue = GameDataManager.instance.playerDmgMultiplier;
            playerDmgValue = ProcessValue(dir, playerDmgValue);

            playerDmgMultiplierValueText.text = (playerDmgValue * 100f).ToString() + "%";

            GameDataManager.instance.playerDmgMultiplier = playerDmgValue;

            ApplyPlayerChanges();
        }
    }

    public void SetEnemyHPMultiplier(string dir)
    {
        if (GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.ARCADE || GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.BOSSRUSH)
        {
            return; // do not allow assists in arcade mode
        }
        else
        {
            float enemyHPValue = GameDataManager.instance.enemyHPMultiplier;
            enemyHPValue = ProcessValue(dir, enemyHPValue);

            enemyHPMultiplierValueText.text = (enemyHPValue * 100f).ToString() + "%";

            GameDataManager.instance.enemyHPMultiplier = enemyHPValue;

            // Only one enemy is refreshed, because ApplyEnemyChanges looks up a single EnemyBase.
            ApplyEnemyChanges();
        }
    }

    public void SetEnemyDmgMultiplier(string dir)
    {
        if (GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.ARCADE || GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.BOSSRUSH)
        {
            return; // do not allow assists in arcade mode
        }
        else
        {
            float enemyDmgValue = GameDataManager.instance.enemyDmgMultiplier;
            enemyDmgValue = ProcessValue(dir, enemyDmgValue);

            enemyDmgMultiplierValueText.text = (enemyDmgValue * 100f).ToString() + "%";

            GameDataManager.instance.enemyDmgMultiplier = enemyDmgValue;

            ApplyEnemyChanges();
        }
    }

    public void SetGameTime(string dir)
    {
        if (GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.ARCADE || GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.BOSSRUSH)
        {
            return; // do not allow assists in arcade mode
        }
        else
        {
            float gameTimeValue = GameDataManager.instance.gameTime;

            // Any string other than exactly "+" slows the game down.
            if (dir == "+")
            {
                gameTimeValue += 0.25f;
            }
            else
            {
                gameTimeValue -= 0.25f;
            }

            // Game time is clamped to 0.25-3.0, a lower ceiling than the 5.0 used for multipliers.
            // For example, 3.0 plus one "+" stays 3.0 and shows "300%".
            if (gameTimeValue <= 0.25f)
            {
                gameTimeValue = 0.25f;
            }
            else if (gameTimeValue >= 3f)
            {
                gameTimeValue = 3f;
            }

            gameTimeValueText.text = (gameTimeValue * 100f).ToString() + "%";

            GameDataManager.instance.gameTime = gameTimeValue;
        }
    }
    #endregion

    #region Helpers
    private float ProcessValue(string dir, float currValue)
    {
        float processedValue = currValue;

        // Any string other than exactly "+", including null or empty, counts as a decrease.
        if (dir == "+")
        {
            processedValue += 0.25f;
        }
        else
        {
            processedValue -= 0.25f;
        }

        // Clamped to 0.25-5.0 in 0.25 steps. From 1.0, it takes 16 increases to reach 5.0 and 3
        // decreases to reach 0.25.
        if (processedValue <= 0.25f)
        {
            processedValue = 0.25f;
        }
        else if (processedValue >= 5f)
        {
            processedValue = 5f;
        }

        return processedValue;
    }

    private void ApplyPlayerChanges()
    {
        // work out pipeline of actually affecting the player stats if player is in battle
        if (InputControlManager.instance.isInBattle)
        {
            PlayerControl player = FindObjectOfType<PlayerControl>();
            if (player)
            {
                player.AdjustPlayerStats();
            }
        }
    }

    private void ApplyEnemyChanges()
    {
        // work out pipeline of actually affecting the enemy stats if player is in battle
        if (InputControlManager.instance.isInBattle)
        {
            // FindObjectOfType returns a single EnemyBase, so with several enemies only one of
            // them gets AdjustEnemyStats here.
            EnemyBase enemy = FindObjectOfType<EnemyBase>();
            if (enemy)
            {
                enemy.AdjustEnemyStats();
            }
        }
    }

    /// <summary>
    /// Resets both the GameDataManager values and the labels so the UI matches the defaults. It
    /// does not touch assistUsed and does not refresh live player or enemy stats.
    /// </summary>
    public void ResetAssistValues()
    {
        GameDataManager.instance.isInfiniteStamina = false;

        GameDataManager.instance.playerHPMultiplier = 1f;
        GameDataManager.instance.playerDmgMultiplier = 1f;

        GameDataManager.instance.enemyHPMultiplier = 1f;
        GameDataManager.instance.enemyDmgMultiplier = 1f;

        GameDataManager.instance.gameTime = 1f;


        infiniteStaminaValueText.text = "Disabled";

        playerHPMultiplierValueText.text = "100%";
        playerDmgMultiplierValueText.text = "100%";

        enemyHPMultiplierValueText.text = "100%";
        enemyDmgMultiplierValueText.text = "100%";

        gameTimeValueText.text = "100%";
    }
    #endregion
}

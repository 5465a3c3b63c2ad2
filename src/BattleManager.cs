using System.Collections;
using UnityEngine;

/// <summary>
/// Runs one level's fight. In a battle level (arcade, free, boss rush) it waits for the hero's
/// scene, places hero and boss on their marks, fades the screen in and starts the fight; a story
/// level does the placing itself and calls StartFight when its dialogue says so. When either side
/// dies it ends the battle and opens the victory or defeat screen.
/// </summary>
public class BattleManager : MonoBehaviour
{
    /// <summary>
    /// The level's boss.
    /// </summary>
    public EnemyBase enemyBase;
    public EnemyBase enemyBaseAlly1;
    public EnemyBase enemyBaseAlly2;
    public EnemyBase enemyBaseAlly3;

    public Transform playerStart;
    public Transform enemyStart;

    /// <summary>
    /// Level-specific objects the boss uses, such as the SandWorm's wind in slot 0.
    /// </summary>
    public GameObject[] miscObjects;

    /// <summary>
    /// Set by LevelManager outside story mode: this manager then starts the fight by itself.
    /// </summary>
    [Space(10)]
    public bool isBattleLevel;
    /// <summary>
    /// Set last by LevelManager once the level is configured.
    /// </summary>
    public bool levelInitialized;
    /// <summary>
    /// Whether the level has allies fighting beside the hero.
    /// </summary>
    public bool spawnAllies;
    public bool isInBattle;
    public bool hasConcluded;

    /// <summary>
    /// Real seconds between the end of the fight and the result screen, so the death plays out.
    /// </summary>
    public float resultScreenDelay = 3f;

    private PlayerControl playerControl;
    private BattleUIHandler battleUIHandler;
    private bool hasStartedBattleLevel;
    private bool hasStartedFight;

    void Update()
    {
        if (!hasStartedBattleLevel && levelInitialized && isBattleLevel)
        {
            hasStartedBattleLevel = true;
            StartCoroutine(CorStartBattleLevel());
        }
    }

    /// <summary>
    /// Hands each side its opponent and lets the boss leave its waiting state. The battle HUD shows
    /// both icons and the boss's name, then plays its intro and releases both sides.
    /// </summary>
    public void StartFight()
    {
        if (!playerControl)
        {
            playerControl = FindObjectOfType<PlayerControl>();
        }

        if (!playerControl)
        {
            Debug.LogError("BattleManager.StartFight: no player in the scene.");
            return;
        }

        if (!battleUIHandler)
        {
            battleUIHandler = FindObjectOfType<BattleUIHandler>();
        }

        if (battleUIHandler)
        {
            if (!battleUIHandler.enemyBase)
            {
                battleUIHandler.enemyBase = enemyBase;
            }

            battleUIHandler.playerControl = playerControl;
            battleUIHandler.UpdatePlayerIcon(GameDataManager.instance.currentCharacter.ToString());
            battleUIHandler.UpdateEnemyIcon((int)GameDataManager.instance.currentBoss);
            battleUIHandler.UpdateEnemyName();
            battleUIHandler.battleStart = true;
        }

        // The boss's detection trigger may not have seen the hero yet, and every state needs its
        // target.
        enemyBase.Target = playerControl.transform;
        enemyBase.TargetController = playerControl;
        enemyBase.battleStart = true;

        if (spawnAllies)
        {
            StartAlly(enemyBaseAlly1);
            StartAlly(enemyBaseAlly2);
            StartAlly(enemyBaseAlly3);
        }

        hasConcluded = false;
        isInBattle = true;
        hasStartedFight = true;

        VictoryScreenManager.instance.Initialize(playerControl, enemyBase);
    }

    /// <summary>
    /// Called once by whichever side dies first; a later call is ignored. After a short delay the
    /// victory screen or the defeat screen opens.
    /// </summary>
    public void BattleEnd(bool playerWon)
    {
        if (hasConcluded)
        {
            return;
        }

        hasConcluded = true;
        isInBattle = false;

        if (!hasStartedFight)
        {
            // Nobody was fighting (e.g. a death outside the fight), so there is no result screen.
            return;
        }

        // The pause menu stays closed while the result screen is up.
        if (InputControlManager.instance)
        {
            InputControlManager.instance.isBattleConcluded = true;
        }

        StartCoroutine(CorShowResult(playerWon));
    }

    /// <summary>
    /// Reaching a boss's level opens that level in free mode.
    /// </summary>
    public void UnlockFreeModeLevel()
    {
        LevelManager levelManager = FindObjectOfType<LevelManager>();
        if (!levelManager)
        {
            return;
        }

        if (levelManager.levelIndex > GameDataManager.instance.maxFreeModeEnabled)
        {
            GameDataManager.instance.SetMaxFreeModeLevel(levelManager.levelIndex);
        }
    }

    /// <summary>
    /// Removes the level's allies when the run has none.
    /// </summary>
    public void DisableSpawnedAllies()
    {
        DisableAlly(enemyBaseAlly1);
        DisableAlly(enemyBaseAlly2);
        DisableAlly(enemyBaseAlly3);

        spawnAllies = false;
    }

    IEnumerator CorStartBattleLevel()
    {
        // The hero is in a scene loaded additively after this level, so it appears a little
        // later. Real time, so a paused or slowed game does not delay it.
        while (!playerControl)
        {
            playerControl = FindObjectOfType<PlayerControl>();
            yield return new WaitForSecondsRealtime(.1f);
        }

        playerControl.transform.position = playerStart.position;
        enemyBase.transform.position = enemyStart.position;

        yield return new WaitForSecondsRealtime(.2f);

        FadeController.instance.FadeOut();
        StartFight();
    }

    IEnumerator CorShowResult(bool playerWon)
    {
        yield return new WaitForSecondsRealtime(resultScreenDelay);

        if (playerWon)
        {
            VictoryScreenManager.instance.VictoryStart();
        }
        else
        {
            VictoryScreenManager.instance.DefeatStart();
        }
    }

    void StartAlly(EnemyBase ally)
    {
        if (ally && ally.gameObject.activeInHierarchy)
        {
            // Allies keep the hero as their controller, as EnemyBase itself sets it, and aim at the boss.
            ally.TargetController = playerControl;
            ally.Target = enemyBase.transform;
            ally.battleStart = true;
        }
    }

    void DisableAlly(EnemyBase ally)
    {
        if (ally)
        {
            ally.gameObject.SetActive(false);
        }
    }
}

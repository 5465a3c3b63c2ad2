/*
 * Runs the end of a boss fight: it times the fight, shows a victory screen that counts up the
 * score, or a defeat popup, then decides where play goes next by game mode. Initialize must come
 * first at the start of each fight, since it stores the player and enemy that Update, VictoryStart
 * and DefeatStart all read, and it switches on the fight clock. VictoryStart freezes the clock and
 * starts a count-up coroutine that works out the boss, time, health, bonus and total scores, and
 * saves a new high score. Confirming, by the Accept input or VictoryConfirmButton, stops that
 * coroutine and branches: arcade scores the level and loads the next one, boss rush adds the total
 * to the run, story levels play a dialogue chosen by character and level index, and other levels
 * return to level select. The defeat buttons fade out and load a scene through their own
 * coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class VictoryScreenManager : MonoBehaviour
{
    /// <summary>
    /// Holds the first instance to wake; Awake makes later copies destroy their own GameObject, so
    /// every caller using instance reaches that first one.
    /// </summary>
    public static VictoryScreenManager instance { get; private set; }

    public GameObject victoryScreenPanelObject;

    public TextMeshProUGUI bossScoreText;
    public TextMeshProUGUI totalTimeText;
    public TextMeshProUGUI remainingHealthText;
    public TextMeshProUGUI bonusScoreText;
    public TextMeshProUGUI totalScoreText;
    public TextMeshProUGUI highScoreText;
    public TextMeshProUGUI rewardGoldText;

    public Button confirmButton;
    public CanvasGroup defeatCanvasGroup;

    public GameObject victoryConfirmUI;

    /// <summary>
    /// Neither field is assigned in this class, so whatever starts the battle must set both before
    /// DefeatStart, VictoryConfirmButton or the story ending reads levelIndex, isStoryLevel or
    /// CloseBattleUI.
    /// </summary>
    [HideInInspector] public BattleUIHandler currentBattleUIHandler;
    [HideInInspector] public LevelManager currentLevelManager;

    public GameObject levelSelectButton;
    public GameObject mainMenuButton;

    /// <summary>
    /// Both come only from Initialize; Update, VictoryStart, DefeatStart and the count-up read
    /// them, so Initialize has to run before any of those.
    /// </summary>
    private PlayerControl playerControl;
    private EnemyBase enemyBase;

    private bool isInitialized = false;

    /// <summary>
    /// Per-fight totals. ResetValues zeroes them on each Initialize, Update grows
    /// battleTimeElapsed, VictoryStart sets bossScore and rewardGold, and the count-up coroutine
    /// fills the rest.
    /// </summary>
    private float battleTimeElapsed = 0;
    private float bossScore = 0;
    private float remainingHealth = 0;
    private float bonusScore = 0;
    private float totalScore = 0;
    private float rewardGold = 0;

    /// <summary>
    /// updating is true while the count-up runs, and canContinue turns true five seconds after the
    /// screen starts; Update lets Accept confirm only when both allow it.
    /// </summary>
    private bool updating = false;
    private bool canContinue = false;
    /// <summary>
    /// Handle to the running count-up, kept so that VictoryConfirmButton can stop it partway.
    /// </summary>
    private Coroutine updateVictory;

    /// <summary>
    /// Set by VictoryStart and cleared on confirm; while it is true, Update stops adding fight
    /// time.
    /// </summary>
    public bool victoryScreenOpen = false;

    private void Awake()
    {
        // The first object to wake claims the slot. A second copy in a later scene removes itself,
        // so only one manager ever answers through instance.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Fight time accrues only after Initialize and only while the enemy reports battleStart, until
    /// the victory screen opens. It uses scaled deltaTime, so paused time is not counted.
    /// </summary>
    private void Update()
    {
        if (isInitialized)
        {
            if (enemyBase.battleStart && !victoryScreenOpen)
            {
                battleTimeElapsed += Time.deltaTime;
            }
        }

        // Accept confirms only once the five-second delay has passed and the count-up has
        // finished. canContinue is cleared before the confirm, so the next frame's press cannot
        // run it a second time.
        if (canContinue && !updating && InputControlManager.instance.playerNavigationActions.Accept.WasPressed)
        {
            canContinue = false;
            AudioManager.instance.StopStoppableSFX();
            VictoryConfirmButton();
        }
    }

    /// <summary>
    /// Must be called at the start of every fight, before VictoryStart or DefeatStart. It blanks
    /// all score texts and zeroes the totals so that nothing from the previous fight carries over.
    /// isInitialized is set last, which turns on the fight clock in Update.
    /// </summary>
    public void Initialize(PlayerControl pControl, EnemyBase enemy)
    {
        ClearFields();

        ResetValues();

        playerControl = pControl;
        enemyBase = enemy;

        confirmButton.interactable = false;
        canContinue = false;
        isInitialized = true;
    }

    /// <summary>
    /// Starts the victory sequence: victory music track 9 at the current music volume, boss score
    /// and gold from the enemy's data, then the count-up. The gold text is filled at once, while
    /// the other fields wait for the coroutine.
    /// </summary>
    public void VictoryStart()
    {
        AudioManager.instance.nonLoopingMusicSource.volume = AudioManager.instance.musicVolume;
        AudioManager.instance.PlayNonLoopingMusic(9);
        bossScore = enemyBase.enemyData.bossScore;
        rewardGold = enemyBase.enemyData.bossGold;
        rewardGoldText.text = enemyBase.enemyData.bossGold.ToString();
        // Setting this before the count-up freezes battleTimeElapsed, so the time shown and the
        // multiplier read later during confirm both use the same final fight time.
        victoryScreenOpen = true;
        UpdateVictoryScreen();
    }

    /// <summary>
    /// Starts the defeat flow with music track 10. Arcade and boss rush hand off to their own
    /// screens with a partial score; every other mode opens the defeat popup and shows one of the
    /// two exit buttons.
    /// </summary>
    public void DefeatStart()
    {
        AudioManager.instance.nonLoopingMusicSource.volume = AudioManager.instance.musicVolume;
        AudioManager.instance.PlayNonLoopingMusic(10);

        if (GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.ARCADE)
        {
            bossScore = enemyBase.enemyData.bossScore;

            // A loss earns 10% of the boss score, truncated: a bossScore of 1000 gives 100, and
            // one of 1005 gives 100.5, stored as 100.
            float tempscore = bossScore * 0.10f;

            GameDataManager.instance.SetArcadeScore(currentLevelManager.levelIndex, (int)tempscore);

            ArcadeScreenManager.instance.StartArcadeScreen();
        }
        else if (GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.BOSSRUSH)
        {
            bossScore = enemyBase.enemyData.bossScore;

            float tempscore = bossScore * 0.10f;

            GameDataManager.instance.AddBossRushScore((int)tempscore);

            BossRushScreenManager.instance.StartBossRushScreen();
        }
        else
        {
            // The popup opens half a second later. FREE mode offers level select; any other mode
            // falls to the else branch and offers the main menu instead.
            StartCoroutine(CorOpenDefeatScreen());

            if (GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.FREE)
            {
                levelSelectButton.SetActive(true);
                mainMenuButton.SetActive(false);
            }
            else
            {
                levelSelectButton.SetActive(false);
                mainMenuButton.SetActive(true);

            }
        }
    }

    /// <summary>
    /// Closes the victory screen and routes play on by game mode. It is reached from Update on
    /// Accept and is public, so a UI button can call it too. Fight time is no longer counted
    /// afterwards, because Update only counts while the enemy still reports battleStart.
    /// </summary>
    public void VictoryConfirmButton()
    {
        confirmButton.interactable = false;
        AudioManager.instance.StopNonLoopingMusic();
        AudioManager.instance.StopStoppableSFX();
        AudioManager.instance.PlayRoundRobinSFX(9);

        // Halts the count-up if it is still running; the arcade and boss rush branches then read
        // whatever totals it had reached.
        StopCoroutine(updateVictory);
        victoryScreenPanelObject.SetActive(false);
        victoryConfirmUI.SetActive(false);

        victoryScreenOpen = false;

        if (GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.ARCADE)
        {
            if (GameDataManager.instance.currentBoss != GameDataManager.BOSSES.Creator)
            {
                int healthScore = 0;
                // Integer truncation turns the health ratio into 1 only at full health: 100/100
                // gives 1, while 99/100 gives 0.99, which truncates to 0.
                int remaininghealthCount = (int)(playerControl.currentHealth / playerControl.maxHealth);


                if (remaininghealthCount == 1)
                {
                    healthScore =(int)(enemyBase.enemyData.bossScore * 0.2f);
                }

                // Gives 2 at full health and 1 otherwise, so an unhurt win doubles the arcade
                // score.
                int healthTimeCount = remaininghealthCount + 1;



                // Recomputed here rather than taken from totalScore. With bossScore 1000, full
                // health and a 400 s fight: (1000 + 200) × 1.25 × 2 = 3000. At half health: 1000 ×
                // 1.25 × 1 = 1250.
                int totalscore = (int)((enemyBase.enemyData.bossScore + healthScore) * instance.GetTimeMultiplier() * healthTimeCount);

                GameDataManager.instance.SetArcadeScore(currentLevelManager.levelIndex, totalscore);

                // Sets currentBoss for the next level before the fade starts, so the boss is
                // already chosen when that scene loads.
                SetNextArcadeEnemy();

                StartCoroutine(CorToNextLevel(GetNextArcadeLevel()));
            }
            else
            {
                // The notice shows only when boss rush was not yet enabled. The check must come
                // before EnableBossRushMode, or the flag would already be set and the notice would
                // never appear.
                string key = "Boss Rush Mode Unlocked!";

                if (!GameDataManager.instance.bossRushEnabled)
                {
                    EventNotifierManager.instance.StartNotify(key);
                }

                GameDataManager.instance.EnableBossRushMode();

                ArcadeScreenManager.instance.StartArcadeScreen();

                // Beating the final arcade boss unlocks one achievement per character. A character
                // outside these four gets none.
                if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Paladin)
                {
                    AchievementManager.instance.UnlockAchievement(15);
                }
                else if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Archer)
                {
                    AchievementManager.instance.UnlockAchievement(16);
                }
                else if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Mage)
                {
                    AchievementManager.instance.UnlockAchievement(17);
                }
                else if(GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Assassin)
                {
                    AchievementManager.instance.UnlockAchievement(18);
                }
            }
        }
        else if (GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.BOSSRUSH)
        {
            // The boss's total joins the run's score; the boss rush screen then leads to the next
            // boss.
            GameDataManager.instance.bossRushBossesDefeated++;
            // totalScore here is the value the count-up computed; if the confirm stopped the
            // coroutine before that step, it is still the zero set by ResetValues.
            GameDataManager.instance.AddBossRushScore((int)totalScore);
            BossRushScreenManager.instance.StartBossRushScreen();
        }
        else
        {
            // Story levels stay in the scene and continue with dialogue; any other level fades out
            // to level select.
            if (currentLevelManager.isStoryLevel)
            {
                OnStoryModeEndBattle();
            }
            else
            {
                StartCoroutine(CorConfirmButton());
            }
        }
    }

    /// <summary>
    /// Closes the defeat popup, fades out and reloads the current level.
    /// </summary>
    public void DefeatTryAgainButton()
    {
        AudioManager.instance.StopNonLoopingMusic();
        AudioManager.instance.PlayRoundRobinSFX(9);
        StartCoroutine(CorTryAgainButton());
    }

    /// <summary>
    /// Fades out and loads the level select scene from the defeat popup.
    /// </summary>
    public void DefeatLevelSelectButton()
    {
        AudioManager.instance.StopNonLoopingMusic();
        AudioManager.instance.PlayRoundRobinSFX(9);
        StartCoroutine(CorLevelSelectButton());
    }

    /// <summary>
    /// Fades out and loads the main menu from the defeat popup. Unlike the other two defeat
    /// buttons, it plays no click sound.
    /// </summary>
    public void DefeatMainMenuButton()
    {
        AudioManager.instance.StopNonLoopingMusic();
        StartCoroutine(CorLevelMainMenuButton());
    }

    /// <summary>
    /// Starts the count-up together with the five-second timer that allows Accept to confirm; only
    /// the count-up's handle is stored.
    /// </summary>
    private void UpdateVictoryScreen()
    {   
        updateVictory = StartCoroutine(CorUpdateVictoryScreen());
        StartCoroutine(CorEnableCanContinueAfterDelay());
    }

    /// <summary>
    /// Hands control back to the story scene after a won battle. It hides the panel, resets the
    /// input state, points the camera at the player, then picks one dialogue by character and level
    /// index and saves.
    /// </summary>
    void OnStoryModeEndBattle()
    {
        victoryScreenPanelObject.SetActive(false);

        // Clears every mode flag on the input manager so that it no longer treats the game as
        // being in battle, a menu, a tutorial or a CG scene.
        InputControlManager.instance.isCGScene = false;
        InputControlManager.instance.isInTutorial = false;
        InputControlManager.instance.isInMainMenu = false;
        InputControlManager.instance.isLevelSelected = false;
        InputControlManager.instance.isInBattle = false;
        InputControlManager.instance.isBattleConcluded = false;

        PauseMenuManager.instance.SetPausePopupMenu();

        // The camera follows the player again. On level index 0 it also drops its secondary clamp.
        CameraController cameraController = CameraController.FindObjectOfType<CameraController>();

        if(cameraController)
        {
            cameraController.targetTransofrm = playerControl.transform;

            if(currentLevelManager.levelIndex == 0)
            {
                cameraController.useSecondaryClamp = false;
            }
        }

        // Each branch sets one Dialoguer global boolean and plays one dialogue for that character
        // and level index. If no branch matches, no dialogue starts and the player is never put on
        // hold.
        if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Paladin)
        {
            if (currentLevelManager.levelIndex == 0)
            {
                currentLevelManager.RestorePlayerClamp();

                Dialoguer.SetGlobalBoolean(35, true);

                PlayDialogueOnBattleEnd(10);
            }
            else if (currentLevelManager.levelIndex == 1)
            {
                Dialoguer.SetGlobalBoolean(3, true);

                PlayDialogueOnBattleEnd(21);
            }
            else if (currentLevelManager.levelIndex == 2)
            {
                Dialoguer.SetGlobalBoolean(6, true);

                PlayDialogueOnBattleEnd(26);
            }
            else if (currentLevelManager.levelIndex == 3)
            {
                Dialoguer.SetGlobalBoolean(10, true);

                PlayDialogueOnBattleEnd(29);
            }
            else if (currentLevelManager.levelIndex == 4)
            {
                Dialoguer.SetGlobalBoolean(15, true);

                PlayDialogueOnBattleEnd(32);
            }
            else if (currentLevelManager.levelIndex == 5)
            {
                Dialoguer.SetGlobalBoolean(17, true);

                PlayDialogueOnBattleEnd(35);
            }
            else if (currentLevelManager.levelIndex == 6)
            {
                Dialoguer.SetGlobalBoolean(20, true);

                PlayDialogueOnBattleEnd(41);
            }
            else if (currentLevelManager.levelIndex == 7)
            {
                Dialoguer.SetGlobalBoolean(24, true);

                PlayDialogueOnBattleEnd(48);
            }
            else if (currentLevelManager.levelIndex == 8)
            {
                Dialoguer.SetGlobalBoolean(27, true);

                PlayDialogueOnBattleEnd(52);
            }
            else if (currentLevelManager.levelIndex == 9)
            {
                Dialoguer.SetGlobalBoolean(30, true);

                PlayDialogueOnBattleEnd(55);
            }
            else if (currentLevelManager.levelIndex == 10)
            {
                // At this index the dialogue depends on global boolean 34: while it is false, flag
                // 33 is set and dialogue 60 plays; otherwise flag 39 is set and dialogue 63 plays.
                if (Dialoguer.GetGlobalBoolean(34) == false)
                {
                    Dialoguer.SetGlobalBoolean(33, true);

                    PlayDialogueOnBattleEnd(60);
                }
                else
                {
                    Dialoguer.SetGlobalBoolean(39, true);

                    PlayDialogueOnBattleEnd(63);
                }
            }
        }
        else if(GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Archer)
        {
            if (currentLevelManager.levelIndex == 0)
            {
                currentLevelManager.RestorePlayerClamp();

                Dialoguer.SetGlobalBoolean(49, true);

                PlayDialogueOnBattleEnd(76);
            }
            else if (currentLevelManager.levelIndex == 1)
            {
                Dialoguer.SetGlobalBoolean(52, true);

                PlayDialogueOnBattleEnd(78);
            }
            else if (currentLevelManager.levelIndex == 2)
            {
                Dialoguer.SetGlobalBoolean(55, true);

                PlayDialogueOnBattleEnd(80);
            }
            else if (currentLevelManager.levelIndex == 3)
            {
                Dialoguer.SetGlobalBoolean(61, true);

                PlayDialogueOnBattleEnd(82);
            }
            else if (currentLevelManager.levelIndex == 4)
            {
                Dialoguer.SetGlobalBoolean(64, true);

                PlayDialogueOnBattleEnd(84);
            }
            else if (currentLevelManager.levelIndex == 5)
            {
                Dialoguer.SetGlobalBoolean(67, true);

                PlayDialogueOnBattleEnd(86);
            }
            else if (currentLevelManager.levelIndex == 6)
            {
                Dialoguer.SetGlobalBoolean(72, true);

                PlayDialogueOnBattleEnd(89);
            }
            else if (currentLevelManager.levelIndex == 7)
            {
                Dialoguer.SetGlobalBoolean(74, true);

                PlayDialogueOnBattleEnd(95);
            }
            else if (currentLevelManager.levelIndex == 8)
            {
                Dialoguer.SetGlobalBoolean(81, true);

                PlayDialogueOnBattleEnd(97);
            }
            else if (currentLevelManager.levelIndex == 9)
            {
                Dialoguer.SetGlobalBoolean(84, true);

                PlayDialogueOnBattleEnd(99);
            }
            else if (currentLevelManager.levelIndex == 10)
            {
                if (Dialoguer.GetGlobalBoolean(88) == false)
                {
                    Dialoguer.SetGlobalBoolean(87, true);

                    PlayDialogueOnBattleEnd(101);
                }
                else
                {
                    Dialoguer.SetGlobalBoolean(91, true);

                    PlayDialogueOnBattleEnd(102);
                }
            }
        }
        else if(GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Mage)
        {
            if (currentLevelManager.levelIndex == 0)
            {
                // Turns the named cutscene object on before the dialogue, then restores the player
                // clamp, as the other characters' index 0 branches also do.
                DialogueManager.instance.ToggleCutsceneObject("fritz_tower", true);
                currentLevelManager.RestorePlayerClamp();

                Dialoguer.SetGlobalBoolean(100, true);
                Dialoguer.SetGlobalBoolean(98, true);

                PlayDialogueOnBattleEnd(114);
            }
            else if (currentLevelManager.levelIndex == 1)
            {
                Dialoguer.SetGlobalBoolean(105, true);

                PlayDialogueOnBattleEnd(116);
            }
            else if (currentLevelManager.levelIndex == 2)
            {
                Dialoguer.SetGlobalBoolean(109, true);

                PlayDialogueOnBattleEnd(118);
            }
            else if (currentLevelManager.levelIndex == 3)
            {
                Dialoguer.SetGlobalBoolean(111, true);

                PlayDialogueOnBattleEnd(120);
            }
            else if (currentLevelManager.levelIndex == 4)
            {
                Dialoguer.SetGlobalBoolean(114, true);

                PlayDialogueOnBattleEnd(122);
            }
            else if (currentLevelManager.levelIndex == 5)
            {
                Dialoguer.SetGlobalBoolean(117, true);

                PlayDialogueOnBattleEnd(124);
            }
            else if (currentLevelManager.levelIndex == 6)
            {
                Dialoguer.SetGlobalBoolean(120, true);

                PlayDialogueOnBattleEnd(126);
            }
            else if (currentLevelManager.levelIndex == 7)
            {
                // The first win here sets flag 123 and plays dialogue 128. On later wins dialogue
                // 132 plays only if flag 79 is set; otherwise nothing plays.
                if (Dialoguer.GetGlobalBoolean(123) == false)
                {
                    Dialoguer.SetGlobalBoolean(123, true);

                    PlayDialogueOnBattleEnd(128);
                }
                else
                {
                    if (Dialoguer.GetGlobalBoolean(79) == true)
                    {
                        Dialoguer.SetGlobalBoolean(126, true);

                        PlayDialogueOnBattleEnd(132);
                    }
                }
            }
            else if (currentLevelManager.levelIndex == 8)
            {
                Dialoguer.SetGlobalBoolean(129, true);

                PlayDialogueOnBattleEnd(131);
            }
            else if (currentLevelManager.levelIndex == 9)
            {
                Dialoguer.SetGlobalBoolean(133, true);

                PlayDialogueOnBattleEnd(134);
            }
            else if (currentLevelManager.levelIndex == 10)
            {
                Dialoguer.SetGlobalBoolean(136, true);

                PlayDialogueOnBattleEnd(137);
            }
        }
        else if(GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Assassin)
        {
            if (currentLevelManager.levelIndex == 0)
            {
                Dialoguer.SetGlobalBoolean(146, true);

                PlayDialogueOnBattleEnd(147);
            }
            else if (currentLevelManager.levelIndex == 1)
            {
                // Indices 1 to 9 share one pattern. While flag 180 is false, a flag is set and the
                // main dialogue plays; otherwise an alternate dialogue plays only while flag 186
                // is false, and no flag is set.
                if (Dialoguer.GetGlobalBoolean(180) == false)
                {
                    Dialoguer.SetGlobalBoolean(149, true);

                    PlayDialogueOnBattleEnd(149);
                }
                else
                {
                    if (Dialoguer.GetGlobalBoolean(186) == false)
                    {
                        PlayDialogueOnBattleEnd(246);
                    }
                }
            }
            else if (currentLevelManager.levelIndex == 2)
            {
                if (Dialoguer.GetGlobalBoolean(180) == false)
                {
                    Dialoguer.SetGlobalBoolean(143, true);

                    PlayDialogueOnBattleEnd(145);
                }
                else
                {
                    if (Dialoguer.GetGlobalBoolean(186) == false)
                    {
                        PlayDialogueOnBattleEnd(247);
                    }
                }
            }
            else if (currentLevelManager.levelIndex == 3)
            {
                if (Dialoguer.GetGlobalBoolean(180) == false)
                {
                    Dialoguer.SetGlobalBoolean(152, true);

                    PlayDialogueOnBattleEnd(151);
                }
                else
                {
                    if (Dialoguer.GetGlobalBoolean(186) == false)
                    {
                        PlayDialogueOnBattleEnd(248);
                    }
                }
            }
            else if (currentLevelManager.levelIndex == 4)
            {
                if (Dialoguer.GetGlobalBoolean(180) == false)
                {
                    Dialoguer.SetGlobalBoolean(155, true);

                    PlayDialogueOnBattleEnd(153);
                }
                else
                {
                    if (Dialoguer.GetGlobalBoolean(186) == false)
                    {
                        PlayDialogueOnBattleEnd(249);
                    }
                }
            }
            else if (currentLevelManager.levelIndex == 5)
            {
                if (Dialoguer.GetGlobalBoolean(180) == false)
                {
                    Dialoguer.SetGlobalBoolean(159, true);

                    PlayDialogueOnBattleEnd(157);
                }
                else
                {
                    if (Dialoguer.GetGlobalBoolean(186) == false)
                    {
                        PlayDialogueOnBattleEnd(250);
                    }
                }
            }
            else if (currentLevelManager.levelIndex == 6)
            {
                if (Dialoguer.GetGlobalBoolean(180) == false)
                {
                    Dialoguer.SetGlobalBoolean(162, true);

                    PlayDialogueOnBattleEnd(159);
                }
                else
                {
                    if (Dialoguer.GetGlobalBoolean(186) == false)
                    {
                        PlayDialogueOnBattleEnd(251);
                    }
                }
            }
            else if (currentLevelManager.levelIndex == 7)
            {
                if (Dialoguer.GetGlobalBoolean(180) == false)
                {
                    Dialoguer.SetGlobalBoolean(165, true);

                    PlayDialogueOnBattleEnd(162);
                }
                else
                {
                    if (Dialoguer.GetGlobalBoolean(186) == false)
                    {
                        PlayDialogueOnBattleEnd(252);
                    }
                }
            }
            else if (currentLevelManager.levelIndex == 8)
            {
                if (Dialoguer.GetGlobalBoolean(180) == false)
                {
                    Dialoguer.SetGlobalBoolean(168, true);

                    PlayDialogueOnBattleEnd(164);
                }
                else
                {
                    if (Dialoguer.GetGlobalBoolean(186) == false)
                    {
                        PlayDialogueOnBattleEnd(253);
                    }
                }
            }
            else if (currentLevelManager.levelIndex == 9)
            {
                if (Dialoguer.GetGlobalBoolean(180) == false)
                {
                    Dialoguer.SetGlobalBoolean(172, true);

                    PlayDialogueOnBattleEnd(166);
                }
                else
                {
                    if (Dialoguer.GetGlobalBoolean(186) == false)
                    {
                        PlayDialogueOnBattleEnd(254);
                    }
                }
            }
            else if (currentLevelManager.levelIndex == 10)
            {
                // Once flag 180 is set, this index plays no dialogue at all.
                if (Dialoguer.GetGlobalBoolean(180) == false)
                {
                    Dialoguer.SetGlobalBoolean(174, true);

                    PlayDialogueOnBattleEnd(168);
                }
            }
            else if (currentLevelManager.levelIndex == 11)
            {
                Dialoguer.SetGlobalBoolean(193, true);

                PlayDialogueOnBattleEnd(189);
            }
            else if (currentLevelManager.levelIndex == 12)
            {
                Dialoguer.SetGlobalBoolean(200, true);

                PlayDialogueOnBattleEnd(223);
            }
        }

        // Runs on every story ending, after the global booleans above have been changed.
        GameDataManager.instance.SaveGame();
    }

    /// <summary>
    /// Freezes the player for a dialogue: it closes the battle UI, puts the player on hold, resets
    /// the movement input and stops horizontal motion.
    /// </summary>
    void PlayDialogueOnBattleEnd(int dialogueToPlay)
    {
        currentBattleUIHandler.CloseBattleUI();

        playerControl.isOnHold = true;
        playerControl.MoveOnInput("default");
        // Only the horizontal velocity is zeroed; the vertical part is kept, so a player in
        // mid-air still falls.
        playerControl.myRigidbody2D.velocity = new Vector2(0, playerControl.myRigidbody2D.velocity.y);
        playerControl.myAnimator.SetBool("IsWalking", false);

        // The handler is subscribed just before the dialogue starts, and CorOnEndDialogue removes
        // it again.
        DialogueManager.instance.EvOnEndDialogue += OnEndDialogue;
        DialogueManager.instance.StartDialogue(dialogueToPlay);
    }

    void OnEndDialogue()
    {
        StartCoroutine(CorOnEndDialogue());
    }

    /// <summary>
    /// The player is released 1.5 s of scaled time after the dialogue ends. Removing the handler
    /// here means each subscription reacts to one dialogue end.
    /// </summary>
    IEnumerator CorOnEndDialogue()
    {
        yield return new WaitForSeconds(1.5f);

        playerControl.isOnHold = false;

        DialogueManager.instance.EvOnEndDialogue -= OnEndDialogue;
    }

    /// <summary>
    /// Uses scaled time, so a paused game also pauses the wait before Accept can confirm.
    /// </summary>
    IEnumerator CorEnableCanContinueAfterDelay()
    {
        yield return new WaitForSeconds(5);

        canContinue = true;
    }

    /// <summary>
    /// The half-second wait lets the defeat music start before popup 2 opens.
    /// </summary>
    IEnumerator CorOpenDefeatScreen()
    {
        yield return new WaitForSeconds(0.5f);

        PopUpManager.instance.OpenPopUp(2);
    }


    /// <summary>
    /// Fills the victory screen field by field. After a 0.5 s pause the panel shows, and after
    /// another 1.5 s each number counts up in turn, with a tick sound that loops while it counts
    /// and a ding at the end of each field. Then it checks the high score, stores the final arcade
    /// score, and shows the confirm UI. updating stays true from the first count until the end.
    /// </summary>
    IEnumerator CorUpdateVictoryScreen()
    {
        // Closes the battle UI through the player's own handler, not through
        // currentBattleUIHandler.
        playerControl.battleUIHandler.CloseBattleUI();

        // The high score stays blank until the comparison at the end of the coroutine.
        highScoreText.text = string.Empty;

        yield return new WaitForSeconds(0.5f);

        victoryScreenPanelObject.SetActive(true);

        yield return new WaitForSeconds(1.5f);

        AudioManager.instance.stoppableSFXSource.volume = AudioManager.instance.sfxVolume;
        AudioManager.instance.PlayStoppableSFX(0);

        updating = true;

        float tempBossScore = 0;
        // Each frame adds real frame time × target / 2, so any target is reached in about two
        // seconds. With 1000 the step is 500 per second, clamped to exactly 1000 on the last
        // frame. A target of 0 skips the loop.
        while (tempBossScore < enemyBase.enemyData.bossScore)
        {
            tempBossScore += Time.unscaledDeltaTime * (enemyBase.enemyData.bossScore / 2);
            if (tempBossScore > enemyBase.enemyData.bossScore)
            {
                tempBossScore = enemyBase.enemyData.bossScore;
            }

            bossScoreText.text = ((int)tempBossScore).ToString();

            yield return new WaitForEndOfFrame();
        }


        AudioManager.instance.StopStoppableSFX();
        AudioManager.instance.PlayRoundRobinSFX(20);

        // Realtime waits keep the pauses between fields running even when timeScale is 0.
        yield return new WaitForSecondsRealtime(0.3f);

        AudioManager.instance.PlayStoppableSFX(0);

        int hours = 0;
        int mins = 0;
        int secs = 0;

        // The readout below strips hours and minutes from a copy, so battleTimeElapsed keeps the
        // whole fight, and the confirm's GetTimeMultiplier gives this same value. The time
        // multiplier is 500 / seconds, clamped to the range 1–2. 250 s gives 2, 400 s gives 1.25,
        // and 1000 s gives 0.5, which clamps to 1. A zero time divides to infinity and clamps to 2.
        float timeMultiplier = GetTimeMultiplier();
        // With 3725 s: hours 1 and 125 s left, then minutes 2 and 5 s left, then seconds 5.
        float timeLeft = battleTimeElapsed;

        if (timeLeft > 3600)
        {
            int hourcount = (int)(timeLeft / 3600);

            hours = hourcount;

            timeLeft = timeLeft - (hourcount * 3600);
        }

        if (timeLeft > 60)
        {
            int mincount = (int)(timeLeft / 60);

            mins = mincount;

            timeLeft = timeLeft - (mincount * 60);
        }

        secs = (int)timeLeft;

        // The parts are not zero-padded, so 125 s shows as 0:2:5.
        totalTimeText.text = hours + ":" + mins + ":" + secs;

        AudioManager.instance.StopStoppableSFX();
        AudioManager.instance.PlayRoundRobinSFX(20);

        yield return new WaitForSecondsRealtime(0.3f);

        AudioManager.instance.PlayStoppableSFX(0);

        // Health as a fraction, normally between 0 and 1; it feeds the percentage, the bonus check
        // and the total's multiplier.
        remainingHealth = playerControl.currentHealth / playerControl.maxHealth;

        // Ranges from 1 with no health left to 2 at full health; half health gives 1.5.
        float healthScoreMultiplier = remainingHealth +1;

        // A fraction of 0.456 shows as 45%. The clamp keeps the text between 0% and 100% whatever
        // the ratio is.
        remainingHealthText.text = ((int)Mathf.Clamp((remainingHealth * 100), 0, 100)).ToString() + "%";

        AudioManager.instance.StopStoppableSFX();
        AudioManager.instance.PlayRoundRobinSFX(20);

        yield return new WaitForSecondsRealtime(0.3f);

        AudioManager.instance.PlayStoppableSFX(0);

        // The bonus is added only when health equals max exactly, at 20% of the boss score. Since
        // ResetValues zeroes bonusScore, it is added once per fight.
        if(remainingHealth == 1)
        {
            bonusScore += (enemyBase.enemyData.bossScore * 0.2f);
        }

        float tempBonusScore = 0;

        while (tempBonusScore < bonusScore)
        {
            tempBonusScore += Time.unscaledDeltaTime * (bonusScore / 2);
            if (tempBonusScore > bonusScore)
            {
                tempBonusScore = bonusScore;
            }

            bonusScoreText.text = FormatScore((int)tempBonusScore);

            yield return new WaitForEndOfFrame();
        }

        AudioManager.instance.StopStoppableSFX();

        // The ding plays only if a bonus was counted; a zero bonus skips both the loop and the
        // sound.
        if(tempBonusScore > 0)
        {
            AudioManager.instance.PlayRoundRobinSFX(20);
        }

        yield return new WaitForSecondsRealtime(0.3f);

        AudioManager.instance.PlayStoppableSFX(0);

        // Boss 1000, no bonus, a 250 s fight (multiplier 2) and half health (1.5) give 1000 × 2 ×
        // 1.5 = 3000.
        totalScore = (bossScore + bonusScore) * timeMultiplier * healthScoreMultiplier;

        float tempTotalScore = 0;

        while (tempTotalScore < totalScore)
        {
            tempTotalScore += Time.unscaledDeltaTime * (totalScore / 2);
            if (tempTotalScore > totalScore)
            {
                tempTotalScore = totalScore;
            }

            totalScoreText.text = FormatScore((int)tempTotalScore);

            yield return new WaitForEndOfFrame();
        }

        AudioManager.instance.StopStoppableSFX();
        AudioManager.instance.PlayRoundRobinSFX(20);

        yield return new WaitForSecondsRealtime(0.3f);

        // Reloads the stored scores so that the comparison uses the saved value for the current
        // boss.
        GameDataManager.instance.LoadHighscores();

        float currentHighscore = GetHighscore();

        // Only a strictly higher total is saved; a tie shows the old score and plays no fanfare.
        if (totalScore > currentHighscore)
        {
            AudioManager.instance.PlayRoundRobinSFX(21);
            highScoreText.text = FormatScore((int)totalScore);
            SaveHighscore((int)totalScore);
        }
        else
        {
            highScoreText.text = FormatScore((int)currentHighscore);
        }

        // The final arcade boss's score is stored in slot 12 here, because its confirm branch
        // records no arcade score.
        if(GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.ARCADE && GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Creator)
        {
            GameDataManager.instance.SetArcadeScore(12, (int)totalScore);
        }

        // Showing the confirm UI and clearing updating let Update accept the confirm from now on.
        victoryConfirmUI.SetActive(true);

        updating = false;
    }

    /// <summary>
    /// All three waits use real time, so the fade and the scene change go ahead even when timeScale
    /// is 0.
    /// </summary>
    IEnumerator CorConfirmButton()
    {
        FadeController.instance.FadeIn();

        yield return new WaitForSecondsRealtime(2);

        victoryScreenPanelObject.SetActive(false);

        yield return new WaitForSecondsRealtime(0.5f);

        LevelLoader.instance.LoadLevel("Level Select");
    }

    /// <summary>
    /// Popup 2 is closed at the start and again after the fade, before the current level reloads.
    /// </summary>
    IEnumerator CorTryAgainButton()
    {
        PopUpManager.instance.ClosePopUp(2);
        defeatCanvasGroup.interactable = false;
        FadeController.instance.FadeIn();

        yield return new WaitForSecondsRealtime(2);

        PopUpManager.instance.ClosePopUp(2);

        yield return new WaitForSecondsRealtime(0.5f);

        LevelLoader.instance.ReloadLevel();
    }

    /// <summary>
    /// Closes popup 2, fades, closes every popup, then loads the level select scene.
    /// </summary>
    IEnumerator CorLevelSelectButton()
    {
        PopUpManager.instance.ClosePopUp(2);
        defeatCanvasGroup.interactable = false;
        FadeController.instance.FadeIn();

        yield return new WaitForSecondsRealtime(2);

        PopUpManager.instance.CloseAllPopUps();

        yield return new WaitForSecondsRealtime(0.5f);

        LevelLoader.instance.LoadLevel("Level Select");
    }

    /// <summary>
    /// Same as the level select exit but loads the main menu scene.
    /// </summary>
    IEnumerator CorLevelMainMenuButton()
    {
        PopUpManager.instance.ClosePopUp(2);
        defeatCanvasGroup.interactable = false;
        FadeController.instance.FadeIn();

        yield return new WaitForSecondsRealtime(2);

        PopUpManager.instance.CloseAllPopUps();

        yield return new WaitForSecondsRealtime(0.5f);

        LevelLoader.instance.LoadLevel("MainMenu");
    }

    /// <summary>
    /// Fades out, hides the panel, then loads the scene named by GetNextArcadeLevel.
    /// </summary>
    IEnumerator CorToNextLevel(string nextLevel)
    {
        FadeController.instance.FadeIn();

        yield return new WaitForSecondsRealtime(2);

        victoryScreenPanelObject.SetActive(false);

        yield return new WaitForSecondsRealtime(0.5f);

        LevelLoader.instance.LoadLevel(nextLevel);
    }

    /// <summary>
    /// Blanks all seven result texts so that the next fight's screen starts empty.
    /// </summary>
    void ClearFields()
    {
        bossScoreText.text = string.Empty;
        totalTimeText.text = string.Empty;
        remainingHealthText.text = string.Empty;
        bonusScoreText.text = string.Empty;
        totalScoreText.text = string.Empty;
        highScoreText.text = string.Empty;
        rewardGoldText.text = string.Empty;
    }

    /// <summary>
    /// Maps level index n to the scene "Level_" followed by n + 1, for indices 0 to 11. Any other
    /// index returns "MainMenu".
    /// </summary>
    string GetNextArcadeLevel()
    {
        if (currentLevelManager.levelIndex == 0)
        {
            return "Level_1";
        }
        else if (currentLevelManager.levelIndex == 1)
        {
            return "Level_2";
        }
        else if (currentLevelManager.levelIndex == 2)
        {
            return "Level_3";
        }
        else if (currentLevelManager.levelIndex == 3)
        {
            return "Level_4";
        }
        else if (currentLevelManager.levelIndex == 4)
        {
            return "Level_5";
        }
        else if (currentLevelManager.levelIndex == 5)
        {
            return "Level_6";
        }
        else if (currentLevelManager.levelIndex == 6)
        {
            return "Level_7";
        }
        else if (currentLevelManager.levelIndex == 7)
        {
            return "Level_8";
        }
        else if (currentLevelManager.levelIndex == 8)
        {
            return "Level_9";
        }
        else if (currentLevelManager.levelIndex == 9)
        {
            return "Level_10";
        }
        else if (currentLevelManager.levelIndex == 10)
        {
            return "Level_11";
        }
        else if (currentLevelManager.levelIndex == 11)
        {
            return "Level_12";
        }

        return "MainMenu";
    }

    /// <summary>
    /// Picks the boss for the level after index 0 to 11. Any other index leaves currentBoss
    /// unchanged.
    /// </summary>
    void SetNextArcadeEnemy()
    {
        if (currentLevelManager.levelIndex == 0)
        {
            GameDataManager.instance.currentBoss = GameDataManager.BOSSES.SlimeKing;
        }
        else if (currentLevelManager.levelIndex == 1)
        {
            GameDataManager.instance.currentBoss = GameDataManager.BOSSES.Minotaur;
        }
        else if (currentLevelManager.levelIndex == 2)
        {
            GameDataManager.instance.currentBoss = GameDataManager.BOSSES.Reaper;
        }
        else if (currentLevelManager.levelIndex == 3)
        {
            GameDataManager.instance.currentBoss = GameDataManager.BOSSES.Golem;
        }
        else if (currentLevelManager.levelIndex == 4)
        {
            GameDataManager.instance.currentBoss = GameDataManager.BOSSES.SandWorm;
        }
        else if (currentLevelManager.levelIndex == 5)
        {
            GameDataManager.instance.currentBoss = GameDataManager.BOSSES.Goblin;
        }
        else if (currentLevelManager.levelIndex == 6)
        {
            GameDataManager.instance.currentBoss = GameDataManager.BOSSES.Mushroom;
        }
        else if (currentLevelManager.levelIndex == 7)
        {
            GameDataManager.instance.currentBoss = GameDataManager.BOSSES.Samurai;
        }
        else if (currentLevelManager.levelIndex == 8)
        {
            GameDataManager.instance.currentBoss = GameDataManager.BOSSES.Angel;
        }
        else if (currentLevelManager.levelIndex == 9)
        {
            GameDataManager.instance.currentBoss = GameDataManager.BOSSES.Overlord;
        }
        else if (currentLevelManager.levelIndex == 10)
        {
            GameDataManager.instance.currentBoss = GameDataManager.BOSSES.DarkestEcho;
        }
        else if(currentLevelManager.levelIndex == 11)
        {
            GameDataManager.instance.currentBoss = GameDataManager.BOSSES.Creator;
        }
    }
    
    /// <summary>
    /// Zeroes the per-fight totals. bonusScore must start at zero, because the count-up adds to it
    /// rather than assigning it.
    /// </summary>
    void ResetValues()
    {
        battleTimeElapsed = 0;
        bossScore = 0;
        remainingHealth = 0;
        bonusScore = 0;
        totalScore = 0;
        rewardGold = 0;
    }

    /// <summary>
    /// Returns the stored high score for currentBoss. A boss with no case here returns 0, so any
    /// positive total beats it.
    /// </summary>
    float GetHighscore()
    {
        float scoretocheck = 0;

        switch (GameDataManager.instance.currentBoss)
        {
            case GameDataManager.BOSSES.Wolf:
                scoretocheck = GameDataManager.instance.wolfHighscore;
                
                break;
            case GameDataManager.BOSSES.SlimeKing:
                scoretocheck = GameDataManager.instance.slimeHighscore;
                
                break;
            case GameDataManager.BOSSES.Minotaur:
                scoretocheck = GameDataManager.instance.minotaurHighscore;
                
                break;
            case GameDataManager.BOSSES.Reaper:
                scoretocheck = GameDataManager.instance.reaperHighscore;
                
                break;
            case GameDataManager.BOSSES.Golem:
                scoretocheck = GameDataManager.instance.golemHighscore;
                
                break;
            case GameDataManager.BOSSES.SandWorm:
                scoretocheck = GameDataManager.instance.sandwormHighscore;
                
                break;
            case GameDataManager.BOSSES.Goblin:
                scoretocheck = GameDataManager.instance.goblinHighscore;
                
                break;
            case GameDataManager.BOSSES.Mushroom:
                scoretocheck = GameDataManager.instance.mushroomHighscore;
                
                break;
            case GameDataManager.BOSSES.Samurai:
                scoretocheck = GameDataManager.instance.samuraiHighscore;
                
                break;
            case GameDataManager.BOSSES.Angel:
                scoretocheck = GameDataManager.instance.angelHighscore;
                
                break;
            case GameDataManager.BOSSES.Overlord:
                scoretocheck = GameDataManager.instance.overlordHighscore;
                
                break;
            case GameDataManager.BOSSES.PaladinEnemy:
                scoretocheck = GameDataManager.instance.paladinHighscore;
                
                break;
            case GameDataManager.BOSSES.ArcherEnemy:
                scoretocheck = GameDataManager.instance.archerHighscore;
                
                break;
            case GameDataManager.BOSSES.MageEnemy:
                scoretocheck = GameDataManager.instance.mageHighscore;
                
                break;
            case GameDataManager.BOSSES.AssassinEnemy:
                scoretocheck = GameDataManager.instance.assassinHighscore;
                
                break;
            case GameDataManager.BOSSES.MerchantEnemy:
                scoretocheck = GameDataManager.instance.merchantHighscore;
                
                break;
            case GameDataManager.BOSSES.DarkestEcho:
                scoretocheck = GameDataManager.instance.darkestEchoHighscore;
                
                break;
            case GameDataManager.BOSSES.Creator:
                scoretocheck = GameDataManager.instance.creatorHighscore;
                
                break;
        }

        return scoretocheck;
    }

    /// <summary>
    /// Writes the new score into currentBoss's field and then calls SaveHighscores. A boss with no
    /// case changes no field, but the save still runs.
    /// </summary>
    void SaveHighscore(int newHighscore)
    {
        switch (GameDataManager.instance.currentBoss)
        {
            case GameDataManager.BOSSES.Wolf:
                GameDataManager.instance.wolfHighscore = (int)newHighscore;
                
                break;
            case GameDataManager.BOSSES.SlimeKing:
                GameDataManager.instance.slimeHighscore = (int)newHighscore;
                
                break;
            case GameDataManager.BOSSES.Minotaur:
                GameDataManager.instance.minotaurHighscore = (int)newHighscore;
                
                break;
            case GameDataManager.BOSSES.Reaper:
                GameDataManager.instance.reaperHighscore = (int)newHighscore;
               
                break;
            case GameDataManager.BOSSES.Golem:
                GameDataManager.instance.golemHighscore = (int)newHighscore;
                
                break;
            case GameDataManager.BOSSES.SandWorm:
                GameDataManager.instance.sandwormHighscore = (int)newHighscore;
                
                break;
            case GameDataManager.BOSSES.Goblin:
                GameDataManager.instance.goblinHighscore = (int)newHighscore;
                
                break;
            case GameDataManager.BOSSES.Mushroom:
                GameDataManager.instance.mushroomHighscore = (int)newHighscore;
               
                break;
            case GameDataManager.BOSSES.Samurai:
                GameDataManager.instance.samuraiHighscore = (int)newHighscore;
                
                break;
            case GameDataManager.BOSSES.Angel:
                GameDataManager.instance.angelHighscore = (int)newHighscore;
                
                break;
            case GameDataManager.BOSSES.Overlord:
                GameDataManager.instance.overlordHighscore = (int)newHighscore;
                
                break;
            case GameDataManager.BOSSES.PaladinEnemy:
                GameDataManager.instance.paladinHighscore = (int)newHighscore;
               
                break;
            case GameDataManager.BOSSES.ArcherEnemy:
                GameDataManager.instance.archerHighscore = (int)newHighscore;
                
                break;
            case GameDataManager.BOSSES.MageEnemy:
                GameDataManager.instance.mageHighscore =(int)newHighscore;
                
                break;
            case GameDataManager.BOSSES.AssassinEnemy:
                GameDataManager.instance.assassinHighscore = (int)newHighscore;
                
                break;
            case GameDataManager.BOSSES.MerchantEnemy:
                GameDataManager.instance.merchantHighscore = (int)newHighscore;
                
                break;
            case GameDataManager.BOSSES.DarkestEcho:
                GameDataManager.instance.darkestEchoHighscore = (int)newHighscore;
                
                break;
            case GameDataManager.BOSSES.Creator:
                GameDataManager.instance.creatorHighscore = (int)newHighscore;
                
                break;
        }

        GameDataManager.instance.SaveHighscores();
    }

    /// <summary>
    /// Passes the index straight to AudioManager's round-robin player.
    /// </summary>
    public void PlayRoundRobinSFX(int sfxIndex)
    {
        AudioManager.instance.PlayRoundRobinSFX(sfxIndex);
    }

    /// <summary>
    /// Groups thousands according to the current culture: 12345 becomes 12,345 under a comma
    /// separator, and 0 stays 0.
    /// </summary>
    private string FormatScore(int score)
    {
        return string.Format("{0:#,###0}", score);
    }

    /// <summary>
    /// 500 / battleTimeElapsed, clamped to 1–2, for the count-up and the arcade confirm. The fight
    /// clock stops when the victory screen opens, so both get the multiplier the screen showed.
    /// </summary>
    public float GetTimeMultiplier()
    {
        float timemultiplier = Mathf.Clamp(500f / battleTimeElapsed, 1, 2);

        return timemultiplier;
    }
}

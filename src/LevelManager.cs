/*
 * Sets up a loaded level scene for story or battle mode, places the player and enemy, and starts
 * fights and opening dialogue. Start runs Initialize, loads the current character's scene
 * additively, then for story levels starts CorDoAfterFadeOut, which waits for the player,
 * positions everyone, fades the screen out and may play dialogue. StartLevelBattle and
 * StartHUBWolfFight later move the player to the battle start and call BattleManager.StartFight.
 * Several branches test the same combination: story mode, Dialoguer global boolean 196 set, boss
 * neither Wolf nor Creator, and the Assassin character.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Set to true once CorStartLevelBattle has started the fight; nothing in this class sets it
    /// back to false.
    /// </summary>
    public bool startedLevelBattle;

    public bool isHub;
    public bool isStoryLevel;
    /// <summary>
    /// Passed to GameDataManager.UnlockLevel when a story level starts.
    /// </summary>
    public int levelIndex;

    [Space(10)]
    public bool playDialogueOnStart;
    /// <summary>
    /// Dialogue id handed to DialogueManager.StartDialogue when playDialogueOnStart is set;
    /// Initialize forces that flag on in story mode.
    /// </summary>
    public int dialogueToPlay;

    [Space(10)]
    public Vector2 playerLevelMinClamp;
    public Vector2 playerLevelMaxClamp;
    /// <summary>
    /// Player spawn point for story levels; other levels use battleManager.playerStart instead.
    /// </summary>
    public Transform initialPlayerStartLocation;
    public Transform towerStartLocation;

    bool spawnAlliesEvent;

    [HideInInspector] public bool startedWolfBattle;

    bool isInitialized = true;

    BattleManager battleManager;
    BattleUIHandler battleUIHandler;

    PlayerControl playerControl;

    CameraController cameraController;

    void Awake()
    {
        // Records this scene as the last level loaded and saves at once, before Start runs any
        // level setup.
        GameDataManager.instance.lastLevelLoaded = SceneManager.GetActiveScene().name;
        GameDataManager.instance.SaveGame();
    }

    void Start()
    {
        // Initialize must run first, because in story mode it sets isStoryLevel, which the check
        // below reads.
        Initialize();
        // The current character's scene is loaded additively by its enum name, so a PlayerControl
        // may not exist yet when CorDoAfterFadeOut starts.
        LevelLoader.instance.LoadSceneAdditive(GameDataManager.instance.currentCharacter.ToString());

        if (isStoryLevel)
        {
            CheckStart();
            GameDataManager.instance.UnlockLevel(levelIndex);
        }
    }

    void OnDestroy()
    {
        // Removes the handler if a hub is destroyed before CorOnEndDialogue has unsubscribed it.
        if (isHub)
            DialogueManager.instance.EvOnEndDialogue -= OnEndDialogue;
    }

    void Initialize()
    {
        VictoryScreenManager.instance.currentLevelManager = this;

        battleManager = FindObjectOfType<BattleManager>();
        battleUIHandler = FindObjectOfType<BattleUIHandler>();

        // Clears input flags that menus, cutscenes, tutorials or a finished battle may have left
        // set, before the mode is chosen.
        InputControlManager.instance.isCGScene = false;
        InputControlManager.instance.isInTutorial = false;
        InputControlManager.instance.isInMainMenu = false;
        InputControlManager.instance.isLevelSelected = false;
        InputControlManager.instance.isBattleConcluded = false;

        // Story mode begins outside battle with opening dialogue; any other mode starts straight
        // in battle with ambient audio.
        if (GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.STORY)
        {
            InputControlManager.instance.isInBattle = false;
            battleManager.isBattleLevel = false;
            isStoryLevel = true;
            playDialogueOnStart = true;
        }
        else
        {
            AudioManager.instance.PlayAmbientOnLevel();

            battleManager.isBattleLevel = true;
            InputControlManager.instance.isInBattle = true;
            battleUIHandler.battleStart = true;
        }

        PauseMenuManager.instance.SetPausePopupMenu();
        cameraController = FindObjectOfType<CameraController>();

        // Tells BattleManager that level setup is done, only after the mode flags above are set.
        battleManager.levelInitialized = true;
    }

    void CheckStart()
    {
       StartCoroutine(CorDoAfterFadeOut());
    }

    public void StartHUBWolfFight()
    {
        startedWolfBattle = true;
        StartCoroutine(CorStarHubWolfBattle());
    }

    public void AfterWolfBattle()
    {
        // Restores the level's clamps and the normal camera clamp replaced by
        // CorStarHubWolfBattle; playerControl must already have been found by CorDoAfterFadeOut.
        playerControl.clampMinPosition = playerLevelMinClamp;
        playerControl.clampMaxPosition = playerLevelMaxClamp;
        cameraController.useSecondaryClamp = false;
    }

    public void StartLevelBattle(bool withFade)
    {
        StartCoroutine(CorStartLevelBattle(withFade));
    }

    void PositionEnemy()
    {
        // These five bosses keep enemyStart's x and z but take playerStart's y, so the enemy
        // stands at the player's height.
        if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.ArcherEnemy
            || GameDataManager.instance.currentBoss == GameDataManager.BOSSES.MageEnemy
            || GameDataManager.instance.currentBoss == GameDataManager.BOSSES.AssassinEnemy
            || GameDataManager.instance.currentBoss == GameDataManager.BOSSES.PaladinEnemy
            || GameDataManager.instance.currentBoss == GameDataManager.BOSSES.MerchantEnemy)
        {
            battleManager.enemyBase.transform.position = new Vector3(battleManager.enemyStart.position.x, battleManager.playerStart.position.y, battleManager.enemyStart.position.z);
        }
        else if (GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.STORY &&
            Dialoguer.GetGlobalBoolean(196) && GameDataManager.instance.currentBoss != GameDataManager.BOSSES.Wolf
            && GameDataManager.instance.currentBoss != GameDataManager.BOSSES.Creator
            && GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Assassin)
        {
            // Under the Assassin story condition the enemy is centred at x 0; the Angel also gets
            // a fixed y of 4.68, while other bosses keep enemyStart's y.
            if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Angel)
            {
                battleManager.enemyBase.transform.position = new Vector3(0f, 4.68f, battleManager.enemyStart.position.z);
            }
            else
            {
                battleManager.enemyBase.transform.position = new Vector3(0f, battleManager.enemyStart.position.y, battleManager.enemyStart.position.z);
            }
        }
        else
        {
            battleManager.enemyBase.transform.position = battleManager.enemyStart.position;
        }
        
    }

    IEnumerator CorDoAfterFadeOut()
    {
        // Polls every 0.1 s of real time, unaffected by timeScale, until the additively loaded
        // character scene provides a PlayerControl.
        while (!playerControl)
        {
            playerControl = FindObjectOfType<PlayerControl>();
            yield return new WaitForSecondsRealtime(.1f);
        }

        if (isStoryLevel)
        {
            if (GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.STORY &&
            Dialoguer.GetGlobalBoolean(196) && GameDataManager.instance.currentBoss != GameDataManager.BOSSES.Wolf
            && GameDataManager.instance.currentBoss != GameDataManager.BOSSES.Creator
            && GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Assassin)
            {
                // Under the Assassin story condition the player starts at x -13, keeping the start
                // point's y, with z set to 0.
                playerControl.transform.position = new Vector3(-13f, initialPlayerStartLocation.position.y, 0f);
            }
            else
            {
                playerControl.transform.position = initialPlayerStartLocation.position;
            }
        }
        else
        {
            playerControl.transform.position = battleManager.playerStart.position;
        }

        PositionEnemy();

        // check if hub position of player and clamps
        if (isHub)
        {
            playerControl.clampMinPosition = playerLevelMinClamp;
            playerControl.clampMaxPosition = playerLevelMaxClamp;
            // Hub levels get their walking bounds, and the camera targets the player's camera
            // anchor transform.
            cameraController.targetTransofrm = playerControl.cameraTransformPosition;
        }

        cameraController.startBattle = true;


        // The Assassin story condition holds the screen for 3 s of real time before fading, all
        // other cases 0.2 s.
        if (isStoryLevel && GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.STORY &&
            Dialoguer.GetGlobalBoolean(196) && GameDataManager.instance.currentBoss != GameDataManager.BOSSES.Wolf
            && GameDataManager.instance.currentBoss != GameDataManager.BOSSES.Creator
            && GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Assassin)
        {
            yield return new WaitForSecondsRealtime(3f);
        }
        else
        {
            yield return new WaitForSecondsRealtime(.2f);
        }

        // With global boolean 141 unset, the Wolf boss and the Assassin, no fade-out is started
        // here; the Assassin story condition uses FadeOut and every other case LongFadeOut.
        if (!Dialoguer.GetGlobalBoolean(141) && GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Wolf && GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Assassin)
        {
        }
        else if (GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.STORY &&
            Dialoguer.GetGlobalBoolean(196) && GameDataManager.instance.currentBoss != GameDataManager.BOSSES.Wolf
            && GameDataManager.instance.currentBoss != GameDataManager.BOSSES.Creator
            && GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Assassin)
        {
            FadeController.instance.FadeOut();
        }
        else
        {
            FadeController.instance.LongFadeOut();
        }

        if (playDialogueOnStart)
        {
            // Movement stops before the dialogue; hubs and the Assassin story condition subscribe
            // OnEndDialogue so the player is released once it ends.
            DialogueManager.instance.StopPlayerMovement();

            if (isHub || GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.STORY &&
                Dialoguer.GetGlobalBoolean(196) && GameDataManager.instance.currentBoss != GameDataManager.BOSSES.Wolf
                && GameDataManager.instance.currentBoss != GameDataManager.BOSSES.Creator
                && GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Assassin)
                DialogueManager.instance.EvOnEndDialogue += OnEndDialogue;

            DialogueManager.instance.StartDialogue(dialogueToPlay);
        }
        else
        {
            // Without opening dialogue, only hubs release the player from hold right away.
            if (isHub)
                playerControl.isOnHold = false;
        }
    }

    void OnEndDialogue()
    {
        StartCoroutine(CorOnEndDialogue());
    }

    IEnumerator CorOnEndDialogue()
    {
        // Waits 1.5 s of scaled time, then frees the player only if no battle has started in the
        // meantime; the handler then removes itself, so it runs once per subscription.
        yield return new WaitForSeconds(1.5f);
        if (!battleUIHandler.battleStart && !battleManager.isInBattle)
             playerControl.isOnHold = false;
        DialogueManager.instance.EvOnEndDialogue -= OnEndDialogue;
    }

    IEnumerator CorStarHubWolfBattle()
    {
        // Fades in, waits 2 s, moves the player to the battle start and narrows its x clamp to
        // -39..-5 with the camera's secondary clamp, until AfterWolfBattle undoes it.
        FadeController.instance.FadeIn();
        yield return new WaitForSeconds(2f);
        playerControl.transform.position = battleManager.playerStart.position;

        playerControl.clampMinPosition.x = -39f;
        playerControl.clampMaxPosition.x = -5f;
        cameraController.useSecondaryClamp = true;
        FadeController.instance.FadeOut();

        // Controls are disabled and the player is stopped before input and BattleManager enter
        // battle.
        playerControl.disableMobileControls = true;
        playerControl.disablePCControls = true;
        playerControl.StopPlayerMovement();

        InputControlManager.instance.isInBattle = true;
        battleManager.StartFight();
    }

    IEnumerator CorStartLevelBattle(bool withFade)
    {
        // The optional fade gives 2 s of scaled time before the player is moved.
        if (withFade)
        {
          FadeController.instance.FadeIn();
          yield return new WaitForSeconds(2f);
        }

        // Allies that BattleManager spawned are disabled when the game data says to play without
        // allies.
        if (!GameDataManager.instance.isWithAllies)
        {
            if (battleManager.spawnAllies)
            {
                battleManager.DisableSpawnedAllies();
            }
        }

        // The camera leaves cutscene mode and the player is held with controls off while moved to
        // playerStart; the enemy is then placed relative to that.
        cameraController.CutsceneMode(false);
        playerControl.isOnHold = true;
        playerControl.disableMobileControls = true;
        playerControl.disablePCControls = true;
        playerControl.StopPlayerMovement();
        playerControl.transform.position = battleManager.playerStart.position;
        

        PositionEnemy();


        FadeController.instance.FadeOut();
        battleManager.StartFight();
        InputControlManager.instance.isInBattle = true;
        startedLevelBattle = true;

        yield return null;
    }

    public void RestorePlayerClamp()
    {
        // Resets only the x bounds; the y clamps keep whatever values they already had.
        playerControl.clampMinPosition.x = playerLevelMinClamp.x;
        playerControl.clampMaxPosition.x = playerLevelMaxClamp.x;
    }


}

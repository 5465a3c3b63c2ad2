/*
 * Holds one shared store of game state: the current mode, character, boss and difficulty, per-slot
 * story progress, high scores, boss rush and arcade scores, achievements, and system, audio and
 * assist settings. Initialize resets story state and loads system settings from disk. On a first
 * run it writes a system save with the current key bindings, then pushes audio and post-processing
 * values to other managers. Saving and loading go through SaveLoadManager, with system data, high
 * scores and each save slot in separate files under the persistent data path. Each loader copies
 * fields out of the returned data object only when its file exists, and Update adds up play time
 * while a game is active.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using DG.Tweening;

public class GameDataManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; any later copy destroys its own game object.
    /// </summary>
    public static GameDataManager instance { get; private set; }

    [Header("Not Serialized")]
    public bool isGameActive;
    public GAMEMODES currentGameMode;
    public int currentSaveSlot;
    public bool isCurrentSaveEmpty;
    public bool hasSelectedDifficulty;
    public enum GAMEMODES { STORY, FREE, BOSSRUSH, ARCADE, NORMAL, Arena }

    [Space(10)]
    [Header("Serialized")]
    public float version;

    public CHARACTERS currentCharacter;      
    public enum CHARACTERS { Paladin, Archer, Mage, Assassin }
    /// <summary>
    /// Indexed by (int)currentCharacter; ResetGameDataManager creates four entries in CHARACTERS
    /// order.
    /// </summary>
    public CharacterData[] charactersData;

    public BOSSES currentBoss = BOSSES.Wolf;
    public enum BOSSES { SlimeKing, Minotaur, Reaper, Golem, SandWorm, Goblin, Mushroom, Samurai, Angel, Overlord, Wolf, ArcherEnemy, PaladinEnemy, MageEnemy, AssassinEnemy, DarkestEcho, MerchantEnemy, Creator, Toil }

    public DIFFICULTY currentDifficulty = DIFFICULTY.Heroic;
    public enum DIFFICULTY { Novice, Heroic, Nightmare }
    /// <summary>
    /// Per-slot level progress, 13 entries after a reset. UnlockLevel sets the same index here and
    /// in systemLevelsData.
    /// </summary>
    public LevelData[] levelsData;

    public float timeElapsed;
    public int lastLevelSelected;
    public string lastLevelLoaded;

    public bool hasPlayedIntro;
    public bool isWithAllies;

    [HideInInspector]
    public int wolfHighscore;
    [HideInInspector]
    public int slimeHighscore;
    [HideInInspector]
    public int minotaurHighscore;
    [HideInInspector]
    public int reaperHighscore;
    [HideInInspector]
    public int golemHighscore;
    [HideInInspector]
    public int sandwormHighscore;
    [HideInInspector]
    public int goblinHighscore;
    [HideInInspector]
    public int mushroomHighscore;
    [HideInInspector]
    public int samuraiHighscore;
    [HideInInspector]
    public int angelHighscore;
    [HideInInspector]
    public int overlordHighscore;
    [HideInInspector]
    public int paladinHighscore;
    [HideInInspector]
    public int archerHighscore;
    [HideInInspector]
    public int mageHighscore;
    [HideInInspector]
    public int assassinHighscore;
    [HideInInspector]
    public int merchantHighscore;
    [HideInInspector]
    public int darkestEchoHighscore;
    [HideInInspector]
    public int creatorHighscore;

    //Boss rush data
    public bool wolfDefeated;
    public bool slimeKingDefeated;
    public bool minotaurDefeated;
    public bool reaperDefeated;
    public bool golemDefeated;
    public bool sandWormDefeated;
    public bool goblinDefeated;
    public bool mushroomDefeated;
    public bool samuraiDefeated;
    public bool angelDefeated;
    public bool overlordDefeated;
    public bool darkestEchoDefeated;
    public bool creatorDefeated;
    public bool paladinDefeated;
    public bool archerDefeated;
    public bool mageDefeated;
    public bool assassinDefeated;
    public bool merchantDefeated;

    /// <summary>
    /// Boss rush running total, changed only by AddBossRushScore and ResetBossRushScore.
    /// </summary>
    int totalBossRushScore = 0;
    public int bossRushBossesDefeated;
    [HideInInspector]
    public int bossRushHighscore;

    /// <summary>
    /// Twenty achievement flags indexed by achievement number; the index-based methods below throw
    /// outside 0 to 19.
    /// </summary>
    private bool[] achievementsUnlocked = new bool[20];


    [Space(10)]
    [Header("System Settings")]
    public int currentLanguageIndex;

    //Performance settings
    //External
    public bool isShowFPSEnabled;
    public bool is60FPS;
    public bool vsyncEnabled;
    public Resolution defaultResolution;

    //Internal
    public LevelData[] systemLevelsData;
    public bool hasInitializedSystemSettings;
    /// <summary>
    /// Bindings string from playerControllerActions.Save, loaded back into those actions by
    /// LoadSystemSettings.
    /// </summary>
    public string keyBindingsData;
    /// <summary>
    /// One score per level, 13 entries, summed by GetTotalAradeScore.
    /// </summary>
    private int[] arcadeScores = new int[13];
    public bool bossRushEnabled;
    public int maxFreeModeEnabled;

    

    //Battle settings
    //External
    public bool isScreenShakeEnabled = true;
    public bool isBattleUIEnabled = true;
    public bool damageTextEnabled = true;
    public bool controllerVibrationsEnabled = true;

    //Interal
    public bool isFullscreen = true;
    public bool postProcessingEnabled = true;

    //Audio settings
    public float musicValue = 100f;
    public float sfxValue = 100f;
    public float ambientValue = 100f;
    public float voiceValue = 100f;


    [Space(10)]
    [Header("Assist Settings")]
    public bool isInfiniteStamina;

    public float playerHPMultiplier = 1f;
    public float playerDmgMultiplier = 1f;
    public float enemyHPMultiplier = 1f;
    public float enemyDmgMultiplier = 1f;
    public float gameTime = 1f;
    public bool assistUsed;


    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (isGameActive)
        {
            // Unscaled time keeps counting when Time.timeScale is lowered or set to zero.
            timeElapsed += Time.unscaledDeltaTime;
        }
       
    }

    /// <summary>
    /// Order matters: story state is reset before saved system settings load over it, and scores
    /// are reset before the first-run save. Every instance called here (input, audio, options, main
    /// game, boss rush screen, achievements) must already exist, so call this only after their
    /// Awake has run.
    /// </summary>
    public void Initialize()
    {

        // Captured before any loaded setting is applied.
        defaultResolution = Screen.currentResolution;

        ResetGameDataManager();
        LoadSystemSettings();


        ResetArcadeScores();
        ResetBossRushScore();

        

        // With no system file, or one saved before initialization, the default bindings are
        // snapshotted and the system file is written once. Later runs then take the load path with
        // the flag set.
        if (!hasInitializedSystemSettings)
        {
            keyBindingsData = InputControlManager.instance.playerControllerActions.Save();
            hasInitializedSystemSettings = true;
            SaveLoadManager.SaveSystemData(this);
        }

        AudioManager.instance.SetMusicVolume(musicValue / 100);
        AudioManager.instance.SetSFXVolume(sfxValue / 100);
        AudioManager.instance.SetAmbientMusicVolume(ambientValue / 100);
        AudioManager.instance.SetVoiceVolume(voiceValue / 100);

        // Options get the raw percentages, not the divided values passed to AudioManager.
        OptionsManager.instance.SetLocalAudioValues(musicValue, sfxValue, ambientValue, voiceValue);
        OptionsManager.instance.Initialize();
        OptionsManager.instance.RefreshAudioMenu();
        MainGameController.instance.SetPostprocessing(postProcessingEnabled);


        AchievementManager.instance.ReconcileWithGameDataManager();
    }

    public void SaveSystemSettings()
    {
        
        // Bindings are captured on every save so the current ones are stored with the other
        // settings.
        keyBindingsData = InputControlManager.instance.playerControllerActions.Save();
        SaveLoadManager.SaveSystemData(this);
    }

    public void LoadSystemSettings()
    {
        // The path is built by plain concatenation and must match the one SaveLoadManager writes.
        // With no file, every setting keeps its current value.
        if (File.Exists(Application.persistentDataPath + "TTSystemSav.boi"))
        {

            TowertaleSystemData systemData = SaveLoadManager.LoadSystemData(this);

            currentLanguageIndex = systemData.currentLanguageIndex;
            isScreenShakeEnabled = systemData.isScreenShakeEnabled;
            isBattleUIEnabled = systemData.isBattleUIEnabled;
            isShowFPSEnabled = systemData.isShowFPSEnabled;
            damageTextEnabled = systemData.damageTextEnabled;
            controllerVibrationsEnabled = systemData.controllerVibrationsEnabled;
            isFullscreen = systemData.isFullscreen;
            postProcessingEnabled = systemData.postProcessingEnabled;
            is60FPS = systemData.is60FPS;
            vsyncEnabled = systemData.vsyncEnabled;

            musicValue = systemData.musicValue;
            sfxValue = systemData.sfxValue;
            ambientValue = systemData.ambientValue;
            voiceValue = systemData.voicevalue;

            // CopyTo into this fresh 13-entry array throws if the saved array is longer; a shorter
            // one leaves the trailing entries null.
            systemLevelsData = new LevelData[13];


            systemData.systemLevelData.CopyTo(systemLevelsData, 0);


            hasInitializedSystemSettings = systemData.hasInitializedSystemSettings;

            keyBindingsData = systemData.keyBindingsData;
            // Needs InputControlManager's action sets, which are created in its Awake.
            InputControlManager.instance.playerControllerActions.Load(keyBindingsData);

            // A fresh 20-flag array is allocated, then the saved flags are copied over its start.
            achievementsUnlocked = new bool[20];
            LoadAchievements(systemData.achievementsUnlocked);

            bossRushEnabled = systemData.bossRushEnabled;
            maxFreeModeEnabled = systemData.maxFreeModeEnabled;

            wolfDefeated = systemData.wolfDefeated;
            slimeKingDefeated = systemData.slimeKingDefeated;
            minotaurDefeated = systemData.minotaurDefeated;
            reaperDefeated = systemData.reaperDefeated;
            golemDefeated = systemData.golemDefeated;
            sandWormDefeated = systemData.sandWormDefeated;
            goblinDefeated = systemData.goblinDefeated;
            mushroomDefeated = systemData.mushroomDefeated;
            samuraiDefeated = systemData.samuraiDefeated;
            angelDefeated = systemData.angelDefeated;
            overlordDefeated = systemData.overlordDefeated;
            darkestEchoDefeated = systemData.darkestEchoDefeated;
            creatorDefeated = systemData.creatorDefeated;
            paladinDefeated = systemData.paladinDefeated;
            archerDefeated = systemData.archerDefeated;
            mageDefeated = systemData.mageDefeated;
            assassinDefeated = systemData.assassinDefeated;
            merchantDefeated = systemData.merchantDefeated;
        }
    }

    public void SaveHighscores()
    {
        SaveLoadManager.SaveHighscores(this);
    }

    public void LoadHighscores()
    {
        // With no high score file, the fields keep their current values.
        if (File.Exists(Application.persistentDataPath + "TTHscoresSav.boi"))
        {
            TowertaleScoreData highScoreData = SaveLoadManager.LoadHighscores(this);

            wolfHighscore = highScoreData.wolfHighscore;
            slimeHighscore = highScoreData.slimeHighscore;
            minotaurHighscore = highScoreData.minotaurHighscore;
            reaperHighscore = highScoreData.reaperHighscore;
            golemHighscore = highScoreData.golemHighscore;
            sandwormHighscore = highScoreData.sandwormHighscore;
            goblinHighscore = highScoreData.goblinHighscore;
            mushroomHighscore = highScoreData.mushroomHighscore;
            samuraiHighscore = highScoreData.samuraiHighscore;
            angelHighscore = highScoreData.angelHighscore;
            overlordHighscore = highScoreData.overlordHighscore;
            paladinHighscore = highScoreData.paladinHighscore;
            archerHighscore = highScoreData.archerHighscore;
            mageHighscore = highScoreData.mageHighscore;
            assassinHighscore = highScoreData.assassinHighscore;
            merchantHighscore = highScoreData.merchantHighscore;
            darkestEchoHighscore = highScoreData.darkestEchoHighscore;
            creatorHighscore = highScoreData.creatorHighscore;
            bossRushHighscore = highScoreData.bossRushHighscore;
        }
    }

    public void SaveGame()
    {
        // Only story mode writes slot data; other modes leave the save untouched.
        if (currentGameMode == GAMEMODES.STORY)
        {
            SaveLoadManager.SaveData(this);
        }
    }

    public void LoadGame(int saveSlot)
    {
        // saveSlot is used only for the existence check; SaveLoadManager.LoadData is given this
        // manager, not the slot number.
        if (FileExists(saveSlot))
        {
            GameData gameData = SaveLoadManager.LoadData(this);
            charactersData = gameData.charactersData;
            levelsData = gameData.levelsData;
            timeElapsed = gameData.timeElapsed;
            hasSelectedDifficulty = gameData.hasSelectedDifficulty;
            currentDifficulty = gameData.difficulty;
            hasPlayedIntro = gameData.hasPlayedIntro;
            isWithAllies = gameData.isWithAllies;
            assistUsed = gameData.assistUsed;

            Dialoguer.SetGlobalVariablesState(gameData.dialoguerData);
        }
    }

    /// <summary>
    /// Reads a slot's data without applying it, leaving this manager's fields untouched. Returns
    /// null when the slot file is missing.
    /// </summary>
    public GameData LoadData(int saveSlot)
    {
        if (FileExists(saveSlot))
        {
            GameData gameData = SaveLoadManager.LoadCustomData(saveSlot);
            return gameData;
        }
        else
        {
            return null;
        }
    }

    public void LoadLevelData()
    {

        // currentCharacter must index an existing entry of charactersData.
        currentBoss = charactersData[(int)currentCharacter].lastLoadedBoss;
        lastLevelLoaded = charactersData[(int)currentCharacter].lastLevelLoaded;
    }

    /// <summary>
    /// Slot files are named by number; for example, slot 2 checks TTSav2.boi under the persistent
    /// data path.
    /// </summary>
    public bool FileExists(int saveSlot)
    {
        if (File.Exists(Application.persistentDataPath + "TTSav" + saveSlot + ".boi"))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Splits seconds into h:m:s without zero padding. For example, 3725.6 gives hours 1 leaving
    /// 125.6, minutes 2 leaving 5.6, and seconds 5, so "1:2:5". The int casts truncate, so
    /// fractions of a second are dropped.
    /// </summary>
    public string GetTimeElapsed(float givenTime)
    {
          
        int hours = 0;
        int minutes = 0;
        int seconds = 0;

        if (givenTime >= 3600)
        {
            hours = (int)givenTime / 3600;
            givenTime -= hours * 3600;
        }

        if (givenTime >= 60)
        {
            minutes = (int)givenTime / 60;
            givenTime -= minutes * 60;
        }

        seconds = (int)givenTime;

        return hours + ":" + minutes + ":" + seconds;
    }

    /// <summary>
    /// Maps a menu index to BOSSES in its own order, not the enum's (0 is Wolf, 11 is DarkestEcho).
    /// Any index outside 0 to 12 leaves currentBoss unchanged.
    /// </summary>
    public void SetCurrentBoss(int bossIndex)
    {
        switch (bossIndex)
        {
            case 0:
                currentBoss = BOSSES.Wolf;
                break;
            case 1:
                currentBoss = BOSSES.SlimeKing;
                break;
            case 2:
                currentBoss = BOSSES.Minotaur;
                break;
            case 3:
                currentBoss = BOSSES.Reaper;
                break;
            case 4:
                currentBoss = BOSSES.Golem;
                break;
            case 5:
                currentBoss = BOSSES.SandWorm;
                break;
            case 6:
                currentBoss = BOSSES.Goblin;
                break;
            case 7:
                currentBoss = BOSSES.Mushroom;
                break;
            case 8:
                currentBoss = BOSSES.Samurai;
                break;
            case 9:
                currentBoss = BOSSES.Angel;
                break;
            case 10:
                currentBoss = BOSSES.Overlord;
                break;
            case 11:
                currentBoss = BOSSES.DarkestEcho;
                break;
            case 12:
                currentBoss = BOSSES.Creator;
                break;
        }
    }

    /// <summary>
    /// Indexes outside 0 to 3 leave currentCharacter unchanged.
    /// </summary>
    public void SetCurrentCharacter(int charIndex)
    {
        switch (charIndex)
        {
            case 0:
                currentCharacter = CHARACTERS.Paladin;
                break;
            case 1:
                currentCharacter = CHARACTERS.Archer;
                break;
            case 2:
                currentCharacter = CHARACTERS.Mage;
                break;
            case 3:
                currentCharacter = CHARACTERS.Assassin;
                break;
        }
    }

    public void UnlockCharacter(CharacterData character)
    {
        character.isUnlocked = true;
    }


    /// <summary>
    /// Sets the unlock in both the slot copy and the system copy, then writes only the system file.
    /// levelIndex must be below 13 for both arrays.
    /// </summary>
    public void UnlockLevel(int levelIndex)
    {
        levelsData[levelIndex].isUnlocked = true;
        systemLevelsData[levelIndex].isUnlocked = true;
        SaveSystemSettings();
    }

    /// <summary>
    /// Clears story progress only: system settings, scores, achievements and the allies and assist
    /// flags are left as they are.
    /// </summary>
    public void ResetGameDataManager()
    {
        isGameActive = false;
        currentBoss = BOSSES.Wolf;
        currentDifficulty = DIFFICULTY.Heroic;


        charactersData = new CharacterData[4];
        levelsData = new LevelData[13];

        for (int i = 0; i < charactersData.Length; i++)
        {
            charactersData[i] = new CharacterData();
            // The condition covers every index of the four-entry array, so all characters start
            // unlocked.
            if (i == 0 || i == 1 || i == 2 || i == 3)
            {
                charactersData[i].isUnlocked = true;
            }
        }

        for (int i = 0; i < levelsData.Length; i++)
        {
            levelsData[i] = new LevelData();
        }

        lastLevelLoaded = string.Empty;
        lastLevelSelected = 0;

        timeElapsed = 0f;

        hasSelectedDifficulty = false;

        DialoguerCore.DialoguerDataManager.Initialize();
        hasPlayedIntro = false;
    }

    public void ToggleIsWithAllies(bool value)
    {
        isWithAllies = value;
        // SaveGame writes only in story mode, so in other modes the change stays in memory.
        SaveGame();
    }


    public void ResetArcadeScores()
    {
        for (int i = 0; i < arcadeScores.Length; i++)
        {
            arcadeScores[i] = 0;
        }

    }

    public int GetArcadeScore(int index)
    {
        return arcadeScores[index];
    }

    /// <summary>
    /// Replaces the level's score with a difficulty-scaled one: Novice x1, Heroic x1.2, Nightmare
    /// x1.5, truncated. For example, 333 on Heroic stores 399 and 1000 on Nightmare stores 1500.
    /// </summary>
    public void SetArcadeScore(int levelIndex, int score)
    {
        
        float addedScore = score;

        if(currentDifficulty == DIFFICULTY.Heroic)
        {
            addedScore = (int) (score * 1.2);
        } else if (currentDifficulty == DIFFICULTY.Nightmare)
        {
            addedScore = (int) (score * 1.5);
        }

        arcadeScores[levelIndex] = (int)addedScore;
    }

    public int GetTotalAradeScore()
    {
        int totalArcadeScore = 0;
        for (int i = 0; i < arcadeScores.Length; i++)
        {
            totalArcadeScore += arcadeScores[i];
        }

        return totalArcadeScore;
    }



    public int GetTotalBossRushScore()
    {
        return totalBossRushScore;
    }

    /// <summary>
    /// Adds to the total, rather than replacing it, using the same difficulty factors as
    /// SetArcadeScore. For example, 101 on Nightmare adds 151, since 151.5 is truncated.
    /// </summary>
    public void AddBossRushScore(int addedScore)
    {
        float newAddedScore = addedScore;

        if (currentDifficulty == DIFFICULTY.Heroic)
        {
            newAddedScore = addedScore * 1.2f;
        }
        else if (currentDifficulty == DIFFICULTY.Nightmare)
        {
            newAddedScore = addedScore * 1.5f;
        }

        totalBossRushScore += (int)newAddedScore;
    }

    public void ResetBossRushScore()
    {

        // Also rewinds and reshuffles the boss rush level order, so BossRushScreenManager.instance
        // must exist.
        BossRushScreenManager.instance.bossRushLevelIndex = 0;
        BossRushScreenManager.instance.ShuffleBossRushLevels();

        totalBossRushScore = 0;
        bossRushBossesDefeated = 0;
       
    }

    public bool GetAchievementState(int index)
    {
        return achievementsUnlocked[index];
    }

    public void UnlockAchievement(int index)
    {
        achievementsUnlocked[index] = true;
    }

    public void LockAchievement(int index)
    {
        achievementsUnlocked[index] = false;
    }

    /// <summary>
    /// Returns the stored array itself, so a caller's writes change the flags. An empty array is
    /// first replaced with 20 cleared flags.
    /// </summary>
    public bool[] GetAllAchievements()
    {
        if (achievementsUnlocked.Length > 0)
        {
            return achievementsUnlocked;
        } else
        {
            achievementsUnlocked = new bool[20];
            return achievementsUnlocked;
        }
        
    }

    void LoadAchievements(bool[] loadedAchievements)
    {
        // Copies into the existing 20-flag array from index 0; a saved array longer than 20
        // throws.
        loadedAchievements.CopyTo(achievementsUnlocked, 0);
    }

    /// <summary>
    /// True only when all 18 defeated flags are set, the character-named enemies and the merchant
    /// included.
    /// </summary>
    public bool CheckIfAllBossesDefeated()
    {
        if (wolfDefeated && slimeKingDefeated && minotaurDefeated && reaperDefeated && golemDefeated && sandWormDefeated && goblinDefeated && mushroomDefeated && samuraiDefeated && angelDefeated && overlordDefeated && darkestEchoDefeated && creatorDefeated && paladinDefeated && archerDefeated && mageDefeated && assassinDefeated && merchantDefeated)
        {
            return true;
        }

        return false;
    }

    public void EnableBossRushMode()
    {
        // Persisted at once through the system file, as is the free mode level below.
        bossRushEnabled = true;
        SaveSystemSettings();
    }

    public void SetMaxFreeModeLevel(int newMax)
    {
        maxFreeModeEnabled = newMax;
        SaveSystemSettings();
    }
}

/// <summary>
/// Per-character progress saved with each slot: unlock state, tutorial state, and the last level
/// and boss loaded.
/// </summary>
[Serializable]
public class CharacterData
{
    public bool isUnlocked;
    public bool isTutorialPlayed;
    public string lastLevelLoaded;
    public GameDataManager.BOSSES lastLoadedBoss = GameDataManager.BOSSES.Wolf;
}

/// <summary>
/// Per-level unlock flags; the same type fills both the slot and the system level arrays.
/// </summary>
[Serializable]
public class LevelData
{
    public bool isUnlocked;
    public bool nightmareUnlocked;
}

/*
 * Serializable record of game settings and progress. It holds language, display and audio options,
 * key bindings, achievements, boss-rush and free-mode values, and a defeated flag for each boss
 * and character. The constructor fills every field from GameDataManager. It copies the level and
 * achievement arrays into fixed-size arrays of its own.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class TowertaleSystemData
{
    /// <summary>
    /// These initializers run before the constructor body, which then overwrites every field. They
    /// only take effect for instances created without this constructor.
    /// </summary>
    public int currentLanguageIndex;
    public bool isScreenShakeEnabled = true;
    public bool isBattleUIEnabled = true;
    public bool isShowFPSEnabled;
    public bool damageTextEnabled = true;
    public bool controllerVibrationsEnabled = true;
    public bool isFullscreen = true;
    public bool postProcessingEnabled = true;
    public bool is60FPS;
    public bool vsyncEnabled;
    public float musicValue = 100.0f;
    public float sfxValue = 100.0f;
    public float ambientValue = 100.0f;
    public float voicevalue = 100.0f;
    public LevelData[] systemLevelData;
    public bool hasInitializedSystemSettings;
    public string keyBindingsData;
    public bool[] achievementsUnlocked;
    public bool bossRushEnabled;
    public int maxFreeModeEnabled;
    //Bosses defeated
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
    //characters defeated
    public bool paladinDefeated;
    public bool archerDefeated;
    public bool mageDefeated;
    public bool assassinDefeated;
    public bool merchantDefeated;

    /// <summary>
    /// Scalars are copied by value. A null manager throws on the first read, because there is no
    /// null check.
    /// </summary>
    public TowertaleSystemData(GameDataManager dataManager)
    {
        currentLanguageIndex = dataManager.currentLanguageIndex;
        isScreenShakeEnabled = dataManager.isScreenShakeEnabled;
        isBattleUIEnabled = dataManager.isBattleUIEnabled;
        isShowFPSEnabled = dataManager.isShowFPSEnabled;
        damageTextEnabled = dataManager.damageTextEnabled;
        controllerVibrationsEnabled = dataManager.controllerVibrationsEnabled;
        isFullscreen = dataManager.isFullscreen;
        postProcessingEnabled = dataManager.postProcessingEnabled;
        is60FPS = dataManager.is60FPS;
        vsyncEnabled = dataManager.vsyncEnabled;
        musicValue = dataManager.musicValue;
        sfxValue = dataManager.sfxValue;
        ambientValue = dataManager.ambientValue;
        voicevalue = dataManager.voiceValue;
        // A fixed 13-slot copy of the manager's levelsData. A longer source makes CopyTo throw
        // ArgumentException; a shorter one leaves trailing entries at their default.
        systemLevelData = new LevelData[13];
        dataManager.levelsData.CopyTo(systemLevelData, 0);
        hasInitializedSystemSettings = dataManager.hasInitializedSystemSettings;
        keyBindingsData = dataManager.keyBindingsData;
        // Same rule for achievements: GetAllAchievements must return at most 20 entries, and any
        // missing ones stay false.
        achievementsUnlocked = new bool[20];
        dataManager.GetAllAchievements().CopyTo(achievementsUnlocked, 0);
        bossRushEnabled = dataManager.bossRushEnabled;
        maxFreeModeEnabled = dataManager.maxFreeModeEnabled;
        // The defeated flags are copied one by one. A new boss or character needs a field above, a
        // line here and a matching manager member.
        wolfDefeated = dataManager.wolfDefeated;
        slimeKingDefeated = dataManager.slimeKingDefeated;
        minotaurDefeated = dataManager.minotaurDefeated;
        reaperDefeated = dataManager.reaperDefeated;
        golemDefeated = dataManager.golemDefeated;
        sandWormDefeated = dataManager.sandWormDefeated;
        goblinDefeated = dataManager.goblinDefeated;
        mushroomDefeated = dataManager.mushroomDefeated;
        samuraiDefeated = dataManager.samuraiDefeated;
        angelDefeated = dataManager.angelDefeated;
        overlordDefeated = dataManager.overlordDefeated;
        darkestEchoDefeated = dataManager.darkestEchoDefeated;
        creatorDefeated = dataManager.creatorDefeated;
        paladinDefeated = dataManager.paladinDefeated;
        archerDefeated = dataManager.archerDefeated;
        mageDefeated = dataManager.mageDefeated;
        assassinDefeated = dataManager.assassinDefeated;
        merchantDefeated = dataManager.merchantDefeated;
}
}

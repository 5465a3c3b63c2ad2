/*
 * Builds a serializable snapshot of the live GameDataManager for one save slot. It copies the
 * version, the character and level arrays, elapsed time, difficulty and flags. It also stores
 * Dialoguer's global variable state as a string.
 */
using System.Collections.Generic;
using UnityEngine;
using System;


[System.Serializable]
public class GameData
{
    public float version;

    public CharacterData[] charactersData;

    public LevelData[] levelsData;

    public float timeElapsed;

    //Dialoguer data that will be saved in the game data file
    public string dialoguerData;

    public bool hasSelectedDifficulty;

    public bool hasPlayedIntro;

    public GameDataManager.DIFFICULTY difficulty;

    public bool isWithAllies;
    public bool assistUsed;

    public GameData(GameDataManager dataManager)
    {
        // With no manager, every field keeps its default and both arrays stay null.
        if (dataManager == null) return;

        version = dataManager.version;

        // CopyTo throws if the manager's array is longer than this one; a shorter array leaves the
        // trailing entries at their default.
        charactersData = new CharacterData[4];
        dataManager.charactersData.CopyTo(charactersData, 0);

        levelsData = new LevelData[13];
        dataManager.levelsData.CopyTo(levelsData, 0);

        timeElapsed = dataManager.timeElapsed;

        dialoguerData = Dialoguer.GetGlobalVariablesState();

        // Only the current character's entry in the copy receives the last loaded level, and
        // below, the current boss.
        charactersData[(int)dataManager.currentCharacter].lastLevelLoaded = dataManager.lastLevelLoaded;

        hasSelectedDifficulty = dataManager.hasSelectedDifficulty;

        charactersData[(int)dataManager.currentCharacter].lastLoadedBoss = dataManager.currentBoss;
        difficulty = dataManager.currentDifficulty;

        hasPlayedIntro = dataManager.hasPlayedIntro;
        isWithAllies = dataManager.isWithAllies;

        assistUsed = dataManager.assistUsed;
    }
}

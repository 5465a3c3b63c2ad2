/*
 * Serializable record of high scores: one int per boss or character, plus one for boss rush. The
 * constructor copies them field by field from GameDataManager. Because ints are copied by value,
 * the record does not follow later changes to the manager.
 */
using System;
using UnityEngine;

[System.Serializable]
public class TowertaleScoreData
{
    public int wolfHighscore;
    public int slimeHighscore;
    public int minotaurHighscore;
    public int reaperHighscore;
    public int golemHighscore;
    public int sandwormHighscore;
    public int goblinHighscore;
    public int mushroomHighscore;
    public int samuraiHighscore;
    public int angelHighscore;
    public int overlordHighscore;
    public int paladinHighscore;
    public int archerHighscore;
    public int mageHighscore;
    public int assassinHighscore;
    public int merchantHighscore;
    public int darkestEchoHighscore;
    public int creatorHighscore;
    public int bossRushHighscore;


    /// <summary>
    /// There is no null check, so a null manager throws on the first read. Adding a score needs
    /// both a field above and a copy line here.
    /// </summary>
    public TowertaleScoreData(GameDataManager dataManager)
    {
        wolfHighscore = dataManager.wolfHighscore;
        slimeHighscore = dataManager.slimeHighscore;
        minotaurHighscore = dataManager.minotaurHighscore;
        reaperHighscore = dataManager.reaperHighscore;
        golemHighscore = dataManager.golemHighscore;
        sandwormHighscore = dataManager.sandwormHighscore;
        goblinHighscore = dataManager.goblinHighscore;
        mushroomHighscore = dataManager.mushroomHighscore;
        samuraiHighscore = dataManager.samuraiHighscore;
        angelHighscore = dataManager.angelHighscore;
        overlordHighscore = dataManager.overlordHighscore;
        paladinHighscore = dataManager.paladinHighscore;
        archerHighscore = dataManager.archerHighscore;
        mageHighscore = dataManager.mageHighscore;
        assassinHighscore = dataManager.assassinHighscore;
        merchantHighscore = dataManager.merchantHighscore;
        darkestEchoHighscore = dataManager.darkestEchoHighscore;
        creatorHighscore = dataManager.creatorHighscore;
        bossRushHighscore = dataManager.bossRushHighscore;

    }
}

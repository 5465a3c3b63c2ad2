/*
 * Holds the goblin idle until the battle starts, then switches to GoblinPattern1. Outside Arena
 * mode, it first plays the intro animation and audio clip 11.
 */
using UnityEngine;
using DG.Tweening;

public class GoblinWaitingState : IEnemyState
{
    private EnemyBase enemyBase;

    bool introDone;

    public GoblinWaitingState()
    {

    }

    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;
        enemyBase.EvGroundEnd += OnStartGrounded;

        if(GameDataManager.instance.currentGameMode != GameDataManager.GAMEMODES.Arena)
        {
            introDone = true;
            enemyBase.MyAnim.SetBool("IsIntro", true);
            enemyBase.PlayRoundRobinAudioNoPitchChange(11);
        }
        else
        {
            introDone = true;
        }
    }

    public void Execute()
    {
        // Both Enter branches set introDone, so in practice only battleStart holds the change
        // back.
        if (enemyBase.battleStart && introDone)
            enemyBase.ChangeState(new GoblinPattern1());
    }

    /// <summary>
    /// Landing ends the intro pose.
    /// </summary>
    void OnStartGrounded()
    {
        enemyBase.MyAnim.SetBool("IsIntro", false);
    }

    public void Exit()
    {
        enemyBase.EvGroundEnd -= OnStartGrounded;
    }

    public void OnTriggerEnter(Collider2D other)
    {
        
    }
}

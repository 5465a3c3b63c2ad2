/*
 * Holds the archer idle before the fight, flipping it once on entry unless it is a player ally,
 * then switches to ArcherEnemyPattern1 as soon as battleStart is set.
 */
using UnityEngine;

public class ArcherEnemyWaitingState : IEnemyState
{
    private EnemyBase enemyBase;

    #region INTERFACE METHODS

    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;
        if(!enemyBase.playerAlly)
            enemyBase.DoFlip();
    }

    public void Execute()
    {
        if (enemyBase.battleStart)
        {
            enemyBase.ChangeState(new ArcherEnemyPattern1());
        }
    }

    public void Exit()
    {

    }

    public void OnTriggerEnter(Collider2D other)
    {

    }

    #endregion
}

/*
 * Holds the assassin before the fight, flipping it once on entry, then switches to
 * AssassinEnemyPattern1 as soon as battleStart is set.
 */
using UnityEngine;

public class AssassinEnemyWaitingState : IEnemyState
{
    private EnemyBase enemyBase;

    #region INTERFACE METHODS

    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;
        enemyBase.DoFlip();
    }

    public void Execute()
    {
        if (enemyBase.battleStart)
        {
            enemyBase.ChangeState(new AssassinEnemyPattern1());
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

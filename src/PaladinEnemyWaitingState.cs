/*
 * Holds a boss until the battle starts, turning it first unless it is an ally, then hands control
 * to PaladinEnemyPattern1.
 */
using UnityEngine;

public class PaladinEnemyWaitingState : IEnemyState
{
    private EnemyBase enemyBase;

    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;

        if (!enemyBase.playerAlly)
        {
            enemyBase.DoFlip();
        }
    }

    public void Execute()
    {
        if (enemyBase.battleStart)
        {
            enemyBase.ChangeState(new PaladinEnemyPattern1());
        }
    }

    public void Exit()
    {

    }

    public void OnTriggerEnter(Collider2D other)
    {

    }
}

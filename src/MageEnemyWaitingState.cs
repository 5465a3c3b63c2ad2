/*
 * Holds a mage until the battle starts. A hostile mage calls DoFlip once on entry, and once
 * battleStart is set the state switches to MageEnemyPattern1.
 */
using UnityEngine;

public class MageEnemyWaitingState : IEnemyState
{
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
            enemyBase.ChangeState(new MageEnemyPattern1());
        }
    }

    public void Exit()
    {
    }

    public void OnTriggerEnter(Collider2D other)
    {
    }

    private EnemyBase enemyBase;
}

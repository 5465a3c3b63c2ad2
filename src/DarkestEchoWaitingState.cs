/*
 * Holds the boss idle after flipping it once on entry, then switches to DarkestEchoPattern1 as
 * soon as battleStart is true.
 */
using UnityEngine;

public class DarkestEchoWaitingState : IEnemyState
{
    private EnemyBase enemyBase;

    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;

        enemyBase.DoFlip();
    }

    public void Execute()
    {
        if (enemyBase.battleStart)
        {
            enemyBase.ChangeState(new DarkestEchoPattern1());
        }
    }

    public void Exit()
    {
    }

    public void OnTriggerEnter(Collider2D other)
    {
    }
}

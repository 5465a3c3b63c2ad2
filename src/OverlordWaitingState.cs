/*
 * Holds the Overlord idle until enemyBase.battleStart turns true, then switches it to a new
 * OverlordPattern1 on that frame.
 */
using UnityEngine;

public class OverlordWaitingState : IEnemyState
{
    private EnemyBase enemyBase;

    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;
    }

    public void Execute()
    {
        if (enemyBase.battleStart)
        {
            enemyBase.ChangeState(new OverlordPattern1());
        }
    }

    public void Exit()
    {

    }

    public void OnTriggerEnter(Collider2D other)
    {

    }


}

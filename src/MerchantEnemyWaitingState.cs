/*
 * Holds the boss idle, checking each Execute whether the EnemyBase reports the battle started,
 * then changes its state to MerchantEnemyPattern1.
 */
using UnityEngine;

public class MerchantEnemyWaitingState : IEnemyState
{
    private EnemyBase enemyBase;

    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;
    }

    public void Execute()
    {
        if(enemyBase.battleStart)
        {
            enemyBase.ChangeState(new MerchantEnemyPattern1());
        }
    }

    public void Exit()
    {
        
    }

    public void OnTriggerEnter(Collider2D other)
    {
        
    }
}

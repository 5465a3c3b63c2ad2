/*
 * Holds the boss idle with walking and charging animations off until EnemyBase.battleStart turns
 * true. Execute then switches the enemy to MinotaurPattern1 through ChangeState.
 */
using UnityEngine;

public class MinotaurWaitingState : IEnemyState
{
    private EnemyBase enemyBase;
    private float startWaitTimer;
    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase; //important step
        enemyBase.MyAnim.SetBool("IsWalking", false);
        enemyBase.MyAnim.SetBool("IsCharging", false);
    }
    public void Execute()
    {
        if (enemyBase.battleStart)
        {
            enemyBase.ChangeState(new MinotaurPattern1());
        }
    }
    public void Exit()
    {
        
    }

    public void OnTriggerEnter(Collider2D other) { }
}

/*
 * Keeps the boss idle with walking off until the enemy reports that the battle has started, then
 * switches it to a new ReaperPattern1 state.
 */
using UnityEngine;

public class ReaperWaitingState : IEnemyState
{
    private EnemyBase enemyBase;

    private float startWaitTimer;
    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;
        enemyBase.MyAnim.SetBool("IsWalking", false);
    }

    public void Execute()
    {
        if (enemyBase.battleStart)
            enemyBase.ChangeState(new ReaperPattern1());
    }

    public void Exit() { }

    public void OnTriggerEnter(Collider2D other) { }
}

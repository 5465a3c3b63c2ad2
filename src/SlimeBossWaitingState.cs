/*
 * Holds the slime boss idle before the fight: Enter stops the walk animation, and each Execute
 * checks battleStart, switching to a fresh SlimeBossPattern1 once it is set.
 */
using UnityEngine;

public class SlimeBossWaitingState : IEnemyState {
    EnemyBase enemyBase;
    float startWaitTimer;

    public void Enter(EnemyBase enemyBase) {
        this.enemyBase = enemyBase;

        enemyBase.MyAnim.SetBool("IsWalking", false);
    }


    public void Execute() {
        if (enemyBase.battleStart) {
            enemyBase.ChangeState(new SlimeBossPattern1());
        }
    }

    public void Exit() {
    }

    public void OnTriggerEnter(Collider2D other) {
    }
}

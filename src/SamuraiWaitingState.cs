/*
 * Idles until the enemy's battleStart flag is set, then switches the enemy to a new
 * SamuraiPattern1 state.
 */
using UnityEngine;

public class SamuraiWaitingState : IEnemyState {

    EnemyBase enemyBase;
    public void Enter(EnemyBase enemyBase) {
        this.enemyBase = enemyBase;
    }

    public void Execute() {
        if (enemyBase.battleStart) {
            enemyBase.ChangeState(new SamuraiPattern1());
        }
    }

    

    public void Exit() {
    }

    public void OnTriggerEnter(Collider2D other) {
    }
    
}

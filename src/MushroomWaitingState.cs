/*
 * Idle state that polls battleStart on each Execute and switches the enemy to MushroomPattern1
 * once it is set.
 */
using UnityEngine;

public class MushroomWaitingState : IEnemyState
{
    EnemyBase enemyBase;

    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;
    }

    public void Execute()
    {
        if(enemyBase.battleStart)
        {
            // Creates a new MushroomPattern1 each time the state changes.
            enemyBase.ChangeState(new MushroomPattern1());
        }
    }

    public void Exit()
    {
        
    }

    public void OnTriggerEnter(Collider2D other)
    {
       
    }
}

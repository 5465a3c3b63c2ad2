/*
 * Holds the sand worm before the fight: Enter starts a continuous shake outside story levels, and
 * each tick switches to SandWormPattern1 once battleStart is set.
 */
using UnityEngine;

public class SandWormWaitingState : IEnemyState
{
        
   private EnemyBase enemyBase;
   private float startWaitTimer;
    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;
        if(!enemyBase.levelManager.isStoryLevel)
            enemyBase.ContinousShake();
    }

    public void Execute()
    {
        
        if (enemyBase.battleStart)
        {
            enemyBase.ChangeState(new SandWormPattern1());
        }
    }

    public void Exit()
    {
        
    }

    public void OnTriggerEnter(Collider2D other)
    {
    }
}

/*
 * Idles the Creator boss until battleStart is set, then switches it to CreatorPattern1.
 */
using UnityEngine;
using DG.Tweening;

public class CreatorWaitingState : IEnemyState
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
            // Execute runs each frame, so the switch happens on the first frame after battleStart
            // becomes true.
            enemyBase.ChangeState(new CreatorPattern1());
        }
    }

    public void Exit()
    {
    }

    public void OnTriggerEnter(Collider2D other)
    {

    }
}

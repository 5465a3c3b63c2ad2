using UnityEngine;

/// <summary>
/// Script adaptation of GolemController.cs idle logic
/// </summary>
public class GolemWaitingState : IEnemyState
{
    #region Private Properties

    EnemyBase enemyBase;

    float startWaitTimer;
    #endregion

    #region IState Methods
    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;

        enemyBase.MyAnim.SetBool("IsWalking", false);
    }

    public void Execute()
    {
        // Transition initial state at the start of battle
        if (enemyBase.battleStart)
        {
            enemyBase.ChangeState(new GolemPattern1());
        }

        // Look towards player when battle state logic has not started yet
        enemyBase.RotateTowardsTarget();
    }

    public void Exit()
    {

    }

    public void OnTriggerEnter(Collider2D other)
    {

    }

    #endregion IState Methods
}

using UnityEngine;

public class AngelWaitingState : IEnemyState
{
    private EnemyBase enemyBase;

    public AngelWaitingState() {
    }

    /// <summary>
    /// Initialize references and events to current source.
    /// </summary>
    /// <param name="enemyBase"></param>
    public void Enter(EnemyBase enemyBase) {
        this.enemyBase = enemyBase;
    }

    /// <summary>
    /// Called every frame to execute any needed states.
    /// </summary>
    public void Execute() {
        // The fight starts at AngelPattern1 once battleStart is set. Until then this state does
        // nothing.
        if (enemyBase.battleStart) {
            enemyBase.ChangeState(new AngelPattern1());
        }
    }

    /// <summary>
    /// Clear events before existing source.
    /// </summary>
    public void Exit() {

    }

    /// <summary>
    /// Called when a source colliding with this source.
    /// </summary>
    /// <param name="other"></param>
    public void OnTriggerEnter(Collider2D other) {

    }
}

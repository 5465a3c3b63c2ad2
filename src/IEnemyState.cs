using UnityEngine;

/// <summary>
/// One state of a boss's behaviour. EnemyBase holds the current state, calls Exit on it before
/// Enter on the next one, calls Execute every frame once the battle has started, and forwards its
/// trigger contacts to OnTriggerEnter.
/// </summary>
public interface IEnemyState
{
    /// <summary>
    /// Called once when EnemyBase switches to this state; the state keeps the enemy it drives.
    /// </summary>
    void Enter(EnemyBase enemyBase);

    /// <summary>
    /// Called every frame while this is the current state and the battle runs.
    /// </summary>
    void Execute();

    /// <summary>
    /// Called once before EnemyBase switches to another state.
    /// </summary>
    void Exit();

    void OnTriggerEnter(Collider2D other);
}

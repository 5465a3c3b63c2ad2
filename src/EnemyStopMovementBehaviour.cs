/*
 * Sets the enemy's stop-movement flag for as long as this animator state is active, caching the
 * EnemyBase on first entry.
 */
using UnityEngine;

public class EnemyStopMovementBehaviour : StateMachineBehaviour
{
    private EnemyBase enemyBase;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(!enemyBase)
            enemyBase = animator.GetComponent<EnemyBase>();

        enemyBase.isStopMovement = true;
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        enemyBase.isStopMovement = false;
    }
}

/*
 * When this animator state exits, looks up the enemy once and invokes its ground-end callback if
 * one is assigned.
 */
using UnityEngine;

public class EnemyGroundedEnd : StateMachineBehaviour
{
    private EnemyBase enemyBase;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (enemyBase == null)
            enemyBase = animator.GetComponent<EnemyBase>();

        if (enemyBase.EvGroundEnd != null)
            enemyBase.EvGroundEnd();
    }
}

/*
 * Marks the enemy as flinching when this animator state starts, and raises its flinch-end callback
 * on exit if one is assigned.
 */
using UnityEngine;

public class EnemyFlinchBehaviour : StateMachineBehaviour
{
    private EnemyBase enemyBase;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (enemyBase == null)
            enemyBase = animator.GetComponent<EnemyBase>();

        enemyBase.Flinch = true;
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (enemyBase.EvFlinchEnd != null)
            enemyBase.EvFlinchEnd();
    }
}

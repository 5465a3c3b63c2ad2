/*
 * Flags the enemy as attacking while this animator state runs, invoking its enter-attack callback
 * on entry and its end-attack callback on exit.
 */
using UnityEngine;

public class EnemyAttackBehaviour : StateMachineBehaviour
{
    private EnemyBase enemyBase;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        enemyBase = animator.GetComponent<EnemyBase>();
        // When the animator sits on a child object, the EnemyBase on the hierarchy root is used
        // instead.
        if (!enemyBase)
            enemyBase = animator.transform.root.GetComponent<EnemyBase>();

        if (enemyBase.EvEnterAttack != null)
            enemyBase.EvEnterAttack();

        enemyBase.Attack = true;
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        enemyBase.Attack = false;
        enemyBase.EvEndAttack();
    }
}

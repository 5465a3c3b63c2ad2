/*
 * On entering the jump-start state, clears the FinishedJumping flag left by the previous jump's
 * end state and raises the enemy's end-start-jump callback.
 */
using UnityEngine;

public class EnemyJumpStartBehavior : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (animator.GetBool("FinishedJumping"))
        {
            animator.SetBool("FinishedJumping", false);
        }

        EnemyBase enemyBase = animator.GetComponent<EnemyBase>();

        if (enemyBase.EvEndStartJump != null)
            enemyBase.EvEndStartJump();
    }
}

/*
 * Handles the landing phase of an enemy jump: entry raises the start-end-jump callback, and exit
 * resets the animator's jump flags and raises the end-jump callback.
 */
using UnityEngine;

public class EnemyJumpEndBehavior : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        EnemyBase enemyBase = animator.GetComponent<EnemyBase>();

        if (enemyBase.EvStartEndJump != null)
            enemyBase.EvStartEndJump();
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(animator.GetBool("IsJump"))
            animator.SetBool("IsJump", false);

        // Stays true until EnemyJumpStartBehavior clears it when the next jump begins.
        if (!animator.GetBool("FinishedJumping"))
            animator.SetBool("FinishedJumping", true);

        EnemyBase enemyBase = animator.GetComponent<EnemyBase>();

        if(enemyBase.EvEndJump != null)
            enemyBase.EvEndJump();
    }
}

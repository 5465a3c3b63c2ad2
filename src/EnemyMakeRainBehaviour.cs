/*
 * Clears the animator's MakeRain flag whenever this state exits.
 */
using UnityEngine;

public class EnemyMakeRainBehaviour : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool("MakeRain", false);
    }
}

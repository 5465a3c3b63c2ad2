/*
 * Calls the player controller's StartCrouch on every entry into this animator state.
 */
using UnityEngine;

public class PlayerCrouchBehaviour : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        PlayerControl playerControl = animator.GetComponent<PlayerControl>();
        playerControl.StartCrouch();
    }
}

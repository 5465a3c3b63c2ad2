using UnityEngine;

public class PlayerJumpBehaviour : StateMachineBehaviour
{
    private PlayerControl playerControl;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        //get the player controller script, if it doesn't have one
        if (!playerControl)
            playerControl = animator.GetComponent<PlayerControl>();
        // Runs on every way out of the state, interrupted transitions included.
        playerControl.EndJump();
    }
}

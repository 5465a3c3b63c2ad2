using UnityEngine;

public class PlayerFlinchBehaviour : StateMachineBehaviour
{
    private PlayerControl playerControl;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        //get the player controller script, if it doesn't have one
        if (!playerControl)
            playerControl = animator.GetComponent<PlayerControl>();
        // StartFlinch on enter and EndFlinch on exit bracket the whole flinch state.
        playerControl.StartFlinch();
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        //get the player controller script, if it doesn't have one
        if (!playerControl)
            playerControl = animator.GetComponent<PlayerControl>();
        playerControl.EndFlinch();
    }
}

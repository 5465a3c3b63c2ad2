using UnityEngine;

public class PlayerActionBehaviour : StateMachineBehaviour
{
    private PlayerControl playerControl;

    /// <summary>
    /// StartAction and EndAction bracket the state, running once per enter and once per exit.
    /// </summary>
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        //get the player controller script, if it doesn't have one
        if (!playerControl)
            playerControl = animator.GetComponent<PlayerControl>();

        playerControl.StartAction();
    }
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        //get the player controller script, if it doesn't have one
        if (!playerControl)
            playerControl = animator.GetComponent<PlayerControl>();

        playerControl.EndAction();
    }
}

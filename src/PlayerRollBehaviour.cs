using UnityEngine;

public class PlayerRollBehaviour : StateMachineBehaviour
{
    private PlayerControl pc;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        //get the player controller script, if it doesn't have one
        if (!pc)
            pc = animator.GetComponent<PlayerControl>();
        // EndRoll also runs when the roll is interrupted by another transition.
        pc.EndRoll();
    }
}

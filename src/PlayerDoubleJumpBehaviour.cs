/*
 * Clears the animator's IsDoubleJumping flag when this state exits, if it is still set.
 */
using UnityEngine;

public class PlayerDoubleJumpBehaviour : StateMachineBehaviour
{
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if(animator.GetBool("IsDoubleJumping"))
			animator.SetBool("IsDoubleJumping", false);
	}
}

/*
 * On entering this animator state, calls the player controller's custom-behaviour hook, reusing
 * the controller after the first lookup.
 */
using UnityEngine;

public class PlayerCustomBehaviour : StateMachineBehaviour
{
	private PlayerControl playerControl;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
		if (!playerControl)
			playerControl = animator.GetComponent<PlayerControl>();
		playerControl.OnEnterCustomBehaviour();
    }
}

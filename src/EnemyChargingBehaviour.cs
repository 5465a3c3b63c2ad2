/*
 * Sets the enemy's charging flag on entering this animator state and invokes its end-charging
 * callback on exit.
 */
using UnityEngine;

public class EnemyChargingBehaviour : StateMachineBehaviour
{
	private EnemyBase enemyBase;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Cached here for reuse on exit.
		enemyBase = animator.GetComponent<EnemyBase>();
		enemyBase.isCharging = true;
	}

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
		enemyBase.EvEndCharging();
    }
}

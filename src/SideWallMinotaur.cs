/*
 * Side-wall trigger that stops a charging enemy when its attack collider hits the wall. It ends
 * the charge, disables the attack colliders, plays the flinch animation, stops the enemy's first
 * looping source, plays round-robin sound 18, starts the rain routine and lightly shakes the
 * camera.
 */
using UnityEngine;

public class SideWallMinotaur : MonoBehaviour
{
    private EnemyBase enemyBase;
    private CameraShaker cameraShaker;

    void Start()
    {
        cameraShaker = FindObjectOfType<CameraShaker>();
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if(col.tag == "EnemyAttackCollider")
        {
            enemyBase = col.GetComponent<EnemyAttackCollider>().enemyBase;

            // Checking isCharging first and clearing it right after means the stop sequence runs
            // once per charge, even if several attack colliders reach the wall.
            if(!enemyBase.isCharging)
            {
                return;
            }

            enemyBase.isCharging = false;
            enemyBase.DisableAttackColliders();
            enemyBase.MyAnim.SetTrigger("Flinch");
            enemyBase.MyAnim.SetBool("IsCharging", false);
            enemyBase.loopingSources[0].Stop();
            enemyBase.PlayRoundRobinAudio(18);
            enemyBase.StartMakeRainRandomly();
            cameraShaker.LightShake();
        }
    }
}

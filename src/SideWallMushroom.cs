/*
 * When an enemy attack collider enters this side-wall trigger during a charge, shakes the camera
 * lightly and fires custom event 4 on that enemy's EnemyBase; other contacts are ignored.
 */
using UnityEngine;

public class SideWallMushroom : MonoBehaviour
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

            // This script only reads isCharging and never clears it.
            if(!enemyBase.isCharging)
            {
                return;
            }

            cameraShaker.LightShake();
            enemyBase.CustomEventTrigger(4);
        }
    }
}

/*
 * Side-wall trigger that, only during the MerchantEnemy boss, fires custom event 0 on the
 * EnemyBase of any collider tagged Enemy that enters it. That collider must carry an
 * EnemyAttackCollider component, since the EnemyBase is reached through it.
 */
using UnityEngine;

public class SideWallMerchant : MonoBehaviour
{
    private EnemyBase enemyBase;
    private CameraShaker cameraShaker;

    void Start()
    {
        cameraShaker = FindObjectOfType<CameraShaker>();
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if(col.tag == "Enemy")
        {
            if(GameDataManager.instance.currentBoss != GameDataManager.BOSSES.MerchantEnemy)
            {
                return;
            }

            enemyBase = col.GetComponent<EnemyAttackCollider>().enemyBase;
            enemyBase.CustomEventTrigger(0);
        }
    }
}

/*
 * Relays trigger contacts to the EnemyBase two parents up. A start zone (isEndDetection false)
 * sets the player as target only while the enemy has none. An end zone clears target and
 * controller when the player leaves, unless that player is rolling.
 */
using UnityEngine;

public class Detection : MonoBehaviour
{

    [SerializeField] private bool isEndDetection;
    private EnemyBase enemyBase;

    private void Awake()
    {
        enemyBase = transform.parent.parent.GetComponent<EnemyBase>();
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        if (other.tag == "Player" && !isEndDetection && enemyBase.Target == null)
        {
            enemyBase.Target = other.transform;
            enemyBase.TargetController = other.GetComponent<PlayerControl>() as PlayerControl;
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        //if nothing is detected anymore

        if (other.tag == "Player" && enemyBase.TargetController != null && !enemyBase.TargetController.rolling && isEndDetection)
        {
            enemyBase.Target = null;
            enemyBase.TargetController = null;
        }
    }
}

/*
 * Holds a wolf before battle. Enter sets the horizontal clamp for the hub arena (centre -26, range
 * -41 to -9) or the normal arena (-41 to 9). Execute switches the EnemyBase to WolfPattern1 once
 * battleStart is set.
 */
using UnityEngine;

public class WolfWaitingState : IEnemyState
{
    private EnemyBase enemyBase;
    private float zeroLevel;
    private float minXLevel;
    private float maxXLevel;

    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;

        // Without a levelManager no clamp is set here, and the level fields stay 0.
        if (enemyBase.levelManager != null)
        {
            if (enemyBase.levelManager.isHub)
            {
                zeroLevel = -26;
                enemyBase.enemyData.clampMinPosition = new Vector2(zeroLevel - 15, enemyBase.enemyData.clampMinPosition.y);
                enemyBase.enemyData.clampMaxPosition = new Vector2(zeroLevel + 17, enemyBase.enemyData.clampMaxPosition.y);
            }
            else
            {
                zeroLevel = 0;
                enemyBase.enemyData.clampMinPosition = new Vector2(-41, enemyBase.enemyData.clampMinPosition.y);
                enemyBase.enemyData.clampMaxPosition = new Vector2(9, enemyBase.enemyData.clampMaxPosition.y);
            }

            minXLevel = zeroLevel - 24;
            maxXLevel = zeroLevel + 24;
        }
    }

    public void Execute()
    {
        if (enemyBase.battleStart)
        {
            enemyBase.ChangeState(new WolfPattern1());
        }
    }

    public void Exit()
    {

    }

    public void OnTriggerEnter(Collider2D other)
    {
    }
}

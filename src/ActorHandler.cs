/*
 * At start, gathers every EnemyBase in the scene and raises each enemy's sprite sorting orders by
 * a step that grows by 100 per enemy, so different enemies' sprites land in separate sorting
 * bands.
 */
using UnityEngine;

public class ActorHandler : MonoBehaviour
{
    public EnemyBase[] enemies;

    #region MonoBehaviours
    // Start is called before the first frame update
    void Start()
    {
        InitializeEnemies();
    }
    #endregion

    #region Methods
    private void InitializeEnemies()
    {
        enemies = FindObjectsOfType<EnemyBase>();

        // fix sorting layers of sprite renderers
        int sortingAdjustment = 100;

        foreach(EnemyBase enemy in enemies)
        {
            SpriteRenderer[] enemySprites = enemy.GetComponentsInChildren<SpriteRenderer>();

            foreach (SpriteRenderer enemySprite in enemySprites)
            {
                // Example: every sprite of the first enemy gets +100, every sprite of the second
                // +200, and so on.
                enemySprite.sortingOrder += sortingAdjustment;
            }

            sortingAdjustment += 100; // re-adjust
        }
    }
    #endregion

}

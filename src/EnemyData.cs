using UnityEngine;

/// <summary>
/// One asset can be shared by many enemies, so changing a field changes all of them.
/// </summary>
[CreateAssetMenu(menuName = "EnemyAI/EnemyData")]
public class EnemyData : ScriptableObject
{
    /// <summary>
    /// Field defaults only seed newly created assets; existing assets keep their saved values.
    /// </summary>
    public float startWaitTimer = 5f;

    public float bossScore;
    public float bossGold;

    public bool usesMass;
    /// <summary>
    /// Defaults to true, so each new asset starts with this set until a designer unticks it.
    /// </summary>
    public bool noFlinch = true;

    public Vector2 clampMinPosition;
    public Vector2 clampMaxPosition;

	/// <summary>
	/// The Space and Header attributes only change Inspector layout and have no runtime effect.
	/// </summary>
	[Space(10)]
    public float jumpForce;
    public float forwardJumpForce;
    public float jumpTimer;
    public bool disableFlipInAir;

    [Space(10)]
    public bool randomize;

    [Space(10)]
    public float idleDuration;

    public bool noIdleOnPatrol;   //should they wait on the patrol point?

    [Space(10)]
    public bool hasPatrolFlip;    //should the enemy flip what direction they are facing depending if there is a Patrol point on both sides?
    public float patrolFlipDuration;    //if the enemy is flipping on the patrol point, (above) (if required) how long before they flip facing direction?
    public float patrolDuration;

    /// <summary>
    /// One entry per attack; an empty array gives no cooldowns to read.
    /// </summary>
    [Space(10)]
    public float[] meleeAttackCooldowns;
    public float meleeAttackRange;

    [Space(10)]
    public float[] rangedAttackCooldowns;
    public float rangedAttackRange;

    [Space(10)]
    public bool attackRest;            //does the enemy rest after attacking?
    public float attackRestDuration;       //if the enemy has a rest state above, what is the time in that state?

    [Space(10)]
    public bool hasCombo;      //can the enemy perform a combo attack
    public float comboAttackTimer;     //how long do they to wait inbetween the combo

    [Space(10)]
    public bool hasSpecial;    //can the enemy perform a special attack
    public float specialAttackTimer;       //how long do they to wait before special Activates

    [Space(10)]
    public bool isFlying;  //is the enemy a flying AI.

    public bool hasFlyingMelee;    //does the enemy have a 'flying melee attack

    [Space(10)]
    public float avoidanceRange;      //how close will the enemy move towards the player

    [Space(30)]
    public float makeRainCooldown;
    /// <summary>
    /// An asset field can only hold prefabs or other assets, never objects in a scene.
    /// </summary>
    public GameObject makeRainObject;
    public Vector2 makeRainMinPositions;
    public Vector2 makeRainMaxPositions;
    public ProjectileSpawner makeRainSpawner;
    public string spawnerID;

    public float makeRainDelay;
    public int makeRainSpawnAmount;

    public bool isHorizontalMakeRain;
}

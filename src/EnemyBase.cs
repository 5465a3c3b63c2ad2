/*
 * Runs one boss or ally combatant. Awake gathers scene services and puts the enemy into a waiting
 * state chosen by BossType; after that, an IEnemyState object's Execute runs every frame once
 * startBattle is set. Each Update handles look-at, pushback, the ground check, position clamping,
 * sprite fades, the falling animation and status timers, in that order. Public movement, spawning,
 * audio, shake and toggle methods are the toolkit that states and other callers use. Shared flags
 * such as Attack, Flinch, isStopMovement and isOnHold gate most of them. Damage goes through
 * DealDamage into Die, which sets the per-boss defeat flag in GameDataManager and saves.
 */
using Spriter2UnityDX;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityChan;
using Anima2D;
using TMPro;

public class EnemyBase : MonoBehaviour
{
    /// <summary>
    /// Initialize reads BossType to pick the waiting state, and DealDamage and Die read it to pick
    /// sounds for Archer, Assassin, Paladin and Mage. Every other boss branches on
    /// GameDataManager.instance.currentBoss instead. The two values are read independently of each
    /// other.
    /// </summary>
    public enum BOSSENEMIES
    {
        SlimeKing,
        Minotaur,
        Reaper,
        Golem,
        SandWorm,
        Goblin,
        Mushroom,
        Samurai,
        Angel,
        Overlord,
        Archer,
        Paladin,
        Wolf,
        Assassin,
        Mage,
        DarkestEcho,
        Merchant,
        Creator
    }

    /// <summary>
    /// Supplies attack and avoidance ranges, jump forces, clamp bounds and make-rain settings.
    /// Initialize can overwrite its durations, cooldowns and makeRainSpawner at runtime.
    /// </summary>
    public EnemyData enemyData;
    /// <summary>
    /// When true, Initialize assigns no Target. Damage also skips the HP bar and camera shake, and
    /// death skips the slow-motion, music, phase lock and battle end.
    /// </summary>
    public bool playerAlly;
    public string playerAllyName;
    /// <summary>
    /// The start-up facing is set by facingRight and this flag together, through DoFlip's scale
    /// choice.
    /// </summary>
    [Space(10)]
    public bool isInversedSprite;
    public bool flipDisabled;
    public bool enableCollision;
    /// <summary>
    /// Together with the next flag, this gates only ShootRangedAttack; the other spawn methods
    /// ignore both.
    /// </summary>
    public bool enableShootProjectile = true;
    public bool shootProjectileRequireGrounded = true;
    /// <summary>
    /// HandleFalling and IsGrounded call MyAnim without a null check when this is set, so an
    /// Animator with an IsFalling bool is required.
    /// </summary>
    public bool useFalling;
    /// <summary>
    /// Turns on ClampPosition every frame. It is separate from startBattle, which gates the state's
    /// Execute.
    /// </summary>
    public bool battleStart;
    public BOSSENEMIES BossType;
    /// <summary>
    /// Starts true. While set, MainUpdateLogic does nothing, Die returns early, the random voice
    /// timer pauses, and round-robin audio is muted in arcade mode.
    /// </summary>
    public bool isOnHold = true;

    public Animator MyAnim { get; private set; }
    public EnemyBase MyEnemyBase { get; private set; }
    public Transform Target { get; set; }
    public PlayerControl TargetController { get; set; }
    public Collider2D MyCollider2D { get; set; }
    public Rigidbody2D MyRigidbody2D { get; set; }
    public bool Flinch { get; set; }
    public bool isDead { get; set; }
    public bool Attack { get; set; }
    public bool waitFlip { get; set; }
    public int enemySceneIndex { get; set; }
    public bool isDamaged { get; set; }
    public bool isCharging { get; set; }
    public bool isFalling { get; set; }
    public bool isStopMovement { get; set; }
    public bool isAvoidHorizontal { get; set; }
    public bool fadeInSprites { get; set; }
    public bool fadeOutSprites { get; set; }
    public bool finishedFadingOutSprites { get; set; }
    public bool finishedFadingInSprites { get; set; }
    public bool disableFlip { get; set; }
    public bool disableLookAt { get; set; }
    public bool isAttackRest { get; set; }
    public bool isFar { get; set; }
    public bool disableSetSpringBone { get; set; }
    public bool invincible { get; set; }
    public bool hasJump { get; set; }

    /// <summary>
    /// Returns true when the target is within enemyData.meleeAttackRange plus
    /// addedMeleeAttackRange. For example, a range of 2 plus an added 0.5 accepts a distance of up
    /// to 2.5. Without a target it returns false.
    /// </summary>
    public bool InMeleeRange
    {
        get
        {
            if (Target != null)
            {
                return Vector2.Distance(transform.position, Target.position) <= enemyData.meleeAttackRange + addedMeleeAttackRange;
            }

            return false;
        }
    }
    /// <summary>
    /// Uses the plain rangedAttackRange, which nothing adds to.
    /// </summary>
    public bool InShootRange
    {
        get
        {
            if (Target != null)
            {
                return Vector2.Distance(transform.position, Target.position) <= enemyData.rangedAttackRange;
            }

            return false;
        }
    }
    /// <summary>
    /// The avoidance radius comes straight from enemyData.avoidanceRange. Returns false when there
    /// is no target.
    /// </summary>
    public bool InAvoidanceRange
    {
        get
        {
            if (Target != null)
            {
                return Vector2.Distance(transform.position, Target.position) <= enemyData.avoidanceRange;
            }

            return false;
        }
    }
    /// <summary>
    /// Returns false unless both Target and TargetController exist and the controller reports
    /// inWater. LookAtTarget uses it to stop turning toward a swimming player.
    /// </summary>
    public bool TargetInWater
    {
        get
        {
            if (Target != null)
            {
                if (TargetController != null)
                {
                    if (TargetController.inWater)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }

                return false;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// DealDamage clamps this to [0, maxHealth]; HealEnemy does not.
    /// </summary>
    public float currentHealth;
    public float maxHealth;
    /// <summary>
    /// Initialize sets currentPhase to phases minus 1, so three phases start at 2. Die only
    /// completes once currentPhase has reached 0.
    /// </summary>
    public int phases;
    public float[] phaseHPs;
    public int currentPhase;
    public float minDamage;
    public float maxDamage;
    public float moveSpeed;
    /// <summary>
    /// DoFlip only toggles this value. The serialized starting value must therefore match the
    /// object's initial facing, or GetDirection and the flips come out reversed.
    /// </summary>
    [SerializeField] protected bool facingRight;

    /// <summary>
    /// Indexed in parallel with projectilePositions, and with projectileRotations when rotation on
    /// multiple is enabled. An empty name makes ShootRangedAttack log an error and skip the shot.
    /// </summary>
    [SerializeField] public string[] projectileNames;
    public Transform[] projectilePositions;
    public bool enableProjectileRotationOnMultiple;
    [SerializeField]public float[] projectileRotations;
    public Vector2[] customProjectileSpeeds;
    /// <summary>
    /// Indexed by EnableAttackColliderObject and DisableAttackColliderObject.
    /// DisableAttackColliders turns all of them off.
    /// </summary>
    [SerializeField] public GameObject[] attackColliders;
    [SerializeField] private GameObject[] animatedParticleObject;

    [SerializeField] private string[] decalSpawnNames;
    [SerializeField] private Transform[] decalSpawnPositions;

    /// <summary>
    /// Recomputed every Update, after MainUpdateLogic runs. Code inside MainUpdateLogic therefore
    /// sees the previous frame's value.
    /// </summary>
    public bool grounded = false;
    /// <summary>
    /// Each point is probed with a circle of groundRadius against groundMask. OnDrawGizmos shows
    /// the circles only when there are at least two points.
    /// </summary>
    [SerializeField] private Transform[] groundPoints;
    [SerializeField] private LayerMask groundMask;
    [SerializeField] private float groundRadius;
    [SerializeField] private bool usesGroundFXAnimation;
    [SerializeField] private Animator groundFXAnim;

    private bool isUsingEntityRenderer;
    [SerializeField] private bool isUsingSpriteMeshInstanceRenderers;
    [SerializeField] private Material flashEffectMaterial;
    [SerializeField] private Material defaultSpriteMaterial;
    [SerializeField] private bool isUsingSpringBones;

    public Vector3[] otherPositions;
    public Color[] myColors;
    public Collider2D[] otherColliders;
    public ParticleSystem[] otherParticleSystems;
    public SpriteRenderer[] otherSpriteRenderers;
    public Sprite[] otherSprites;
    public SpriteMeshInstance[] spriteMeshInstanceReferences;
    public GameObject[] otherGameObjects;
    public Animator[] otherAnimators;
    /// <summary>
    /// PushUsingCustomForce multiplies x by the facing direction; PushUsingCustomForceNoDir applies
    /// the vector as stored.
    /// </summary>
    public Vector2[] customForces;
    public bool[] customBools;
    public EnemyHitSpot[] enemyHitSpots;
    public ShadowObject[] shadowObjects;

    [SerializeField] public AudioClip[] audioClips;
    [SerializeField] private RoundRobinAudio[] roundRobinAudioClips;
    /// <summary>
    /// Index 0 is stopped or deactivated on death for several bosses, so those bosses need at least
    /// one entry.
    /// </summary>
    public AudioSource[] loopingSources;
    private AudioSource audioSource;

    [Space(10)]
    [Header("Status Effects")]
    public bool affectedByStatusEffects;
    /// <summary>
    /// Index 0 plays while burning and index 1 while slowed, so both entries must exist when
    /// affectedByStatusEffects is on.
    /// </summary>
    public ParticleSystem[] statusEffectParticles;

    [Space(10)]
    public bool enableWalkGroundEffect;
    public ParticleSystem walkGroundEffect;
    public bool enableJumpGroundEffect;
    public ParticleSystem jumpGroundEffect;
    public ParticleSystem[] effectsParticleSystems;

    public GameObject interactableObject;

    /// <summary>
    /// Added to enemyData.meleeAttackRange in InMeleeRange.
    /// </summary>
    [HideInInspector] public float addedMeleeAttackRange;
    /// <summary>
    /// Added only by JumpVertical, not by forward or backward jumps.
    /// </summary>
    [HideInInspector] public float addedVerticalJumpForce;
    /// <summary>
    /// Jump reads this: 0 jumps forward, -1 jumps backward, 1 jumps straight up, and any other
    /// value only zeroes the velocity.
    /// </summary>
    [HideInInspector] public int jumpDirection;

    [HideInInspector] public CameraController cameraController;
    [HideInInspector] public TimeManager timeManager;
    [HideInInspector] public ObjectPooler objectPooler;
    [HideInInspector] public BattleManager battleManager;
    [HideInInspector] public BattleMusicManager battleMusicManager;
    [HideInInspector] public SpawnedDecal lastSpawnedDecal;
    [HideInInspector] public LevelAnimatorReferenceObject levelAnimatorReferenceObject;
    [HideInInspector] public LevelParticlesReferenceObject levelParticlesReferenceObject;
    [HideInInspector] public LevelManager levelManager;

    #region Action Events
    //Events related to Animations
    public System.Action EvEnterAttack;
    /// <summary>
    /// Initialize subscribes the handlers of this class to EvEndAttack, EvEndJump, EvEndCharging,
    /// EvGroundEnd and EvFlinchEnd. EvDamaged and EvOnGroundedAfterJump are null-checked before
    /// they are invoked.
    /// </summary>
    public System.Action EvEndAttack;
    public System.Action EvStartEndJump;
    public System.Action EvEndJump;
    public System.Action EvEndStartJump;
    public System.Action EvEndCharging;
    public System.Action EvEndMakeRain;
    public System.Action EvDamaged;
    public System.Action EvGroundEnd;
    public System.Action EvFlinchEnd;
    /// <summary>
    /// CustomEventTrigger indexes this array directly. It must be non-null, and each index passed
    /// in must be in range.
    /// </summary>
    public System.Action[] EvCustomEvents;
    public System.Action EvOnPlayerDeath;
    public System.Action EvOnGroundedAfterJump;
    #endregion

    private int damageDirection;
    private bool isPushback;
    private float pushbackDuration;
    private float pushbackMultiplier;
    /// <summary>
    /// Filled in Initialize with each spring bone's starting stiffness, in the same order as
    /// springBones. SetSpringBones derives the mirrored values from it.
    /// </summary>
    private float[] defaultSpringBonesStiffnessForces;
    /// <summary>
    /// Starts at 0, which matches neither +1 nor -1, so the first SetSpringBones call always
    /// applies.
    /// </summary>
    private int lastSetSpringBoneValue;
    /// <summary>
    /// Must be set before currentState.Execute runs. The waiting state is entered in Initialize
    /// even when this is false.
    /// </summary>
    [HideInInspector] public bool startBattle;
    private bool isBurning;
    private float burningDuration;
    private float slowedMoveSpeed;
    private float slowTimer;
    private bool isSlowed;
    private float currentMoveSpeed;

    private bool enableFlipOnAttack;

    private float animSpeedBeforeSlowed;

    /// <summary>
    /// Pairs with isDamaged so LateUpdate can clear the damage flag on the second frame rather than
    /// the first.
    /// </summary>
    private bool isDamagedOneTick;

    /// <summary>
    /// These hold the unscaled stats captured on the first AdjustEnemyStats call, so that later
    /// multipliers apply to the originals.
    /// </summary>
    private float defaultMaxHP;
    private float[] defaultPhasesHPs;
    private float defaultMinDamage;
    private float defaultMaxDamage;
    private bool isStatsAdjusted;
    private PlayerControl[] playerControls;
    private Collider2D[] groundColliders;
    protected Transform myTransform;
    private Spriter2UnityDX.EntityRenderer entityRenderer;
    private SpriteRenderer[] bodyPartSpriteRenderers;
    private SpriteMeshInstance[] spriteMeshInstanceRenderers;
    private BattleUIHandler battleUIHandler;
    private SpringBone[] springBones;
    private CameraShaker cameraShaker;
    private bool usingRandomVoice;
    private float randomVoiceTimer;
    private int voiceIndex;

    /// <summary>
    /// Selects which animator bool ToggleMagicCircle sets and which effect indices
    /// CorPlayCastingCircle plays.
    /// </summary>
    [HideInInspector]
    public enum MAGE_ELEMENTS
    {
        Fire,
        Water,
        Wind,
        Earth
    }

    public MAGE_ELEMENTS currentElement;

    /// <summary>
    /// Subclasses that override this must call base.Awake, or none of the references, events or the
    /// starting state are set up.
    /// </summary>
    public virtual void Awake()
    {
        Initialize();
    }

    /// <summary>
    /// Unsubscribes only the end-attack handler; the other subscriptions made in Initialize stay
    /// attached.
    /// </summary>
    private void OnDestroy()
    {
        EvEndAttack -= OnEndAttack;
    }

    /// <summary>
    /// MainUpdateLogic runs before the ground check, so look-at and the state's Execute use the
    /// previous frame's grounded value. The IsGrounded animator bool follows immediately after the
    /// check.
    /// </summary>
    private void Update()
    {
        MainUpdateLogic();

        grounded = IsGrounded();

        if (MyAnim)
        {
            MyAnim.SetBool("IsGrounded", grounded);
        }

        if (battleStart)
        {
            ClampPosition();
        }

        DoFadeSprites();
        HandleFalling();
        HandleGroundMoveParticle();
        Timers();
    }

    /// <summary>
    /// Keeps isDamaged true for one full extra frame. A hit before LateUpdate in frame N marks the
    /// one tick in N, and the flag is cleared in the LateUpdate of N+1. Per-frame code can
    /// therefore read it in both frames.
    /// </summary>
    private void LateUpdate()
    {
        if (isDamaged)
        {
            if (!isDamagedOneTick)
            {
                isDamagedOneTick = true;
            }
            else
            {
                isDamaged = false;
                isDamagedOneTick = false;

            }
        }
    }

    /// <summary>
    /// When true, resting after an attack stops the look-at step. The early return also skips
    /// pushback handling for that frame.
    /// </summary>
    [SerializeField]
    private bool disableLookTargetOnRest = true;

    /// <summary>
    /// Picks the effective speed, then runs the state, look-at and flinch movement only while alive
    /// and not on hold. The dead-target check at the end runs regardless of those guards.
    /// </summary>
    private void MainUpdateLogic()
    {
        // currentMoveSpeed feeds MoveHorizontal, MoveVerticaly, MoveDown and MoveTowardsTarget.
        // AvoidTarget, AvoidTargetHorizontaly, MoveLeft and MoveRight read moveSpeed directly, so
        // a slow does not affect them.
        if (isSlowed)
        {
            currentMoveSpeed = slowedMoveSpeed;
        }
        else
        {
            currentMoveSpeed = moveSpeed;
        }

        if (!isDead && !isOnHold)
        { 
            // Pausing the player's controller freezes this enemy for the frame as well, including
            // its state logic.
            if (TargetController && TargetController.isOnHold)
            {
                
                return;
            }

            if (startBattle)
            {
                currentState.Execute();
            }
            
            if (!Flinch && !isCharging && !isStopMovement && !disableLookAt)
            {
                if (disableLookTargetOnRest)
                {
                    if (isAttackRest)
                    {
                        // This return leaves the method, so a flinch pushback in progress does not
                        // advance while the enemy rests.
                        return;
                    }
                }

                LookAtTarget();
            }

            if (Flinch)
            {
                if (isPushback)
                {
                    // Moves the enemy along damageDirection at pushbackMultiplier units per second
                    // until pushbackDuration runs out. It then clears the IsPushBack animator
                    // bool, Flinch and isPushback together.
                    if (pushbackDuration > 0f)
                    {
                        myTransform.Translate(Vector2.right * damageDirection * (pushbackMultiplier * Time.deltaTime));
                        pushbackDuration -= Time.deltaTime;
                    }
                    else if (pushbackDuration <= 0f)
                    {
                        if (MyAnim)
                        {
                            MyAnim.SetBool("IsPushBack", false);
                        }
                        Flinch = false;
                        isPushback = false;
                    }
                }else if (enemyData.noFlinch)
                {
                    // With noFlinch, a flinch without pushback drifts the enemy at a fixed 2 units
                    // per second along damageDirection.
                    myTransform.Translate(Vector2.right * damageDirection * (2f * Time.deltaTime));
                }
            }
        }

        // Fetches PlayerControl from Target every frame, so Target must carry that component
        // whenever it is set on a non-ally.
        if (Target && !playerAlly && Target.GetComponent<PlayerControl>().isDead)
        {
            if (MyAnim) MyAnim.SetBool("IsWalking", false);
        }
    }

    private void HandleGroundMoveParticle()
    {
        // The walk effect plays while grounded and moving horizontally, and stops when grounded
        // and still. Its state is left unchanged while airborne.
        if (!enableWalkGroundEffect)
        {
            return;
        }

        if (grounded)
        {
            if (MyRigidbody2D.velocity.x > 0f || MyRigidbody2D.velocity.x < 0f)
            {
                if (!walkGroundEffect.isPlaying)
                    walkGroundEffect.Play();
            }
            else
            {
                if (walkGroundEffect.isPlaying)
                    walkGroundEffect.Stop();
            }
        }
    }


    #region ENEMY STATES

    /// <summary>
    /// Null until Initialize calls ChangeState. EnteredTrigger and MainUpdateLogic call into it
    /// without a null check.
    /// </summary>
    private IEnemyState currentState;

    /// <summary>
    /// The old state's Exit runs before the new state's Enter. Enter receives MyEnemyBase, which
    /// Initialize sets before its first ChangeState call.
    /// </summary>
    public void ChangeState(IEnemyState newState)
    {
        Debug.Log("Current State: " + newState);

        if(currentState != null)
        {
            currentState.Exit();
        }

        currentState = newState;
        currentState.Enter(MyEnemyBase);
    }

    #endregion

    #region MOVEMENT

    /// <summary>
    /// Skipped while attacking, flinching or stopped. The step is currentMoveSpeed times deltaTime
    /// along the facing direction in local space.
    /// </summary>
    public void MoveHorizontal()
    {
        if (!Attack && !Flinch && !isStopMovement)
            myTransform.Translate(GetDirection() * (currentMoveSpeed * Time.deltaTime));
    }

    /// <summary>
    /// The same move with none of the guards; the bool's value is not read.
    /// </summary>
    public void MoveHorizontal(bool noConditions)
    {
        myTransform.Translate(GetDirection() * (currentMoveSpeed * Time.deltaTime));
    }

    /// <summary>
    /// Translates up at currentMoveSpeed per second under the same guards as MoveHorizontal.
    /// </summary>
    public void MoveVerticaly()
    {
        if (!Attack && !Flinch && !isStopMovement)
            myTransform.Translate(new Vector3(0f, currentMoveSpeed * Time.deltaTime, 0f));
    }

    /// <summary>
    /// Mirror of MoveVerticaly, moving downward.
    /// </summary>
    public void MoveDown()
    {
        if (!Attack && !Flinch && !isStopMovement)
            myTransform.Translate(new Vector3(0f, -currentMoveSpeed * Time.deltaTime, 0f));
    }

    /// <summary>
    /// Both branches give a positive step of currentMoveSpeed times deltaTime, because
    /// GetDirection().x is +1 when facing right and -1 otherwise. For example, a speed of 3 at 0.02
    /// s steps 0.06 toward the target. Target must be non-null.
    /// </summary>
    public void MoveTowardsTarget()
    {
        if (isStopMovement)
            return;

        if (facingRight)
        {
            myTransform.position = Vector3.MoveTowards(myTransform.position, Target.position, GetDirection().x * currentMoveSpeed * Time.deltaTime);
        }
        else
        {
            myTransform.position = Vector3.MoveTowards(myTransform.position, Target.position, -GetDirection().x * currentMoveSpeed * Time.deltaTime);
        }
    }

    /// <summary>
    /// The same positive-step arithmetic as MoveTowardsTarget, aimed at an arbitrary point with a
    /// caller-supplied speed.
    /// </summary>
    public void MoveTowardsPosition(Vector3 newPos, float speed)
    {
        if (isStopMovement)
            return;

        if (facingRight)
        {
            myTransform.position = Vector3.MoveTowards(myTransform.position, newPos, GetDirection().x * speed * Time.deltaTime);
        }
        else
        {
            myTransform.position = Vector3.MoveTowards(myTransform.position, newPos, -GetDirection().x * speed * Time.deltaTime);
        }
    }

    public void RotateTowardsTarget()
    {
    }

    /// <summary>
    /// The branches are the reverse of MoveTowardsTarget, so the step is always minus moveSpeed
    /// times deltaTime. Vector3.MoveTowards moves away from the target for a negative step, which
    /// makes the enemy back off along the line to the player.
    /// </summary>
    public void AvoidTarget()
    {
        if (isStopMovement)
            return;

        if (!facingRight)
        {
            myTransform.position = Vector3.MoveTowards(myTransform.position, Target.position, GetDirection().x * moveSpeed * Time.deltaTime);
        }
        else
        {
            myTransform.position = Vector3.MoveTowards(myTransform.position, Target.position, -GetDirection().x * moveSpeed * Time.deltaTime);
        }
    }

    /// <summary>
    /// Shifts x opposite to the facing direction by moveSpeed times deltaTime, leaving y and z
    /// unchanged. A right-facing enemy at speed 4 moves 0.08 left per 0.02 s frame.
    /// </summary>
    public void AvoidTargetHorizontaly()
    {
        if (isStopMovement)
            return;

        if (isInversedSprite)
        {
            myTransform.position = new Vector3(myTransform.position.x + -GetDirection().x * moveSpeed * Time.deltaTime, myTransform.position.y, myTransform.position.z);
        }
        else
        {
            myTransform.position = new Vector3(myTransform.position.x + -GetDirection().x * moveSpeed * Time.deltaTime, myTransform.position.y, myTransform.position.z);
        }
    }

    /// <summary>
    /// Moves in world space, regardless of facing, at the unslowed moveSpeed.
    /// </summary>
    public void MoveLeft()
    {
        if (isStopMovement)
            return;

        myTransform.position = new Vector3(myTransform.position.x + -1f * moveSpeed * Time.deltaTime, myTransform.position.y, myTransform.position.z);
    }

    /// <summary>
    /// The same as MoveLeft, toward positive x.
    /// </summary>
    public void MoveRight()
    {
        if (isStopMovement)
            return;

        myTransform.position = new Vector3(myTransform.position.x + 1f * moveSpeed * Time.deltaTime, myTransform.position.y, myTransform.position.z);
    }

    #endregion

    #region SPAWNING

    /// <summary>
    /// Checks run in order: shooting enabled, grounded if required, a non-empty name, and a pooler.
    /// Any failure skips the shot. The index selects both the pooled name and the muzzle transform.
    /// </summary>
    public void ShootRangedAttack(int index)
    {
        if(!enableShootProjectile)
        { 
            return;
        }

        if(shootProjectileRequireGrounded && !grounded)
        {
            return;
        }

        string projectileName = projectileNames[index];

        if (projectileName == string.Empty)
        {
            Debug.LogError("Unassigned projectile name");
            return;
        }


        if (!objectPooler)
        {
            Debug.LogError("objectPooler reference is null");
            return;
        }


        // The pooled object is positioned and given its owner and pooler before SetActive, so
        // those are in place when it becomes active.
        GameObject projectileObject = objectPooler.GetObject(projectileName);
        projectileObject.transform.position = projectilePositions[index].position;

        EnemyProjectile projectile = projectileObject.GetComponent<EnemyProjectile>();
        projectile.enemyBase = this;
        projectile.objectPooler = objectPooler;

        projectileObject.SetActive(true);
    }

    /// <summary>
    /// Loops over projectilePositions.Length. projectileNames, and projectileRotations when
    /// rotation is enabled, must be at least that long. No enable or grounded checks apply here.
    /// </summary>
    public void SpawnMultipleProjectiles()
    {
        for (int i = 0; i < projectilePositions.Length; i++)
        {
            GameObject projectileObject = objectPooler.GetObject(projectileNames[i]);
            EnemyProjectile projectile = projectileObject.GetComponent<EnemyProjectile>();
            projectile.enemyBase = this;
            projectile.objectPooler = objectPooler;
            projectileObject.transform.position = projectilePositions[i].position;

            if (enableProjectileRotationOnMultiple)
            {
                projectile.InitializeRotation(projectileRotations[i]);
            }
               

            projectileObject.SetActive(true);
        }
    }

    /// <summary>
    /// Spawns a named pooled projectile at a world position, without the shooting guards.
    /// </summary>
    public void SpawnProjectile(string projectileName, Vector3 projPos)
    {
        GameObject projectileObject = objectPooler.GetObject(projectileName);
        EnemyProjectile projectile = projectileObject.GetComponent<EnemyProjectile>();
        projectile.enemyBase = this;
        projectile.objectPooler = objectPooler;

        projectileObject.transform.position = projPos;

        projectileObject.SetActive(true);
    }

    /// <summary>
    /// Like the overload above, but sets a custom speed on the projectile before activation.
    /// </summary>
    public void SpawnProjectile(string projectileName, Vector3 projPos, Vector2 speed)
    {
        GameObject projectileObject = objectPooler.GetObject(projectileName);
        EnemyProjectile projectile = projectileObject.GetComponent<EnemyProjectile>();
        projectile.enemyBase = this;
        projectile.InitializeProjectileSpeed(speed);
        projectile.objectPooler = objectPooler;


        projectileObject.transform.position = projPos;

        projectileObject.SetActive(true);
    }

    /// <summary>
    /// Uses the index-based name and position, skipping the guards that ShootRangedAttack applies.
    /// </summary>
    public void SpawnProjectile(int index)
    {
        string projectileName = projectileNames[index];
        GameObject projectileObject = objectPooler.GetObject(projectileName);
        EnemyProjectile projectile = projectileObject.GetComponent<EnemyProjectile>();
        projectile.enemyBase = this;
        projectile.objectPooler = objectPooler;


        projectileObject.transform.position = projectilePositions[index].position;

        projectileObject.SetActive(true);
    }

    public void SpawnProj(int index)
    {
        SpawnProjectile(index);
    }

    /// <summary>
    /// Fires a player-side projectile along the enemy's facing, with y set to 0. When this enemy is
    /// an ally, the projectile is also tagged with it.
    /// </summary>
    public void SpawnPlayerProjectileAtPosition(string objectName, Vector3 position)
    {
        GameObject obj = objectPooler.GetObject(objectName);

        obj.transform.position = position;

        PlayerProjectile projectile = obj.GetComponent<PlayerProjectile>();

        projectile.InitializeProjectile(new Vector2(GetDirection().x, 0));

        if (playerAlly)
        {
            projectile.playerAllyEnemyBase = this;
        }

        obj.SetActive(true);
    }

    /// <summary>
    /// Does nothing without a make-rain spawner. Delay, amount and orientation come from enemyData.
    /// </summary>
    public void StartMakeRainRandomly()
    {
        if (enemyData.makeRainSpawner)
        {
            enemyData.makeRainSpawner.SpawnProjectilesRandomly(enemyData.makeRainDelay, enemyData.makeRainSpawnAmount, enemyData.isHorizontalMakeRain);
        }
    }

    /// <summary>
    /// Searches the whole scene on each call and returns the first spawner whose ID matches, or
    /// null.
    /// </summary>
    public ProjectileSpawner GetMakeRainSpawner(string ID)
    {
        ProjectileSpawner[] spawners = FindObjectsOfType<ProjectileSpawner>();

        foreach (ProjectileSpawner spawner in spawners)
        {
            if (ID == spawner.projectileSpawnerID)
            {
                return spawner;
            }
        }

        return null;
    }

    /// <summary>
    /// The same as StartMakeRainRandomly, except the spawner targets the player's position.
    /// </summary>
    public void StartMakeRainAtPlayerPos()
    {
        if (enemyData.makeRainSpawner)
        {
            enemyData.makeRainSpawner.SpawnProjectilesUsingPlayerPosition(enemyData.makeRainDelay, enemyData.makeRainSpawnAmount, enemyData.isHorizontalMakeRain);
        }
    }

    /// <summary>
    /// Random.Range with ints excludes the maximum, so minRange 2 and maxXRange 6 yield 2 to 5. A
    /// draw of 3 places the pair at x = 3 and x = -3, both at z = 1.
    /// </summary>
    public void SpawnMirroredProjectile(string projectileName, int minRange, int maxXRange, float yPos)
    {
        GameObject projectileObject = objectPooler.GetObject(projectileName);

        GameObject projectileObject2 = objectPooler.GetObject(projectileName);

        int index = Random.Range(minRange, maxXRange);

        projectileObject.transform.position = new Vector3(index, yPos, 1f);

        projectileObject2.transform.position = new Vector3(-index, yPos, 1f);

        EnemyProjectile projectile = projectileObject.GetComponent<EnemyProjectile>();
        EnemyProjectile projectile2 = projectileObject2.GetComponent<EnemyProjectile>();

        projectile.enemyBase = this;
        projectile2.enemyBase = this;

        projectile.objectPooler = objectPooler;
        projectile2.objectPooler = objectPooler;

        projectileObject.SetActive(true);
        projectileObject2.SetActive(true);
    }

    /// <summary>
    /// Uses the "Projectile Marker" pool entry. A y scale of -1 points it down, and +1 points it
    /// up, with x and z kept.
    /// </summary>
    public void SpawnProjectileMarker(float lifetime, Vector3 position, bool downwards)
    {
        GameObject projObject = objectPooler.GetObject("Projectile Marker");

        ProjectileMarker projectileMarker = projObject.GetComponent<ProjectileMarker>();

        if (downwards)
        {
            projectileMarker.transform.localScale = new Vector3(projectileMarker.transform.localScale.x, -1f, projectileMarker.transform.localScale.z); 
        }
        else
        {
            projectileMarker.transform.localScale = new Vector3(projectileMarker.transform.localScale.x, 1f, projectileMarker.transform.localScale.z);
        }

        projectileMarker.isCustomSpawnedMarker = true;

        projectileMarker.InitializeLifetime(lifetime);

        projectileMarker.InitializePosition(position);

        projObject.SetActive(true);
    }

    /// <summary>
    /// The side marker is flipped on x instead: -1 for left, +1 for right.
    /// </summary>
    public void SpawnProjectileMarkerSide(float lifetime, Vector3 position, bool left)
    {
        GameObject projObject = objectPooler.GetObject("Projectile Marker Side");

        ProjectileMarker projectileMarker = projObject.GetComponent<ProjectileMarker>();

        if(left)
        {
            projectileMarker.transform.localScale = new Vector3(-1f, projectileMarker.transform.localScale.y, projectileMarker.transform.localScale.z);
        }
        else
        {
            projectileMarker.transform.localScale = new Vector3(1f, projectileMarker.transform.localScale.y, projectileMarker.transform.localScale.z);
        }

        projectileMarker.isCustomSpawnedMarker = true;

        projectileMarker.InitializeLifetime(lifetime);

        projectileMarker.InitializePosition(position);

        projObject.SetActive(true);
    }

    /// <summary>
    /// The object must carry an Explodable, and the scene must contain an ExplosionForce; the first
    /// one found pushes from the object's position.
    /// </summary>
    public void ExplodeExplodable(GameObject explodableObject)
    {
        Explodable myExplodable = explodableObject.GetComponent<Explodable>();
        myExplodable.explode();

        ExplosionForce ef = FindObjectOfType<ExplosionForce>();
        ef.doExplosion(explodableObject.transform.position);
    }

    #endregion

    #region ANIMATION TRIGGERS

    /// <summary>
    /// Only the array length and the chosen entry are checked. An index past the end throws rather
    /// than being ignored.
    /// </summary>
    public void CustomEventTrigger(int value)
    {
        if (EvCustomEvents.Length > 0)
        {
            if (EvCustomEvents[value] != null)
            {
                EvCustomEvents[value]();
            }
        }
    }

    #endregion

    /// <summary>
    /// Flipping is skipped when flipping is disabled, when airborne with disableFlipInAir, while
    /// falling, during an attack unless flip-on-attack is enabled, and while the target is in
    /// water.
    /// </summary>
    public void LookAtTarget()
    {
        if (disableFlip)
            return;

        if (enemyData.disableFlipInAir)
        {
            if (!grounded)
            {
                return;
            }
        }

        if (isFalling)
        {
            return;
        }

        if (Target != null)
        {
            if (!Attack || enableFlipOnAttack)
            {
                if (!TargetInWater)
                {
                    float currentTargetPos = Target.transform.position.x - transform.position.x;
                    // For example, a target at x = 2 with the enemy at x = 5 gives -3; a
                    // right-facing enemy then flips left. A difference of exactly 0 never flips.
                    if (currentTargetPos < 0f && facingRight || currentTargetPos > 0f && !facingRight)
                    {
                        Flip();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns Vector2.right when facingRight is set and Vector2.left otherwise. The movement and
    /// push methods multiply by its x to get a signed direction.
    /// </summary>
    public Vector2 GetDirection()
    {
        if (isInversedSprite)
        {
            return facingRight ? Vector2.right : Vector2.left;
        }
        else
        {
            return facingRight ? Vector2.right : Vector2.left;
        }
    }

    /// <summary>
    /// Reports only whether the target is at or to the right of the enemy; the current facing is
    /// not considered. Target must be non-null.
    /// </summary>
    public bool GetLookingAtTarget()
    {
        float currentTargetPos = Target.transform.position.x - transform.position.x;
        if (currentTargetPos < 0f)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    #region MISC FUNCTIONS

    /// <summary>
    /// Starts a fade that DoFadeSprites carries out over the following frames, and cancels any
    /// fade-out in progress.
    /// </summary>
    public void FadeInSprites()
    {
        finishedFadingInSprites = false;
        fadeInSprites = true;
        fadeOutSprites = false;
    }

    /// <summary>
    /// Arms the fade-out and clears the finished flag, so callers can poll
    /// finishedFadingOutSprites. During the Reaper fight it also plays round-robin clip 9.
    /// </summary>
    public void FadeOutSprites()
    {
        finishedFadingOutSprites = false;
        fadeInSprites = false;
        fadeOutSprites = true;

        if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Reaper)
        {
            PlayRoundRobinAudio(9);
        }
    }

    /// <summary>
    /// Respects flipDisabled and the attack rule before calling DoFlip.
    /// </summary>
    public void Flip()
    {
        if (flipDisabled)
            return;

        if (!Attack || enableFlipOnAttack)
            DoFlip();
    }

    /// <summary>
    /// Toggles facing and sets the x scale. Normal sprites use +1 for right and -1 for left;
    /// inversed sprites use the opposite. Spring bones get the same sign as the scale.
    /// </summary>
    public void DoFlip()
    {
        facingRight = !facingRight;

        if (!isInversedSprite)
        {
            if (facingRight)
            {
                transform.localScale = Vector3.one;
                if (isUsingSpringBones)
                {
                    SetSpringBones(1);
                }
            }
            else
            {
                transform.localScale = new Vector3(-1f, 1f, 1f);
                if (isUsingSpringBones)
                {
                    SetSpringBones(-1);
                }
            }
        }
        else
        {
            if (!facingRight)
            {
                transform.localScale = Vector3.one;
                if (isUsingSpringBones)
                {
                    SetSpringBones(1);
                }
            }
            else
            {
                transform.localScale = new Vector3(-1f, 1f, 1f);
                if (isUsingSpringBones)
                {
                    SetSpringBones(-1);
                }
            }
        }
    }

    /// <summary>
    /// Velocity is zeroed first, so each jump starts from rest. usesMass applies the vector as an
    /// impulse; otherwise the default force mode is used, which applies it over a single physics
    /// step.
    /// </summary>
    public void Jump()
    {
        MyRigidbody2D.velocity = Vector2.zero;
        Vector2 dir = GetDirection();

        // For example, a forward force of 200, a jump force of 500 and facing left gives (-200,
        // 500) for direction 0, and (200, 500) for -1.
        if (jumpDirection == 0)
        {
            if (!enemyData.usesMass)
            {
                MyRigidbody2D.AddForce(new Vector2(dir.x * enemyData.forwardJumpForce, enemyData.jumpForce)); 
            }
            else
            {
                MyRigidbody2D.AddForce(new Vector2(dir.x * enemyData.forwardJumpForce, enemyData.jumpForce), ForceMode2D.Impulse); 
            }
        }
        else if (jumpDirection == -1)
        {
            if (!enemyData.usesMass)
            {
                MyRigidbody2D.AddForce(new Vector2(-dir.x * enemyData.forwardJumpForce, enemyData.jumpForce));
            }
            else
            {
                MyRigidbody2D.AddForce(new Vector2(-dir.x * enemyData.forwardJumpForce, enemyData.jumpForce), ForceMode2D.Impulse);
            }
        }
        else if (jumpDirection == 1)
        {
            JumpVertical();
        }
    }

    /// <summary>
    /// The only jump that adds addedVerticalJumpForce on top of enemyData.jumpForce.
    /// </summary>
    public void JumpVertical()
    {
        MyRigidbody2D.velocity = Vector2.zero;
        if (!enemyData.usesMass)
        {
            MyRigidbody2D.AddForce(new Vector2(0f, enemyData.jumpForce + addedVerticalJumpForce));
        }
        else
        {
            MyRigidbody2D.AddForce(new Vector2(0f, (enemyData.jumpForce + addedVerticalJumpForce)), ForceMode2D.Impulse);
        }
    }

    /// <summary>
    /// Zeroes velocity, then applies a horizontal impulse along the facing direction.
    /// </summary>
    public void PushForward(float forceAmount)
    {
        MyRigidbody2D.velocity = Vector2.zero;
        MyRigidbody2D.AddForce(new Vector2(forceAmount * GetDirection().x, 0f), ForceMode2D.Impulse);
    }

    /// <summary>
    /// Zeroes velocity, then applies a downward impulse of the given size.
    /// </summary>
    public void PushDown(float forceAmount)
    {
        MyRigidbody2D.velocity = Vector2.zero;
        MyRigidbody2D.AddForce(new Vector2(0f, -forceAmount), ForceMode2D.Impulse);
    }

    /// <summary>
    /// Reads customForces by index. For example, (6, 3) facing left becomes an impulse of (-6, 3).
    /// </summary>
    public void PushUsingCustomForce(int customForceIndex)
    {
        MyRigidbody2D.velocity = Vector2.zero;
        MyRigidbody2D.AddForce(new Vector2(customForces[customForceIndex].x * GetDirection().x, customForces[customForceIndex].y), ForceMode2D.Impulse);
    }

    public void PushUsingCustomForce(Vector2 forceAmt)
    {
        MyRigidbody2D.velocity = Vector2.zero;
        MyRigidbody2D.AddForce(new Vector2(forceAmt.x * GetDirection().x, forceAmt.y), ForceMode2D.Impulse);
    }

    public void PushUsingCustomForceNoDir(int customForceIndex)
    {
        MyRigidbody2D.velocity = Vector2.zero;
        MyRigidbody2D.AddForce(new Vector2(customForces[customForceIndex].x, customForces[customForceIndex].y), ForceMode2D.Impulse);
    }

    /// <summary>
    /// Only x is scaled by the force. A target 4 right and 2 up with a force of 3 gives an impulse
    /// of (12, 2), so the distance changes the strength.
    /// </summary>
    public void PushTowardEnemy(float forceAmount)
    {
        MyRigidbody2D.velocity = Vector2.zero;
        Vector2 v = (Vector2)(Target.position - myTransform.position);
        MyRigidbody2D.AddForce(new Vector2(v.x * forceAmount, v.y), ForceMode2D.Impulse);
    }

    /// <summary>
    /// Uses the normalized direction, so the impulse size is always forceAmount whatever the
    /// distance.
    /// </summary>
    public void PushTowardEnemyPosition(float forceAmount)
    {
        MyRigidbody2D.velocity = Vector2.zero;
        Vector2 v = (Vector2)((Target.position - myTransform.position).normalized);
        MyRigidbody2D.AddForce(v * forceAmount, ForceMode2D.Impulse);
    }

    public void ZeroVelocity()
    {
        MyRigidbody2D.velocity = Vector2.zero;
    }

    /// <summary>
    /// Only whole-number gravity scales can be set through this method.
    /// </summary>
    public void SetGravity(int newGravity)
    {
        MyRigidbody2D.gravityScale = newGravity;
    }

    /// <summary>
    /// While enabled, Flip and LookAtTarget can turn the enemy even when Attack is true.
    /// </summary>
    public void EnableFlipOnAttack()
    {
        enableFlipOnAttack = true;
    }

    public void DisableFlipOnAttack()
    {
        enableFlipOnAttack = false;
    }

    /// <summary>
    /// Any positive value sets the flag; zero or a negative value clears it.
    /// </summary>
    public void ToggleDisableLookAt(int value)
    {
        if (value > 0)
        {
            disableLookAt = true;
        }
        else
        {
            disableLookAt = false;
        }
    }

    /// <summary>
    /// Positive values set isAvoidHorizontal; zero or negative values clear it.
    /// </summary>
    public void ToggleAvoidTargetHorizontal(int value)
    {
        if (value > 0)
        {
            isAvoidHorizontal = true;
        }
        else
        {
            isAvoidHorizontal = false;
        }
    }

    /// <summary>
    /// Checks each ground point in order and returns true at the first overlapping collider that
    /// belongs to another object. Finding nothing sets hasJump, so the next contact counts as a
    /// landing.
    /// </summary>
    public bool IsGrounded()
    {
        foreach (Transform gPoint in groundPoints)
        {
            groundColliders = Physics2D.OverlapCircleAll(gPoint.position, groundRadius, groundMask);
            foreach (Collider2D col in groundColliders)
            {
                // The landing effects fire on the first collider found, even one on this enemy's
                // own object. hasJump is cleared so they fire once per airborne period.
                if (hasJump)
                {
                    hasJump = false;

                    if (enableJumpGroundEffect && jumpGroundEffect)
                    {
                        jumpGroundEffect.Play();
                    }

                    if (usesGroundFXAnimation)
                    {
                        groundFXAnim.ResetTrigger("Grounded");
                        groundFXAnim.SetTrigger("Grounded");
                    }

                    if (EvOnGroundedAfterJump != null)
                    {
                        EvOnGroundedAfterJump();
                    }
                }

                // Colliders on this enemy's own object are ignored, so it cannot stand on itself.
                // Colliders on child objects are not excluded by this check.
                if (col.gameObject != gameObject)
                {
                    if (useFalling)
                    {
                        MyAnim.SetBool("IsFalling", false);
                    }
                    return true;
                }
            }
        }
        hasJump = true;
        return false;

    }

    /// <summary>
    /// The float overload of Random.Range, so the result is anywhere from minDamage to maxDamage.
    /// </summary>
    public float GetDamage()
    {
        return Random.Range(minDamage, maxDamage);
    }

    public bool IsFacingRight()
    {
        return facingRight;
    }

    /// <summary>
    /// Switches on the hit object at this index, typically timed to an attack.
    /// </summary>
    public void EnableAttackColliderObject(int value)
    {
        attackColliders[value].SetActive(true);
    }

    public void DisableAttackColliderObject(int value)
    {
        attackColliders[value].SetActive(false);
    }

    public void EnableAnimatedParticleObject(int value)
    {
        animatedParticleObject[value].SetActive(true);
    }

    /// <summary>
    /// The decal name and spawn transform share the same index.
    /// </summary>
    public void SpawnDecalAtPosition(int value)
    {
        GameObject decalObject = objectPooler.GetObject(decalSpawnNames[value]);

        decalObject.transform.position = decalSpawnPositions[value].position;

        decalObject.SetActive(true);
    }

    public void SpawnDecalAtPosition(string decalName, Vector3 newPos)
    {
        GameObject decalObject = objectPooler.GetObject(decalName);

        decalObject.transform.position = newPos;

        decalObject.SetActive(true);
    }

    /// <summary>
    /// The parameter hides the field of the same name: +1 or -1 x scale is set from the caller's
    /// value, not from the enemy's facing.
    /// </summary>
    public void SpawnDecalAtPosition(string decalName, Vector3 newPos, bool facingRight)
    {
        GameObject decalObject = objectPooler.GetObject(decalName);

        decalObject.transform.position = newPos;
        if (facingRight)
        {
            decalObject.transform.localScale = new Vector3(1f,1f,1f);
        }
        else
        {
            decalObject.transform.localScale = new Vector3(-1f, 1f, 1f);
        }

        decalObject.SetActive(true);
    }

    #endregion

    #region AUDIO ENGINE

    /// <summary>
    /// Plays through this enemy's AudioSource at the global SFX volume.
    /// </summary>
    public void PlayOneShotAudio(int audioIndex)
    {
        audioSource.PlayOneShot(audioClips[audioIndex], AudioManager.instance.sfxVolume);
    }

    public void PlayRoundRobinAudio(int audioIndex)
    {
        RoundRobinAudio(audioIndex, true);
    }

    public void PlayRoundRobinAudioNoPitchChange(int audioIndex)
    {
        RoundRobinAudio(audioIndex, false);
    }

    public void PlayRoundRobinVoice(int audioIndex)
    {
        RoundRobinAudio(audioIndex, false, true);
    }

    /// <summary>
    /// Random.Range(0, 10) returns 0 to 9. Six of those values return early, so the voice plays
    /// only on 2, 4, 6 or 8, which is 40% of calls.
    /// </summary>
    public void PlayRoundRobinVoiceRNG(int audioIndex)
    {
        int rng = UnityEngine.Random.Range(0, 10);

        if (rng == 0 || rng == 1 || rng == 3 || rng == 7 || rng == 9 || rng == 5)
        {
            return;
        }

        RoundRobinAudio(audioIndex, false, true);
    }

    /// <summary>
    /// Plays clip group index with pitch variation after delay seconds, via a coroutine on this
    /// component.
    /// </summary>
    public void PlayDelayedRoundRobinAudio(int index, float delay)
    {
        StartCoroutine(DelayedRoundRobin(index, delay));
    }

    private IEnumerator DelayedRoundRobin(int index, float delay)
    {
        yield return new WaitForSeconds(delay);

        PlayRoundRobinAudio(index);
    }

    public void PlayLoopingSource(int index)
    {
        loopingSources[index].Play();
    }

    public void StopLoopingSource(int index)
    {
        loopingSources[index].Stop();
    }

    /// <summary>
    /// Picks a random clip from the group when it has more than one. With usePitch, it plays on
    /// this enemy's source at a random pitch from 0.8 to 1.2, and that pitch stays on the source
    /// for later one-shots. Otherwise it plays on AudioManager's shared SFX source. Voice lines use
    /// the voice volume instead of the SFX volume.
    /// </summary>
    private void RoundRobinAudio(int audioIndex, bool usePitch, bool isVoice = false)
    {
        if (!audioSource)
            return;

        // In arcade mode, an enemy still on hold plays no round-robin audio at all.
        if (isOnHold)
        {
            if (GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.ARCADE)
            {
                return;
            }
        }

        int r = 0;

        if (roundRobinAudioClips[audioIndex].audioClips.Length > 1)
        {
            r = Random.Range(0, roundRobinAudioClips[audioIndex].audioClips.Length);
        }

        if (usePitch)
        {
            audioSource.pitch = Random.Range(0.8f, 1.2f);
            if (!isVoice)
            {
                audioSource.PlayOneShot(roundRobinAudioClips[audioIndex].audioClips[r], AudioManager.instance.sfxVolume);
            }
            else
            {
                audioSource.PlayOneShot(roundRobinAudioClips[audioIndex].audioClips[r], AudioManager.instance.voiceVolume);
            }
        }
        else
        {
            if (!isVoice)
            {
                AudioManager.instance.sfxSource.PlayOneShot(roundRobinAudioClips[audioIndex].audioClips[r], AudioManager.instance.sfxVolume);
            }
            else
            {
                AudioManager.instance.sfxSource.PlayOneShot(roundRobinAudioClips[audioIndex].audioClips[r], AudioManager.instance.voiceVolume);
            }
        }
    }

    #endregion

    #region CAMERA EFFECTS

    /// <summary>
    /// The shake methods forward directly to the CameraShaker found in Initialize, which must
    /// exist.
    /// </summary>
    public void LightShake()
    {
        cameraShaker.LightShake();
    }

    public void WeakShake()
    {
        cameraShaker.WeakShake();
    }

    public void MediumShake()
    {
        cameraShaker.MediumShake();
    }

    public void StrongShake()
    {
        cameraShaker.StrongShake();
    }

    public void ContinousShake()
    {
        cameraShaker.ContinousShake();
    }

    public void StopShake()
    {
        cameraShaker.StopShaking();
    }
    #endregion

    /// <summary>
    /// During the Golem fight, indices 8 and 9 are skipped while isFar is set. Every other index
    /// plays unconditionally.
    /// </summary>
    public void PlayOtherParticleSystem(int index)
    {
        if(GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Golem)
        {
            if (index == 8 || index == 9)
            {
                if (isFar)
                {
                    return;
                }
            }
        }
        otherParticleSystems[index].Play();
    }

    public void StopOtherParticleSystem(int index)
    {
        otherParticleSystems[index].Stop();
    }

    /// <summary>
    /// Deactivates and reactivates the system's GameObject in the same call to reset it.
    /// </summary>
    public void ClearOtherParticleSystem(int index)
    {
        otherParticleSystems[index].gameObject.SetActive(false);
        otherParticleSystems[index].gameObject.SetActive(true);
    }

    #region EVENTS

    /// <summary>
    /// Positive values make the enemy invincible; zero or negative values clear it.
    /// </summary>
    public void SetInvincible(int value)
    {
        if (value > 0)
        {
            invincible = true;
        }
        else
        {
            invincible = false;
        }
    }

    public void OnEndAttack()
    {
    }

    public void OnEndJump()
    {
    }

    /// <summary>
    /// Subscribed to EvFlinchEnd. Ending a flinch also sets HasFinishedJumping on the animator.
    /// </summary>
    public void OnEndFlinch()
    {
        Flinch = false;
        MyAnim.SetBool("HasFinishedJumping", true);
    }

    /// <summary>
    /// Subscribed to EvEndCharging; clearing isCharging lets look-at resume.
    /// </summary>
    public void OnEndCharging()
    {
        isCharging = false;
    }

    public void OnGroundEnd()
    {
    }

    /// <summary>
    /// Only stores the values. MainUpdateLogic applies the pushback only while Flinch is true, and
    /// clears Flinch and isPushback when the duration runs out.
    /// </summary>
    public void InitializePushback(float pushDuration, float pushMultiplier)
    {
        pushbackMultiplier = pushMultiplier;
        pushbackDuration = pushDuration;
        isPushback = true;
    }

    /// <summary>
    /// Only exactly 1 stops movement; any other value, including 2, clears the flag.
    /// </summary>
    public void ToggleStopMovement(int value)
    {
        if (value == 1)
        {
            isStopMovement = true;
        }
        else
        {
            isStopMovement = false;
        }
    }

    public void DisableAttackColliders()
    {
        foreach (GameObject hitC in attackColliders)
        {
            hitC.SetActive(false);
        }
    }

    #endregion

    #region ENEMY MECHANICS AND INFO

    /// <summary>
    /// Ignored once dead or while the player controller is changing phase; TargetController must be
    /// non-null here. Health drops by the integer damage and is clamped. Reaching 0 calls Die, and
    /// any other result triggers the slow-motion, damage event and hurt sounds.
    /// </summary>
    public void DealDamage(int damage, int direction, bool enableTimeStop, bool noFlash)
    {
        if (isDead || TargetController.isChangingPhase)
            return;

        // Starts the 0.1-second flash material swap unless noFlash is set.
        if (!noFlash)
        {
            StopCoroutine(CorApplyMaskedHitEffect());
            StartCoroutine(CorApplyMaskedHitEffect()); 
        }

        isDamaged = true;

        currentHealth -= damage;
        if (!playerAlly)
        {
            battleUIHandler.DamageEnemy();

            //Update enemy HP bar
            battleUIHandler.UpdateEnemyHP();
            WeakShake();
        }

        // For example, 10 HP taking 25 damage gives -15, which is clamped to 0 and goes to Die. If
        // Die refuses, for example when currentPhase is above 0, health stays at 0.
        currentHealth = Mathf.Clamp(currentHealth, 0f, maxHealth);

        if (currentHealth <= 0f)
        {
            Die();
        }
        else
        {
            if (enableTimeStop)
            {
                // Passes 0.05 and 0.3 to the time manager, the same pattern Die uses with 5 and
                // 0.3.
                timeManager.SlowDownTime(0.05f, 0.3f);
            }

            if (EvDamaged != null)
            {
                EvDamaged();
            } 

            #region Archer DAMAGE SFX
            // Archer, Assassin, Paladin and Mage are chosen by BossType. Every later branch checks
            // GameDataManager's current boss instead.
            if (BossType == BOSSENEMIES.Archer)
            {
                PlayRoundRobinAudio(12);

                PlayRoundRobinVoiceRNG(11);
            }
            #endregion

            #region Assassin DAMAGE SFX
            else if (BossType == BOSSENEMIES.Assassin)
            {
                PlayRoundRobinAudio(11);

                PlayRoundRobinVoiceRNG(10);
            }
            #endregion

            #region Paladin DAMAGE SFX
            else if (BossType == BOSSENEMIES.Paladin)
            {
                PlayRoundRobinAudio(14);

                PlayRoundRobinVoiceRNG(13);
            }
            #endregion

            #region Mage DAMAGE SFX
            else if (BossType == BOSSENEMIES.Mage)
            {
                PlayRoundRobinAudio(23);

                PlayRoundRobinVoiceRNG(21);

                // A damaged Mage gets a gravity scale of 4.
                SetGravity(4);
            }
            #endregion
            else
            {
                #region Minotaur DAMAGE SFX
                if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Minotaur)
                {
                    PlayRoundRobinAudio(13);
                } 
                #endregion

                #region KING SLIME DAMAGE SFX
                else if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.SlimeKing)
                {
                    PlayRoundRobinAudio(5);

                    PlayRoundRobinAudio(6);
                }
                #endregion

                #region Reaper DAMAGE SFX
                else if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Reaper)
                {
                    PlayRoundRobinAudio(14);
                }
                #endregion

                #region Wolf DAMAGE SFX
                else if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Wolf)
                {
                    PlayRoundRobinAudio(4);
                }
                #endregion

                #region Golem DAMAGE SFX
                else if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Golem)
                {
                    PlayRoundRobinAudio(11);
                }
                #endregion

                #region Sandworm DAMAGE SFX
                else if(GameDataManager.instance.currentBoss == GameDataManager.BOSSES.SandWorm)
                {
                    PlayRoundRobinAudio(19);
                }
                #endregion

                #region Goblin DAMAGE SFX
                else if(GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Goblin)
                {
                    PlayRoundRobinAudio(13);
                }
                #endregion

                #region Mushroom DAMAGE SFX
                else if(GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Mushroom)
                {
                    PlayRoundRobinAudio(8);
                }
                #endregion

                #region Samurai DAMAGE SFX
                else if(GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Samurai)
                {
                    PlayRoundRobinAudio(8);

                    PlayRoundRobinVoiceRNG(11);
                }
                #endregion

                #region Angel DAMAGE SFX
                else if(GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Angel)
                {
                    PlayRoundRobinVoiceRNG(16);
                    PlayRoundRobinAudio(11);
                }
                #endregion

                #region Overlord DAMAGE SFX
                else if(GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Overlord)
                {
                    PlayRoundRobinAudio(15);
                }
                #endregion

                #region Merchant Enemy
                else if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.MerchantEnemy)
                {
                    PlayRoundRobinAudio(12);

                    PlayRoundRobinVoiceRNG(15);
                }
                #endregion


                #region DarkestEcho Enemy
                else if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.DarkestEcho)
                {
                    PlayRoundRobinAudio(24);

                    PlayRoundRobinVoiceRNG(27);
                }
                #endregion

                #region Original Creator Enemy
                else if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Creator)
                {
                    PlayRoundRobinAudio(21);

                    PlayRoundRobinVoiceRNG(24);
                }
                #endregion
            }
        }
    }

    /// <summary>
    /// The Mage plays clip 22 without pitch change. Health is added with no upper clamp, and the
    /// next DealDamage clamps it back to maxHealth.
    /// </summary>
    public void HealEnemy(float amount)
    {
        if (BossType == BOSSENEMIES.Mage)
        {
            PlayRoundRobinAudioNoPitchChange(22);
        }

        currentHealth += amount;
        battleUIHandler.UpdateEnemyHP();
    }

    /// <summary>
    /// Runs once. It refuses while on hold or before the last phase (currentPhase 0), so earlier
    /// phases end at 0 HP without a death.
    /// </summary>
    private void Die()
    {
        if (isDead)
            return;

        if (isOnHold)
        {
            return;
        }

        if(currentPhase != 0)
        {
            return;
        }

        // For non-allies, death slows time and ends the battle music. It also sets the player's
        // isChangingPhase, which makes DealDamage ignore later hits.
        if (!playerAlly)
        {
            timeManager.SlowDownTime(5f, 0.3f);
        }

        isDead = true;

        if (!playerAlly)
        {
            battleMusicManager.FinishedBattle();   
        }

        // The SandWorm's second animator also receives IsDead.
        if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.SandWorm)
        {
            otherAnimators[1].SetBool("IsDead", true);
        }

        if (MyAnim)
        {
            MyAnim.SetBool("IsDead", true);
            if(GameDataManager.instance.currentBoss == GameDataManager.BOSSES.DarkestEcho)
            {
                MyAnim.SetTrigger("Death");
            }
        }

        if (!playerAlly)
        {
            TargetController.isChangingPhase = true; 
        }

        MyRigidbody2D.velocity = Vector2.zero;

        // Flying enemies and the Samurai get gravity 3 so the body drops to the ground.
        if (enemyData.isFlying || GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Samurai)
        {
            MyRigidbody2D.gravityScale = 3f;
        }

        if (enemyData.makeRainSpawner)
        {
            enemyData.makeRainSpawner.StopAllCoroutines();
        }

        // Disables every collider on this object and its children except MyCollider2D, so only the
        // main body keeps colliding.
        Collider2D[] cols = GetComponentsInChildren<Collider2D>();

        foreach (Collider2D col in cols)
        {
            if (col == MyCollider2D)
                continue;

            col.enabled = false;
        }

        

        // FindObjectOfType runs twice here; BattleEnd(true) is called only when a BattleManager
        // exists.
        if (!playerAlly)
        {
            if (FindObjectOfType<BattleManager>())
            {
                FindObjectOfType<BattleManager>().BattleEnd(true);
            }
        }

        // As in DealDamage, the first four bosses branch on BossType and the rest on currentBoss.
        // Each branch plays its death audio and sets that boss's defeated flag in GameDataManager.
        if (BossType == BOSSENEMIES.Archer)
        {
            PlayRoundRobinVoice(9);

            GameDataManager.instance.archerDefeated = true;
        }
        else if(BossType == BOSSENEMIES.Assassin)
        {
            PlayRoundRobinVoice(9);

            GameDataManager.instance.assassinDefeated = true;
        }
        else if(BossType == BOSSENEMIES.Paladin)
        {
            PlayRoundRobinVoice(11);

            GameDataManager.instance.paladinDefeated = true;
        }
        else if(BossType == BOSSENEMIES.Mage)
        {
            PlayRoundRobinVoice(19);
            GameDataManager.instance.mageDefeated = true;
        }
        else
        {
            #region Wolf DEATH SFX
            if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Wolf)
            {
                // The Wolf deactivates its looping source's object and stops every particle system
                // in otherParticleSystems.
                loopingSources[0].gameObject.SetActive(false);
                PlayRoundRobinAudio(6);
                foreach (ParticleSystem ps in otherParticleSystems)
                {
                    ps.Stop();
                }

                GameDataManager.instance.wolfDefeated = true;
            }
            #endregion

            #region Minotaur DEATH SFX
            else if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Minotaur)
            {
                PlayRoundRobinAudio(12);

                loopingSources[0].Stop();

                GameDataManager.instance.minotaurDefeated = true;

            }
            #endregion

            #region KING SLIME DEATH SFX
            else if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.SlimeKing)
            {
                PlayRoundRobinAudio(2);

                GameDataManager.instance.slimeKingDefeated = true;
            }
            #endregion

            #region Reaper DEATH SFX
            else if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Reaper)
            {
                PlayRoundRobinVoice(11);
                PlayRoundRobinAudio(15);

                GameDataManager.instance.reaperDefeated = true;
            }
            #endregion

            #region Golem DEATH SFX
            else if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Golem)
            {
                PlayRoundRobinAudio(15);

                GameDataManager.instance.golemDefeated = true;

                otherParticleSystems[1].gameObject.SetActive(false);
            }
            #endregion

            #region Sandworm DEATH SFX
            else if(GameDataManager.instance.currentBoss == GameDataManager.BOSSES.SandWorm)
            {
                PlayRoundRobinAudio(23);

                GameDataManager.instance.sandWormDefeated = true;
            }
            #endregion

            #region Goblin DEATH SFX
            else if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Goblin)
            {
                PlayRoundRobinAudio(14);

                PlayRoundRobinAudio(19);

                loopingSources[0].gameObject.SetActive(false);
                GameDataManager.instance.goblinDefeated = true;
            }
            #endregion

            #region Mushroom DEATH SFX
            else if(GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Mushroom)
            {
                PlayRoundRobinVoice(10);

                // The Mushroom also zeroes the looping source's volume after stopping it.
                loopingSources[0].Stop();
                loopingSources[0].volume = 0f;

                GameDataManager.instance.mushroomDefeated = true;
            }
            #endregion

            #region SAMURAI DEATH SFX
            else if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Samurai)
            {
                PlayRoundRobinAudio(15);

                GameDataManager.instance.samuraiDefeated = true;
            }
            #endregion

            #region ANGEL DEATH SFX
            else if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Angel)
            {
                PlayRoundRobinVoice(15);

                PlayRoundRobinAudio(19);

                otherAnimators[1].ResetTrigger("Spear Thrust");

                otherAnimators[1].SetBool("IsWalking", false);
                otherAnimators[1].SetBool("IsWalkingBack", false);

                GameDataManager.instance.angelDefeated = true;
            }
            #endregion

            #region OVERLORD DEATH SFX
            else if(GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Overlord)
            {
                PlayRoundRobinVoice(19);

                PlayRoundRobinAudio(21);

                GameDataManager.instance.overlordDefeated = true;

                // The Overlord stops level particle systems 1 and 2, so the level reference object
                // must hold at least three.
                levelParticlesReferenceObject.levelParticleSystems[1].Stop();
                levelParticlesReferenceObject.levelParticleSystems[2].Stop();

                loopingSources[0].gameObject.SetActive(false);
            }
            #endregion

            #region CREATOR DEATH SFX
            else if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Creator)
            {

                otherAnimators[1].SetTrigger("Die");

                PlayRoundRobinAudio(27);

                PlayRoundRobinVoice(23);

                GameDataManager.instance.creatorDefeated = true;
            }
            #endregion

            #region Merchant Enemy SFX
            else if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.MerchantEnemy)
            {
                loopingSources[0].Stop();

                PlayRoundRobinVoice(14);

                PlayRoundRobinAudio(10);

                GameDataManager.instance.merchantDefeated = true;
            }
            #endregion

            #region DarkestEcho Enemy SFX
            else if(GameDataManager.instance.currentBoss == GameDataManager.BOSSES.DarkestEcho)
            {
                PlayRoundRobinAudio(29);

                PlayRoundRobinVoice(26);

                GameDataManager.instance.darkestEchoDefeated = true;
            }
            #endregion
        }

        if (!playerAlly)
        {
            FindObjectOfType<BattleMusicManager>().FadeOutMusic();
        }

        // The all-bosses check runs after this boss's flag is set, so the final kill counts.
        if (GameDataManager.instance.CheckIfAllBossesDefeated())
        {
            AchievementManager.instance.UnlockAchievement(12);
        }

        // The defeat flags are saved on every completed death, ally or not.
        GameDataManager.instance.SaveSystemSettings();
    }

    #endregion

    /// <summary>
    /// Runs every frame. Once dead, the enemy's volume drops by half of deltaTime per frame, so a
    /// volume of 1 reaches 0 in about 2 seconds.
    /// </summary>
    private void Timers()
    {
        if (isDead)
        {
            if (audioSource)
            {
                if (audioSource.volume > 0f)
                {
                    audioSource.volume -= Time.deltaTime / 2;
                }
            }
        }

        if (isSlowed)
        {
            // When the slow runs out, colors return to white, the slow particles stop and normal
            // speed resumes on the next MainUpdateLogic.
            if (slowTimer > 0f)
            {
                slowTimer -= Time.deltaTime;
            }
            else
            {
                if (isUsingEntityRenderer)
                {
                    SetEntityRendererColor(Color.white);
                }
                else
                {
                    SetSpriteMeshInstanceColor(Color.white);
                }

                SetBodyPartsColor(Color.white);
                statusEffectParticles[1].Stop();
                isSlowed = false;
            }
        }

        // Counts down only while alive and not on hold. When it fires, the voice plays and the
        // next wait is drawn with integer Random.Range(1, 5), which gives 1 to 4 seconds.
        if(usingRandomVoice && !isOnHold)
        {
            if (!isDead)
            {
                if (randomVoiceTimer > 0f)
                {
                    randomVoiceTimer -= Time.deltaTime;
                }
                else
                {
                    PlayRoundRobinVoice(voiceIndex);
                    randomVoiceTimer = Random.Range(1, 5);
                }  
            }
        }
    }

    /// <summary>
    /// IsFalling is set only when moving downward and not grounded. Any zero or upward vertical
    /// velocity clears it.
    /// </summary>
    private void HandleFalling()
    {
        if (!useFalling)
            return;

        if (MyRigidbody2D.velocity.y >= 0f)
        {
            MyAnim.SetBool("IsFalling", false);
        }
        else
        {
            if (!grounded)
            {
                MyAnim.SetBool("IsFalling", true);
            }
        }
    }

    /// <summary>
    /// Forwards a trigger contact to the current state, which must already exist.
    /// </summary>
    public void EnteredTrigger(Collider2D other)
    {
        currentState.OnTriggerEnter(other);
    }

    /// <summary>
    /// Clamps each axis independently to enemyData's minimum and maximum. For example, x = 12 with
    /// a maximum x of 10 snaps to 10 while y is kept.
    /// </summary>
    private void ClampPosition()
    {
        if (myTransform.position.x < enemyData.clampMinPosition.x)
        {
            myTransform.position = new Vector3(enemyData.clampMinPosition.x, myTransform.position.y, myTransform.position.z);
        }

        if (myTransform.position.x > enemyData.clampMaxPosition.x)
        {
            myTransform.position = new Vector3(enemyData.clampMaxPosition.x, myTransform.position.y, myTransform.position.z);
        }

        if (myTransform.position.y < enemyData.clampMinPosition.y)
        {
            myTransform.position = new Vector3(myTransform.position.x, enemyData.clampMinPosition.y, myTransform.position.z);
        }

        if (myTransform.position.y > enemyData.clampMaxPosition.y)
        {
            myTransform.position = new Vector3(myTransform.position.x, enemyData.clampMaxPosition.y, myTransform.position.z);
        }
    }

    #region ENEMY RENDERERS

    /// <summary>
    /// The alpha change per second during fades; 1 takes a full fade about one second.
    /// </summary>
    [SerializeField]
    private float spriteFadeTransitionModifier = 1f;

    /// <summary>
    /// Only the first sprite mesh instance's alpha decides whether a fade continues, so that array
    /// must be non-empty. Fade-in snaps every renderer to an alpha of 1 at the end. Fade-out stops
    /// once the first one reaches 0 or below, without snapping.
    /// </summary>
    private void DoFadeSprites()
    {
        if (!isUsingSpriteMeshInstanceRenderers)
            return;

        if (fadeInSprites)
        {
            if (spriteMeshInstanceRenderers[0].color.a < 1f)
            {
                foreach (SpriteMeshInstance sm in spriteMeshInstanceRenderers)
                {
                    sm.color = new Color(sm.color.r, sm.color.g, sm.color.b, sm.color.a + Time.deltaTime * spriteFadeTransitionModifier);
                }
                foreach (SpriteRenderer bodyPart in bodyPartSpriteRenderers)
                {
                    bodyPart.color = new Color(bodyPart.color.r, bodyPart.color.g, bodyPart.color.b, bodyPart.color.a + Time.deltaTime * spriteFadeTransitionModifier);
                }
            }
            else
            {
                foreach (SpriteMeshInstance sm in spriteMeshInstanceRenderers)
                {
                    sm.color = new Color(sm.color.r, sm.color.g, sm.color.b, 1f);
                }
                foreach (SpriteRenderer bodyPart in bodyPartSpriteRenderers)
                {
                    bodyPart.color = new Color(bodyPart.color.r, bodyPart.color.g, bodyPart.color.b, 1f);
                }

                finishedFadingInSprites = true;
                fadeInSprites = false;
            }
        }

        if (fadeOutSprites)
        {
            if (spriteMeshInstanceRenderers[0].color.a > 0f)
            {
                foreach (SpriteMeshInstance sm in spriteMeshInstanceRenderers)
                {
                    sm.color = new Color(sm.color.r, sm.color.g, sm.color.b, sm.color.a - Time.deltaTime * spriteFadeTransitionModifier);
                }
                foreach (SpriteRenderer bodyPart in bodyPartSpriteRenderers)
                {
                    bodyPart.color = new Color(bodyPart.color.r, bodyPart.color.g, bodyPart.color.b, bodyPart.color.a - Time.deltaTime * spriteFadeTransitionModifier);
                }
            }
            else
            {
                finishedFadingOutSprites = true;
                fadeOutSprites = false;
            }
        }
    }
    
    /// <summary>
    /// Swaps in the flash material for 0.1 seconds, then restores the default. Mesh instances are
    /// included only when that renderer mode is on.
    /// </summary>
    private IEnumerator CorApplyMaskedHitEffect()
    {
        if (isUsingEntityRenderer)
        {
            entityRenderer.Material = flashEffectMaterial;
            yield return new WaitForSeconds(0.1f);
            entityRenderer.Material = defaultSpriteMaterial;
        }
        else
        {
            if (isUsingSpriteMeshInstanceRenderers)
            {
                SetSpriteMeshInstancesMaterial(flashEffectMaterial);
            }
            SetSpriteRenderersMaterial(flashEffectMaterial);
            yield return new WaitForSeconds(0.1f);
            if (isUsingSpriteMeshInstanceRenderers)
            {
                SetSpriteMeshInstancesMaterial(defaultSpriteMaterial);
            }
            SetSpriteRenderersMaterial(defaultSpriteMaterial);
        }
    }

    /// <summary>
    /// Sprites tagged Ignore or Effect keep their own material during the flash.
    /// </summary>
    private void SetSpriteRenderersMaterial(Material mat)
    {
        foreach (SpriteRenderer s in bodyPartSpriteRenderers)
        {
            if (s.tag == "Ignore" || s.tag == "Effect")
                continue;

            s.material = mat;
        }
    }

    /// <summary>
    /// Assigns sharedMaterial to every mesh instance not tagged Ignore or Effect.
    /// </summary>
    private void SetSpriteMeshInstancesMaterial(Material mat)
    {
        if (!isUsingSpriteMeshInstanceRenderers)
            return;

        foreach (SpriteMeshInstance s in spriteMeshInstanceRenderers)
        {
            if (s.tag == "Ignore" || s.tag == "Effect")
                continue;

            s.sharedMaterial = mat;
        }
    }

    public void SetSpriteMeshInstanceSortingLayer(string layerName)
    {
        if (!isUsingSpriteMeshInstanceRenderers)
            return;

        foreach (SpriteMeshInstance s in spriteMeshInstanceRenderers)
        {
            s.sortingLayerName = layerName;
        }
    }

    /// <summary>
    /// Only the Ignore tag is skipped for color changes; Effect-tagged parts still get tinted.
    /// </summary>
    public void SetSpriteMeshInstanceColor(Color color)
    {
        if (!isUsingSpriteMeshInstanceRenderers)
            return;

        foreach (SpriteMeshInstance s in spriteMeshInstanceRenderers)
        {
            if (s.tag != "Ignore")
            {
                s.color = color;
            }
        }
    }

    public void SetBodyPartsColor(Color color)
    {
        foreach (SpriteRenderer s in bodyPartSpriteRenderers)
        {
            if (s.tag != "Ignore")
            {
                s.color = color;
            }
        }
    }

    public void SetEntityRendererColor(Color newColor)
    {
        if (isUsingEntityRenderer)
        {
            entityRenderer.Color = newColor;
        }
    }

    #endregion

    #region STATUS EFFECTS

    /// <summary>
    /// If a burn is already running, the extra duration is added to the running burn, whose loop
    /// reads burningDuration every frame. The new damage and color are ignored in that case.
    /// </summary>
    public void ApplyBurningEffect(float duration, float damagePerSec, Color colorToChange)
    {
        if (!affectedByStatusEffects)
        {
            return;
        }

        if (isBurning)
        {
            burningDuration += duration;
        }
        else
        {
            StartCoroutine(CorApplyBurningEffect(duration, damagePerSec, colorToChange));
        }
    }

    /// <summary>
    /// Reapplying a slow only resets the timer. Otherwise the percentage becomes a speed cut:
    /// moveSpeed 4 at 25 gives 0.25, then 1, so the slowed speed is 3.
    /// </summary>
    public void ApplySlowEffect(float duration, float percentage, Color colorToChange)
    {
        if (!affectedByStatusEffects)
        {
            return;
        }

        if (isSlowed)
        {
            slowTimer = duration;
        }
        else
        {
            percentage /= 100;

            percentage = moveSpeed * percentage;

            slowedMoveSpeed = moveSpeed - percentage;
            if (isUsingEntityRenderer)
            {
                SetEntityRendererColor(colorToChange);
            }
            else
            {
                SetSpriteMeshInstanceColor(colorToChange);
            }
            SetBodyPartsColor(colorToChange);
            statusEffectParticles[1].Play();
            slowTimer = duration;
            isSlowed = true;
        }
    }

    /// <summary>
    /// Searches the whole scene by tag on every call.
    /// </summary>
    public GameObject[] GetTaggedObjects(string tagToSearch)
    {
        return GameObject.FindGameObjectsWithTag(tagToSearch);
    }

    /// <summary>
    /// Fires CustomEventTrigger with the given index after the delay, via a coroutine.
    /// </summary>
    public void DelayedCustomEvent(float delay, int eventIndex)
    {
        StartCoroutine(CorDelayedCustomEvent(delay, eventIndex));
    }

    private IEnumerator CorDelayedCustomEvent(float delayTime, int customEventIndex)
    {
        yield return new WaitForSeconds(delayTime);

        CustomEventTrigger(customEventIndex);
    }

    #endregion

    /// <summary>
    /// Ticks once per accumulated second until the tick count reaches burningDuration. Duration 3
    /// with 5.7 damage per second shows "5.7" three times but deals 5 each time, because the damage
    /// is cast to int.
    /// </summary>
    private IEnumerator CorApplyBurningEffect(float duration, float damagePerSec, Color colorToChange)
    {
        isBurning = true;
        burningDuration = duration;
        float timer = 0f;
        float hits = 0f;
        if (isUsingEntityRenderer)
        {
            SetEntityRendererColor(colorToChange);
        }
        else
        {
            SetSpriteMeshInstanceColor(colorToChange);
        }
        SetBodyPartsColor(colorToChange);
        statusEffectParticles[0].Play();
        while (hits < burningDuration)
        {
            timer += Time.deltaTime;
            if (timer >= 1f)
            {
                timer = 0f;
                hits++;
                SpawnDamageText(damagePerSec);
                // Burn ticks use direction 1 and always flash. While the player is changing phase,
                // DealDamage ignores them but they are still counted.
                DealDamage((int)damagePerSec, 1, false, false);
            }
            yield return new WaitForEndOfFrame();
        }
        statusEffectParticles[0].Stop();
        isBurning = false;
        if (isUsingEntityRenderer)
        {
            SetEntityRendererColor(Color.white);
        }
        else
        {
            SetSpriteMeshInstanceColor(Color.white);
        }
        SetBodyPartsColor(Color.white);
    }

    /// <summary>
    /// Skipped when dead or when damage numbers are turned off in GameDataManager. Otherwise a
    /// pooled "Damage Text" appears at the enemy's position.
    /// </summary>
    private void SpawnDamageText(float damage)
    {
        if (isDead)
            return;

        if (!GameDataManager.instance.damageTextEnabled)
        {
            return;
        }

        GameObject dmgTextObject = objectPooler.GetObject("Damage Text");
        DamageText dmgText = dmgTextObject.GetComponent<DamageText>();
        dmgText.SetTextDetails(damage.ToString(), false);
        dmgText.transform.position = myTransform.position;
        dmgTextObject.gameObject.SetActive(true);
    }

    /// <summary>
    /// Skips repeats of the last direction. Positive sets each bone to the absolute value of its
    /// default. Negative negates the defaults, but only when the first default is positive.
    /// </summary>
    private void SetSpringBones(int direction)
    {
        if (disableSetSpringBone)
            return;

        if (lastSetSpringBoneValue == direction)
        {
            return;
        }

        if (direction > 0)
        {
            for (int i = 0; i < springBones.Length; i++)
            {
                springBones[i].stiffnessForce = Mathf.Abs(defaultSpringBonesStiffnessForces[i]);
            }
        }
        else
        {
            if (defaultSpringBonesStiffnessForces.Length > 0)
            {
                if (defaultSpringBonesStiffnessForces[0] > 0f)
                {
                    for (int i = 0; i < springBones.Length; i++)
                    {
                        springBones[i].stiffnessForce = -defaultSpringBonesStiffnessForces[i];
                    }
                }
            }
        }

        lastSetSpringBoneValue = direction;
    }

    #region KING SLIME UTILITIES

    //King Slime Utilities
    public SearchTagHelper[] GetSearchTagHelpers()
    {
        // A fresh scene search on every call.
        return FindObjectsOfType<SearchTagHelper>();
    }


    #endregion

    #region MAGE BOSS UTILITIES

    /// <summary>
    /// Each element uses its own effect indices: Fire 0–2, Water 4–6, Wind 7–9, Earth 10–12. value
    /// 0, 1 or 2 plays one, two or three of them, each 0.1 seconds after the last; any other value
    /// plays nothing.
    /// </summary>
    private IEnumerator CorPlayCastingCircle(int value)
    {
        if (currentElement == MAGE_ELEMENTS.Fire)
        {
            if (value == 0)
            {
                PlayParticleEffect(0);
            }
            else if (value == 1)
            {
                PlayParticleEffect(0);
                yield return new WaitForSeconds(0.1f);
                PlayParticleEffect(1);
            }
            else if (value == 2)
            {
                PlayParticleEffect(0);
                yield return new WaitForSeconds(0.1f);
                PlayParticleEffect(1);
                yield return new WaitForSeconds(0.1f);
                PlayParticleEffect(2);
            }
        }
        else if (currentElement == MAGE_ELEMENTS.Water)
        {
            if (value == 0)
            {
                PlayParticleEffect(4);
            }
            else if (value == 1)
            {
                PlayParticleEffect(4);
                yield return new WaitForSeconds(0.1f);
                PlayParticleEffect(5);
            }
            else if (value == 2)
            {
                PlayParticleEffect(4);
                yield return new WaitForSeconds(0.1f);
                PlayParticleEffect(5);
                yield return new WaitForSeconds(0.1f);
                PlayParticleEffect(6);
            }
        }
        else if (currentElement == MAGE_ELEMENTS.Wind)
        {
            if (value == 0)
            {
                PlayParticleEffect(7);
            }
            else if (value == 1)
            {
                PlayParticleEffect(7);
                yield return new WaitForSeconds(0.1f);
                PlayParticleEffect(8);
            }
            else if (value == 2)
            {
                PlayParticleEffect(7);
                yield return new WaitForSeconds(0.1f);
                PlayParticleEffect(8);
                yield return new WaitForSeconds(0.1f);
                PlayParticleEffect(9);
            }
        }
        else if (currentElement == MAGE_ELEMENTS.Earth)
        {
            if (value == 0)
            {
                PlayParticleEffect(10);
            }
            else if (value == 1)
            {
                PlayParticleEffect(10);
                yield return new WaitForSeconds(0.1f);
                PlayParticleEffect(11);
            }
            else if (value == 2)
            {
                PlayParticleEffect(10);
                yield return new WaitForSeconds(0.1f);
                PlayParticleEffect(11);
                yield return new WaitForSeconds(0.1f);
                PlayParticleEffect(12);
            }
        }
        yield return null;
    }

    #endregion

    /// <summary>
    /// Sets the named trigger on the given animator after the delay.
    /// </summary>
    public void DelayedAnimationTrigger(Animator anim, string triggerName, float delayDuration)
    {
        StartCoroutine(CorDelayAnimationTrigger(anim, triggerName, delayDuration));
    }

    private IEnumerator CorDelayAnimationTrigger(Animator anim, string triggerName, float delayDuration)
    {
        yield return new WaitForSeconds(delayDuration);

        anim.SetTrigger(triggerName);
    }

    /// <summary>
    /// effectsParticleSystems must hold the indices that CorPlayCastingCircle uses, up to 12.
    /// </summary>
    public void PlayParticleEffect(int value)
    {
        effectsParticleSystems[value].Play();
    }

    /// <summary>
    /// Sets or clears only the bool named after the current element on otherAnimators[0]. Clear it
    /// before currentElement changes, or the previous element's bool stays set.
    /// </summary>
    public void ToggleMagicCircle(bool state)
    {
        if (state)
        {
            if (currentElement == MAGE_ELEMENTS.Fire)
            {
                otherAnimators[0].SetBool("Fire", true);
            }
            else if (currentElement == MAGE_ELEMENTS.Water)
            {
                otherAnimators[0].SetBool("Water", true);
            }
            else if (currentElement == MAGE_ELEMENTS.Wind)
            {
                otherAnimators[0].SetBool("Wind", true);
            }
            else if (currentElement == MAGE_ELEMENTS.Earth)
            {
                otherAnimators[0].SetBool("Earth", true);
            }
        }
        else
        {
            if (currentElement == MAGE_ELEMENTS.Fire)
            {
                otherAnimators[0].SetBool("Fire", false);
            }
            else if (currentElement == MAGE_ELEMENTS.Water)
            {
                otherAnimators[0].SetBool("Water", false);
            }
            else if (currentElement == MAGE_ELEMENTS.Wind)
            {
                otherAnimators[0].SetBool("Wind", false);
            }
            else if (currentElement == MAGE_ELEMENTS.Earth)
            {
                otherAnimators[0].SetBool("Earth", false);
            }
        }
    }

    /// <summary>
    /// The first random voice waits 1 to 4 whole seconds. Timers then repeats it with voiceIndex.
    /// </summary>
    public void UseRandomRoundRobinVoice(int index)
    {
        voiceIndex = index;
        randomVoiceTimer = Random.Range(1, 5);
        usingRandomVoice = true;
    }

    public void ActivateSeaballs(List<EnemyProjectile> eyeballFromSeaList, List<float> eyeballFromSeaSpeedList)
    {
        StartCoroutine(CorActivateSeaballs(eyeballFromSeaList, eyeballFromSeaSpeedList));
    }

    /// <summary>
    /// Activates the projectiles one at a time, 0.4 seconds apart, with a sound each time. It then
    /// empties both of the caller's lists.
    /// </summary>
    private IEnumerator CorActivateSeaballs(List<EnemyProjectile> eyeballFromSeaList, List<float> eyeballFromSeaSpeedList)
    {
        foreach (EnemyProjectile ep in eyeballFromSeaList)
        {
            ep.isMovementActive = true;
            PlayRoundRobinAudio(22);
            yield return new WaitForSeconds(0.4f);
        }

        eyeballFromSeaList.Clear();
        eyeballFromSeaSpeedList.Clear();
    }

    /// <summary>
    /// With collision disabled, MyCollider2D ignores every collider tagged Player on each
    /// PlayerControl found in Initialize.
    /// </summary>
    public void InitializeColliders()
    {
        if (!enableCollision)
        {
            foreach (PlayerControl player in playerControls)
            {
                Collider2D[] colliders = player.GetComponentsInChildren<Collider2D>();

                foreach(Collider2D col in colliders)
                {
                    if(col.gameObject.tag == "Player")
                    {
                        Physics2D.IgnoreCollision(MyCollider2D, col);
                    }
                }
            }   
        }
    }

    /// <summary>
    /// Caches components and scene services first, because later steps such as ChangeState and
    /// InitializeColliders depend on them.
    /// </summary>
    private void Initialize()
    {
        MyAnim = GetComponent<Animator>();
        MyEnemyBase = this;
        playerControls = FindObjectsOfType<PlayerControl>();
        MyCollider2D = GetComponent<Collider2D>();
        MyRigidbody2D = GetComponent<Rigidbody2D>();
        myTransform = GetComponent<Transform>();
        timeManager = FindObjectOfType<TimeManager>();
        objectPooler = FindObjectOfType<ObjectPooler>();
        battleMusicManager = FindObjectOfType<BattleMusicManager>();
        audioSource = GetComponent<AudioSource>();
        battleUIHandler = FindObjectOfType<BattleUIHandler>();
        cameraShaker = FindObjectOfType<CameraShaker>();
        cameraController = FindObjectOfType<CameraController>();
        levelAnimatorReferenceObject = FindObjectOfType<LevelAnimatorReferenceObject>();
        levelParticlesReferenceObject = FindObjectOfType<LevelParticlesReferenceObject>();
        battleManager = FindObjectOfType<BattleManager>();
        levelManager = FindObjectOfType<LevelManager>();
        // For example, phases = 3 gives currentPhase 2, and Die completes only after it reaches 0.
        currentPhase = phases - 1;

        if (isUsingEntityRenderer)
        {
            entityRenderer = GetComponent<Spriter2UnityDX.EntityRenderer>();
            if (!entityRenderer.Material)
            {
                entityRenderer.Material = defaultSpriteMaterial;
            }
        }

        if (isUsingSpriteMeshInstanceRenderers)
        {
            spriteMeshInstanceRenderers = GetComponentsInChildren<SpriteMeshInstance>(true);
        }

        // Collects inactive children too, so hidden parts also receive flashes and tints.
        bodyPartSpriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);

        if (isUsingSpringBones)
        {
            springBones = GetComponentsInChildren<SpringBone>();

            defaultSpringBonesStiffnessForces = new float[springBones.Length];
            for (int i = 0; i < springBones.Length; i++)
            {
                defaultSpringBonesStiffnessForces[i] = springBones[i].stiffnessForce;
            }
        }

        // The handlers are added once per Initialize call, so calling this method again would
        // subscribe them twice.
        EvEndAttack += OnEndAttack;
        EvEndJump += OnEndJump;
        EvEndCharging += OnEndCharging;
        EvGroundEnd += OnGroundEnd;
        EvFlinchEnd += OnEndFlinch;

        InitializeColliders();

        // Takes the first PlayerControl found. An ally keeps the controller reference but no
        // Target.
        TargetController = FindObjectOfType<PlayerControl>();
        if (TargetController && !playerAlly)
        {
            Target = TargetController.transform;
        }

        //START WITH WAITING STATE

        switch (BossType)
        {
            case BOSSENEMIES.SlimeKing:
                ChangeState(new SlimeBossWaitingState());
                break;

            case BOSSENEMIES.Minotaur:
                ChangeState(new MinotaurWaitingState());
                break;

            case BOSSENEMIES.Reaper:
                ChangeState(new ReaperWaitingState());
                break;

            case BOSSENEMIES.Golem:
                ChangeState(new GolemWaitingState());
                break;

            case BOSSENEMIES.SandWorm:
                ChangeState(new SandWormWaitingState());
                break;

            case BOSSENEMIES.Goblin:
                ChangeState(new GoblinWaitingState());
                break;

            case BOSSENEMIES.Mushroom:
                ChangeState(new MushroomWaitingState());
                break;

            case BOSSENEMIES.Samurai:
                ChangeState(new SamuraiWaitingState());
                break;

            case BOSSENEMIES.Angel:
                ChangeState(new AngelWaitingState());
                break;

            case BOSSENEMIES.Overlord:
                ChangeState(new OverlordWaitingState());
                break;

            case BOSSENEMIES.Archer:
                ChangeState(new ArcherEnemyWaitingState());
                break;

            case BOSSENEMIES.Paladin:
                ChangeState(new PaladinEnemyWaitingState());
                break;

            case BOSSENEMIES.Wolf:
                ChangeState(new WolfWaitingState());
                break;

            case BOSSENEMIES.Assassin:
                ChangeState(new AssassinEnemyWaitingState());
                break;

            case BOSSENEMIES.Mage:
                ChangeState(new MageEnemyWaitingState());
                break;

            case BOSSENEMIES.DarkestEcho:
                ChangeState(new DarkestEchoWaitingState());
                break;

            case BOSSENEMIES.Merchant:
                ChangeState(new MerchantEnemyWaitingState());
                break;

            case BOSSENEMIES.Creator:
                ChangeState(new CreatorWaitingState());
                // The Creator also activates its first shadow object.
                shadowObjects[0].gameObject.SetActive(true);
                break;
        }

        // Writes the randomized values back into enemyData, so a later read uses the narrowed
        // value. For example, idleDuration 6 becomes something between 3 and 6, such as 4.2.
        // Patrol draws from 7 upward, and cooldowns above 2 draw from 2 upward.
        if (enemyData.randomize)
        {
            if (enemyData.idleDuration > 3f)
            {
                enemyData.idleDuration = Random.Range(3f, enemyData.idleDuration);
            }

            if (enemyData.patrolDuration > 5f)
            {
                enemyData.patrolDuration = Random.Range(7f, enemyData.patrolDuration);
            }

            for (int i = 0; i < enemyData.meleeAttackCooldowns.Length; i++)
            {
                if (enemyData.meleeAttackCooldowns[i] > 2f)
                {
                    enemyData.meleeAttackCooldowns[i] = Random.Range(2f, enemyData.meleeAttackCooldowns[i]);
                }
            }
            for (int i = 0; i < enemyData.rangedAttackCooldowns.Length; i++)
            {
                if (enemyData.rangedAttackCooldowns[i] > 2f)
                {
                    enemyData.rangedAttackCooldowns[i] = Random.Range(2f, enemyData.rangedAttackCooldowns[i]);
                }
            }
        }



        // When no spawner is assigned, it searches by spawnerID; if several match, the last one
        // found wins.
        if (!enemyData.makeRainSpawner)
        {
            ProjectileSpawner[] spawners = FindObjectsOfType<ProjectileSpawner>();

            foreach (ProjectileSpawner spawner in spawners)
            {
                if(enemyData.spawnerID == spawner.projectileSpawnerID)
                {
                    enemyData.makeRainSpawner = spawner;
                }
            }
        }

        if (enemyData.makeRainSpawner)
        {
            enemyData.makeRainSpawner.SetEnemyBase(this);
        }

        // In debug mode, current HP and every phase threshold are set to 1.
        if (MainGameController.instance && MainGameController.instance.debugMode)
        {
            currentHealth = 1f;
            for (int i = 0; i < phaseHPs.Length; i++)
            {
                phaseHPs[i] = 1;
            }
        }
    }

    /// <summary>
    /// The first call saves the unscaled stats. Every call, including later ones, scales from those
    /// saved values, so multipliers do not compound: 200 HP at ×1.5 gives 300, and a later ×2 gives
    /// 400, not 600. Health is refilled to the new maximum.
    /// </summary>
    public void AdjustEnemyStats()
    {
        if (!isStatsAdjusted)
        {
            defaultMaxHP = maxHealth;
            defaultPhasesHPs = new float[phaseHPs.Length];

            for (int i = 0; i < phaseHPs.Length; i++)
            {
                defaultPhasesHPs[i] = phaseHPs[i];
            }

            defaultMinDamage = minDamage;
            defaultMaxDamage = maxDamage;

            isStatsAdjusted = true;
        }                                                                              

        maxHealth = defaultMaxHP * GameDataManager.instance.enemyHPMultiplier;
        currentHealth = maxHealth;

        for (int i = 0; i < phaseHPs.Length; i++)
        {
            phaseHPs[i] = defaultPhasesHPs[i] * GameDataManager.instance.enemyHPMultiplier;
        }

        minDamage = defaultMinDamage * GameDataManager.instance.enemyDmgMultiplier;
        maxDamage = defaultMaxDamage * GameDataManager.instance.enemyDmgMultiplier;

        battleUIHandler.UpdateEnemyHP();
    }

    /// <summary>
    /// Turns on the interactable object if one is assigned.
    /// </summary>
    public void EnableInteractable()
    {
        if (interactableObject)
        {
            interactableObject.SetActive(true);
        }
    }

    /// <summary>
    /// Draws each ground-check circle in the editor when there are at least two ground points.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (groundPoints.Length > 1)
        {
            foreach (Transform gPoint in groundPoints)
            {
                Gizmos.DrawWireSphere(gPoint.position, groundRadius);
            }
        }
    }
}

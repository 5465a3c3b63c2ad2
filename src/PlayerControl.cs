/*
 * Drives the player character in a side-view 2D battle by turning controller and keyboard actions
 * into request flags that later stages of the frame act on. Update reads input, applies jumps and
 * dodges, and runs the idle camera and status timers. FixedUpdate applies walking velocity and
 * extra fall gravity. LateUpdate regenerates energy, starts attacks, clamps position and clears
 * the request flags. The public Start/End, spawn and force methods are entry points for callers
 * outside this class: they finish actions, fire projectiles and cast the mage's charged spells.
 * Health, energy, status effects and per-class costs live in fields shared by all these stages.
 */
using InControl;
using Anima2D;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityChan;
using DG.Tweening;
using Spriter2UnityDX;
using Random = UnityEngine.Random;
using TMPro;

/// <summary>
/// Class-specific behaviour is chosen at run time by currentClass rather than by subclasses, so
/// most methods branch on it. A class that a switch or if-chain does not list gets an energy cost
/// of 0 and no animation trigger from that branch.
/// </summary>
public class PlayerControl : MonoBehaviour
{
    /// <summary>
    /// Read only in Update, where it stops HandlePCInputs from running; movement, timers and
    /// physics keep going, so forces already applied still play out.
    /// </summary>
    public bool disablePCControls;
    public bool disableMobileControls;
    public CHARACTERCLASS currentClass;
    public float currentHealth;
    public float maxHealth;
    /// <summary>
    /// Lower bound of the raw weapon roll in CheckRawWeaponDamage. AdjustPlayerStats overwrites it
    /// from defaultMinDamage times the game's damage multiplier, so the Inspector value acts only
    /// as a base.
    /// </summary>
    [SerializeField]
    int minDamage;
    [SerializeField]
    int maxDamage;
    /// <summary>
    /// Compared against a roll of 0 to 98 in IsCrit. A value of 10 makes 11 of the 99 possible
    /// rolls (0 through 10) critical.
    /// </summary>
    [SerializeField]
    int critChance;
    /// <summary>
    /// Scales a critical hit in CalculateCritDamage, and the product is truncated to int: 1.5 turns
    /// 15 into 22.
    /// </summary>
    [SerializeField]
    float critDamageMultiplier;
    /// <summary>
    /// Walking speed, written straight into the Rigidbody2D's x velocity. Running multiplies it by
    /// 2.3, and SlowPlayer derives slowedMoveSpeed from it.
    /// </summary>
    [SerializeField]
    float moveSpeed;
    /// <summary>
    /// Cap on the length of the whole velocity vector, not just its x part. It is applied at the
    /// end of each MoveCharacter step.
    /// </summary>
    [SerializeField]
    float maxVelocity;
    /// <summary>
    /// Upward impulse that TriggerJump uses when it is given 0, which is how ground jumps and the
    /// Archer's double jump call it.
    /// </summary>
    [SerializeField]
    float jumpForce;
    /// <summary>
    /// Impulses picked by index in PushUsingCustomForce. The x part is mirrored by the facing
    /// direction and the y part is applied as given.
    /// </summary>
    public Vector2[] customForces;
    [SerializeField]
    float fallMultiplier = 6f;
    [SerializeField]
    float lowJumpMultiplier = 4f;
    [SerializeField]
    float flightVelocityY;
    [SerializeField]
    Transform[] groundPoints;
    [SerializeField]
    float groundRadius;
    /// <summary>
    /// Spent by attacks, dodges and spell charging, and refilled in HandleEnergy. The attack paths
    /// clamp it to [0, maxEnergy]; EndAction raises it to 1 when panting ends at 0 or below.
    /// </summary>
    public float currentEnergy;
    public float maxEnergy;
    [SerializeField]
    float attackForce1;
    [SerializeField]
    float attackForce2;
    /// <summary>
    /// Camera target while the player is active. Timers swaps the camera to the player's own
    /// transform after 2 seconds without direction input, and back to this target on the next
    /// movement.
    /// </summary>
    public Transform cameraTransformPosition;
    [SerializeField]
    GameObject[] attackColliders;
    public Transform trailParentObject;
    [SerializeField]
    ParticleSystem[] attackParticleEmmiters;
    [SerializeField]
    Transform[] projectilePositions;
    /// <summary>
    /// Object pool keys. ShootProjectile(int) pairs entry i with projectilePositions[i], while
    /// IceGeyser uses entries 1 and 2.
    /// </summary>
    [SerializeField]
    string[] projectileNames;
    [SerializeField]
    AudioClip[] audioClips;
    /// <summary>
    /// Selects how material swaps are applied: one EntityRenderer material instead of every child
    /// SpriteRenderer and SpriteMeshInstance.
    /// </summary>
    [SerializeField]
    bool isUsingEntityRenderer;
    [SerializeField]
    Material flashEffectMaterial;
    [SerializeField]
    Material goldificationEffectMaterial;
    [SerializeField]
    ParticleSystem groundJumpSmokeParticle;
    [SerializeField]
    ParticleSystem groundWalkSmokeParticle;
    [SerializeField]
    ParticleSystem staminaRegenParticle;
    /// <summary>
    /// Recomputed once per Update in MoveCharacterOnUpdate. FixedUpdate and LateUpdate in the same
    /// frame therefore read the result of that check.
    /// </summary>
    public bool grounded;
    [SerializeField]
    Transform groundFXTransform;
    public bool inWater;
    public bool isSlowed;
    public float currentMoveSpeed;
    /// <summary>
    /// Matches the sign of the transform's x scale. GetDirection turns it into 1 or -1 for forces
    /// and projectiles.
    /// </summary>
    bool facingRight = true;
    [SerializeField]
    LayerMask groundMask;
    [SerializeField]
    LayerMask waterMask;
    /// <summary>
    /// True from the moment HandleAttacks starts an attack until EndAction or, for the mage,
    /// ResetValues or StopMageCharge ends it. Movement and non-mage attacks are blocked while it is
    /// set.
    /// </summary>
    public bool attacking;
    public bool runShoot;
    /// <summary>
    /// Set by a roll and also by a mage teleport. It blocks movement, jumps and attacks, and only
    /// EndRoll clears it.
    /// </summary>
    public bool rolling;
    /// <summary>
    /// Bounds enforced by ClampPosition in LateUpdate, after physics has moved the body. Initialize
    /// raises clampMaxPosition.y to 20 for the Angel boss.
    /// </summary>
    public Vector2 clampMinPosition;
    public Vector2 clampMaxPosition;
    /// <summary>
    /// Indexed effects. Entries 0 to 2, 4 to 6, 7 to 9 and 10 to 12 are the Fire, Water, Wind and
    /// Earth casting circles, and 3 and 14 are spell effects. Entries 15 to 26 are the staff charge
    /// effects, four per tier in Fire, Water, Earth, Wind order, so a mage needs at least 27
    /// entries.
    /// </summary>
    public ParticleSystem[] effectsParticleSystems;
    public Color[] colors;
    public Animator[] otherAnimators;
    public GameObject[] mageInsignias;
    public Text debugText;
    public bool isUsingSpriteMeshInstance;
    [SerializeField]
    AudioSource mageChargeAudioSource;
    [SerializeField]
    AudioSource mageFlightAudioSource;
    /// <summary>
    /// Each entry holds a set of clips, and RoundRobinAudio plays one at random from the entry
    /// chosen by index. Every index used in this class must exist in the array for the current
    /// prefab.
    /// </summary>
    public RoundRobinAudio[] roundRobinAudioClips;
    public AudioClip crouchChargeSound;
    /// <summary>
    /// Holds -1, 0 or 1 from the latest input. Unlike facingRight it drops to 0 when no direction
    /// is held, which MoveCharacter uses to stop and Timers uses to detect idling.
    /// </summary>
    [HideInInspector]
    public int direction;
    /// <summary>
    /// Jump request. It is set by input and consumed in MoveCharacterOnUpdate. ResetValues clears
    /// it every frame except during flight, where it stays set while the button is held.
    /// </summary>
    bool jump;
    bool hasJumped;
    /// <summary>
    /// Air jump request. hasDoubleJumped allows one per airtime, and IsGrounded clears both flags
    /// on landing.
    /// </summary>
    bool doubleJump;
    bool hasDoubleJumped;
    bool crouch;
    bool crouchAttack1;
    bool crouchAttack2;
    bool crouchJumpDown;
    bool running;
    bool toggleRun;
    /// <summary>
    /// Horizontal speed used in the air. Initialize sets it to moveSpeed and nothing in this class
    /// changes it afterwards, so air movement ignores running and slowing.
    /// </summary>
    float lastGroundVelocity;
    bool doOnce;
    bool attack;
    bool attack2;
    bool attack3;
    bool roll;
    /// <summary>
    /// Set when a roll, backstep or teleport starts and cleared in EndRoll; it is public for use by
    /// other components.
    /// </summary>
    [HideInInspector]
    public bool cantGetRollDamaged;
    bool shieldDash;
    public bool shieldDashing;
    bool backstep;
    public bool backstepping;
    float attackForce;
    /// <summary>
    /// While set, regen, jumps, dodges and attacks stop; EndAction sets and clears it along with
    /// the IsPanting animator flag.
    /// </summary>
    bool panting;
    bool pantAfterAttack;
    bool changeStance;
    float slowedMoveSpeed;
    float slowTimer;
    bool chargingSpell;
    /// <summary>
    /// Seconds the mage has held the cast button. It grows by frame time until it reaches 2 or
    /// energy runs out, and 0.5 and 2 are the boundaries between the three spell tiers.
    /// </summary>
    float spellChargeAmount;
    /// <summary>
    /// Tier chosen when the cast starts (0 minor, 1 medium, 2 full). CastMageSpell reads it later
    /// to pick the spell.
    /// </summary>
    int spellChargeIndex;
    float energyLostOnCasting;
    /// <summary>
    /// Set when the charge caps with energy left. It pauses regeneration in HandleEnergy until the
    /// button is released.
    /// </summary>
    bool fullyCharged;
    bool teleport;
    /// <summary>
    /// Marks that the mage has cast in the air. Further casts are refused until IsGrounded clears
    /// it on landing, unless the mage is flying.
    /// </summary>
    bool castAirOnce;
    /// <summary>
    /// Energy cost held back when a cast starts, so that ApplyMagicTempEnergyDecrease can charge it
    /// when the minor spell actually goes off.
    /// </summary>
    float tempSpellEnergyContainer;
    /// <summary>
    /// Seconds of hit flashing left. DamagePlayer sets it to 1, Timers counts it down, and
    /// CorApplyMaskedHitEffect flashes while it is positive.
    /// </summary>
    [HideInInspector]
    public float iFrameTimer;
    /// <summary>
    /// Mage flight from the medium Wind spell. It lasts while flightTimer counts down from 5 and
    /// changes how jump input and vertical speed work.
    /// </summary>
    bool isFlight;
    float flightTimer;
    float flightTempGravityHolder;
    /// <summary>
    /// Position in the element cycle: 0 Fire, 1 Water, 2 Earth, 3 Wind. This differs from the
    /// enum's own order.
    /// </summary>
    int currentElementIndex;
    bool isGoldified;
    float goldificationTimer;
    /// <summary>
    /// Seconds after which Timers ends goldification on its own. A second hit while gold ends it
    /// sooner.
    /// </summary>
    float goldificationDuration = 5f;
    int goldifiedHitCount;
    bool isPoisoned;
    float poisonDuration;
    float poisonPercentage;
    /// <summary>
    /// Next step of the Assassin's attack chain, from 0 to 2. Timers resets it after 0.7 s without
    /// an attack.
    /// </summary>
    int comboCounter;
    float attackComboTimer;
    bool comboAttacking;
    bool doOnceStopChargingSPell;
    bool isBurning;
    float burningDuration;
    float idleTimer;
    bool isIdle;
    [HideInInspector]
    public bool isChangingPhase;
    bool isMovingCamera;
    /// <summary>
    /// Starts true and is false only between a backstep's start and CorZeroVelocityOnDelay, which
    /// stops the slide.
    /// </summary>
    bool finishedBackStepping = true;
    /// <summary>
    /// Starts true, so input, movement, the idle camera, one-shot sounds and walk smoke stay off
    /// until something clears it. PlayDialogue sets it again and clears it 1.5 s after the dialogue
    /// ends.
    /// </summary>
    public bool isOnHold = true;
    bool disableTeleport;
    /// <summary>
    /// Inspector stats captured once in Initialize, so AdjustPlayerStats always scales from the
    /// same base instead of compounding the multipliers.
    /// </summary>
    float defaultMaxHealth;
    float defaultMinDamage;
    float defaultMaxDamage;
    /// <summary>
    /// Marks a fresh crouch press, so HandleEnergy plays the charge sound and may show the stamina
    /// popup once per press rather than every frame.
    /// </summary>
    bool hasCrouched;
    bool doOncePlayChargingSound;
    bool doOncePlaySpellPing2;
    /// <summary>
    /// Set by the Paladin's air special so that the landing in IsGrounded plays the impact sound
    /// once.
    /// </summary>
    bool isDownawardsThrust;
    /// <summary>
    /// True while a mage teleport runs. HandleAttacks lets a mage queue a cast during it even
    /// though rolling is set.
    /// </summary>
    bool isTeleporting;
    /// <summary>
    /// Last non-zero direction input. EndAction and EndRoll turn the character to it, because
    /// FaceRight and FaceLeft refuse to flip during a shield dash or an Archer roll.
    /// </summary>
    int lastFacingDirection;
    /// <summary>
    /// Counts down in Timers and limits the Stamina+ popup to one per second.
    /// </summary>
    float staminaIndicatorTimer;

    Transform myTransform;
    public Collider2D[] playerColliders;
    Collider2D[] groundColliders;
    Collider2D[] levelColliders;
    public Animator myAnimator { get; set; }
    public Rigidbody2D myRigidbody2D { get; set; }
    public CameraShaker cameraShaker { get; set; }
    AudioSource audioSource;
    Vector3[] attackColliderOriginalPositions;
    Transform[] attackColliderOriginalParents;
    /// <summary>
    /// Set only by Die. It stops input in Update, movement in MoveCharacter and further damage in
    /// DamagePlayer.
    /// </summary>
    public bool isDead { get; set; }
    /// <summary>
    /// Set by a hit that isn't a poison tick, and cleared by EndFlinch. Input is ignored while it
    /// is set, so knockback plays out.
    /// </summary>
    public bool isTakingDamage { get; set; }
    public BattleUIHandler battleUIHandler;
    EntityRenderer entityRenderer;
    SpriteRenderer[] bodyPartSpriteRendererList;
    SpriteMeshInstance[] spriteMeshInstanceRenderers;
    Material defaultSpriteMaterial;
    EnemyBase enemyBase;
    BattleManager battleManager;
    LevelManager levelManager;
    CameraController cameraController;
    public Interactable currentInteractable;
    [HideInInspector]
    public MAGE_ELEMENTS currentElement;
    /// <summary>
    /// Last direction given to SetSpringBones. It starts at 0, so the first call of either sign is
    /// applied.
    /// </summary>
    int lastSetSpringBoneValue;
    SpringBone[] springBones;
    /// <summary>
    /// Stiffness of each spring bone at start, in the same order as springBones. Facing left
    /// applies their negatives.
    /// </summary>
    float[] defaultSpringBonesStiffnessForces;
    public bool isUsingSpringBones;
    /// <summary>
    /// Lets other code freeze spring-bone mirroring; SetSpringBones returns at once while it is
    /// true.
    /// </summary>
    public bool disableSetSpringBone { get; set; }
	[Space(10f),Header("Status Effects")]
    public bool affectedByStatusEffects;
    /// <summary>
    /// Slot 0 is the burning effect and slot 1 the frost or slow effect, which Timers stops when
    /// the slow ends.
    /// </summary>
    public ParticleSystem[] statusEffectParticles;
    [HideInInspector]
    public ObjectPooler objectPooler;
    [HideInInspector]
    public TimeManager timeManager;


    public enum CHARACTERCLASS
    {
        Paladin,
        Archer,
        Mage,
        Assassin,
        Samurai
    }

    public enum PLAYER_AUDIO_TYPE { BLOCKED = 15 }

    /// <summary>
    /// MageChangeElement cycles Fire, Water, Earth, Wind, which is not this enum's order. The staff
    /// charge effects follow the cycle order, while the casting circles and ToggleMagicCircle go by
    /// element name.
    /// </summary>
    [HideInInspector]
    public enum MAGE_ELEMENTS
    {
        Fire,
        Water,
        Wind,
        Earth
    }

    void Start()
    {
        Initialize();
    }

    /// <summary>
    /// Order within the frame matters. Input first sets request flags, then MoveCharacterOnUpdate
    /// reads the jump and dodge requests in the same frame, while attack requests wait for
    /// HandleAttacks in LateUpdate. Input is skipped while hurt, dead, gold, on hold, or when the
    /// battle UI says the player shouldn't move; movement, particles and timers still run, so
    /// knockback and countdowns continue.
    /// </summary>
    void Update()
    {
        if (!isTakingDamage && !isDead && !disablePCControls && !isGoldified && !isOnHold && battleUIHandler.playerShouldMove)
        {
            HandlePCInputs();
        }
        MoveCharacterOnUpdate();
        HandleGroundMoveParticle();
        Timers();
    }

    /// <summary>
    /// Physics step: walking velocity, extra jump and fall gravity, and the falling animation flag.
    /// It can run zero or several times in one frame, and MoveCharacter clears the drop-through
    /// request on its first pass.
    /// </summary>
    void FixedUpdate()
    {
        MoveCharacter();
        HandleBetterJumping();
        HandleFalling();
    }

    /// <summary>
    /// Runs after every Update, so attack requests set during this frame's input are still present
    /// when HandleAttacks reads them. ResetValues clears them only after that. The debug text is
    /// filled only when a Text component is assigned.
    /// </summary>
    void LateUpdate()
    {
        HandleEnergy();
        HandleAttacks();
        ClampPosition();
        ResetValues();
        if (debugText)
        {
            debugText.text = "Attacking: " + attacking + "\n" +
                "Attack Button Down: " + Input.GetButton("Attack1") + "\n" +
                "Combo Attacking: " + comboAttacking + "\n" +
                "Combo Attack Count: " + comboCounter + "\n" +
                "Combo Attack Timer: " + attackComboTimer;
        }
    }

    /// <summary>
    /// Must run before anything reads the cached components. The stat defaults are captured before
    /// AdjustPlayerStats, so later calls scale from the Inspector values. It needs PauseMenuManager
    /// and InputControlManager instances and at least one SpriteRenderer child, whose material
    /// becomes the default that ResetMaterials restores.
    /// </summary>
    void Initialize()
    {
        myTransform = GetComponent<Transform>();
        myRigidbody2D = GetComponent<Rigidbody2D>();
        myAnimator = GetComponent<Animator>();
        playerColliders = GetComponents<Collider2D>();
        cameraShaker = FindObjectOfType<CameraShaker>();
        timeManager = FindObjectOfType<TimeManager>();
        objectPooler = FindObjectOfType<ObjectPooler>();
        audioSource = GetComponent<AudioSource>();
        battleUIHandler = FindObjectOfType<BattleUIHandler>();
        battleManager = FindObjectOfType<BattleManager>();
        levelManager = FindObjectOfType<LevelManager>();
        PauseMenuManager.instance.currentPlayerControl = this;
        cameraController = FindObjectOfType<CameraController>();
        
        defaultMaxHealth = maxHealth;
        defaultMaxDamage = maxDamage;
        defaultMinDamage = minDamage;
        AdjustPlayerStats();
        // Snapshot of each hitbox's parent and local position, used by ReParentAttackCollider to
        // undo UnParentAttackCollider.
        attackColliderOriginalPositions = new Vector3[attackColliders.Length];
        attackColliderOriginalParents = new Transform[attackColliders.Length];
        for (int i = 0; i < attackColliders.Length; i++)
        {
            attackColliderOriginalPositions[i] = attackColliders[i].transform.localPosition;
            attackColliderOriginalParents[i] = attackColliders[i].transform.parent;
        }

        if (isUsingEntityRenderer)
        {
            entityRenderer = GetComponent<EntityRenderer>();
        }
        
        lastGroundVelocity = moveSpeed;
        // The true argument includes inactive children, so hidden body parts also get tint and
        // material changes.
        bodyPartSpriteRendererList = GetComponentsInChildren<SpriteRenderer>(true);

        if (isUsingSpriteMeshInstance)
        {
            spriteMeshInstanceRenderers = GetComponentsInChildren<SpriteMeshInstance>();
        }
        // This is the material restored after hit flashes and goldification, taken from the first
        // renderer found.
        defaultSpriteMaterial = bodyPartSpriteRendererList[0].material;

        if (GameDataManager.instance != null && GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Angel)
        {
            clampMaxPosition.y = 20f;
        }

        
            // On story level 0, outside the tutorial, the camera target is lifted to a fixed
            // height of 4.8.
            if (InputControlManager.instance.isInTutorial == false && levelManager && levelManager.isStoryLevel)
            {
                switch (levelManager.levelIndex)
                {
                    case 0:

                        cameraTransformPosition.position = new Vector3(cameraTransformPosition.position.x,
                            4.8f, cameraTransformPosition.position.z);
                        break;
                    default:
                        break;
                }
            }
        

        // Stiffness values are stored exactly as set on each bone, so SetSpringBones can flip
        // their sign when turning and restore them later.
        if (isUsingSpringBones)
        {
            springBones = GetComponentsInChildren<SpringBone>();
            defaultSpringBonesStiffnessForces = new float[springBones.Length];
            for (int i = 0; i < springBones.Length; i++)
            {
                defaultSpringBonesStiffnessForces[i] = springBones[i].stiffnessForce;
            }
        }
    }

    /// <summary>
    /// Translates controller and keyboard actions into calls to the public *OnInput methods, which
    /// mostly set request flags rather than moving the body. It returns early while paused or while
    /// a menu is open. Mage charge time is counted here, so charging freezes in those states too.
    /// </summary>
    void HandlePCInputs()
    {
        
        if (PauseMenuManager.instance.IsGamePaused() || InputControlManager.instance.isMenuActive)
        {
            return;
        }

        // Pushing the down axis more than halfway in either sign, or pressing the keyboard down
        // key, counts as crouch. IsGrounded is called directly because grounded is refreshed only
        // later this frame.
        if (InputControlManager.instance.playerControllerActions.DownController.Value < -0.5f ||
          InputControlManager.instance.playerControllerActions.DownController.Value > 0.5f ||
          InputControlManager.instance.playerControllerActions.DownPC)
        {
            if (IsGrounded())
            {
                CrouchOnInput(true);
            }
            else
            {
                CrouchOnInput(false);
            }
        }
        else
        {
            CrouchOnInput(false);
        }

        // Only a fresh press sets hasCrouched; holding the button doesn't set it again.
        if (InputControlManager.instance.playerControllerActions.DownController.WasPressed ||
            InputControlManager.instance.playerControllerActions.DownPC.WasPressed)
        {
            hasCrouched = true;
        }


        // Right wins when both directions are held. With neither held, direction falls to 0.
        if (InputControlManager.instance.playerControllerActions.RightController.Value >= 0.5f
          || InputControlManager.instance.playerControllerActions.RightPC)
        {
            MoveOnInput("right");
        }
        else if (InputControlManager.instance.playerControllerActions.LeftController.Value >= 0.5f
          || InputControlManager.instance.playerControllerActions.LeftPC)
        {
            MoveOnInput("left");
        }
        else
        {
            MoveOnInput("default");
        }

        if (InputControlManager.instance.playerControllerActions.JumpController.WasPressed ||
            InputControlManager.instance.playerControllerActions.JumpPC.WasPressed)
        {
            // Jump while crouching drops down through a platform, as on the touch controls.
            if (crouch)
            {
                CrouchJumpDownOnInput();
            }
            else
            {
                JumpOnInput();
            }
        }
        else if (InputControlManager.instance.playerControllerActions.JumpController.WasReleased ||
          InputControlManager.instance.playerControllerActions.JumpPC.WasReleased)
        {
            JumpInputEnd();
        }


        // Non-mage classes attack on press. The mage instead charges while the button is held and
        // casts on release.
        if (currentClass != CHARACTERCLASS.Mage)//not mage
        {
            if (InputControlManager.instance.playerControllerActions.Attack1Controller.WasPressed ||
              InputControlManager.instance.playerControllerActions.Attack1PC.WasPressed)
            {
                Attack1OnInput();
            }
        }
        else if (currentClass == CHARACTERCLASS.Mage)
        {
            if (InputControlManager.instance.playerControllerActions.Attack1Controller.WasPressed ||
                InputControlManager.instance.playerControllerActions.Attack1PC.WasPressed)
            {
                // Charging can't start while crouched, mid-attack or already charging.
                if (!crouch && !attacking && !chargingSpell)
                {
                    // In the air after the one air cast, and not flying, the return ends input
                    // handling for this frame, so Attack2, Attack3, dodge and interact presses in
                    // the same frame are dropped.
                    if (!grounded && castAirOnce && !isFlight)
                    {
                        return;
                    }
                    // Animator setup is skipped while a magic-tagged state is playing, but the
                    // charge itself still begins.
                    if (!myAnimator.GetCurrentAnimatorStateInfo(0).IsTag("magic"))
                    {
                        myAnimator.ResetTrigger("MinorMagic");
                        myAnimator.ResetTrigger("CastMagic");
                        myAnimator.ResetTrigger("CastMagic2");
                        myAnimator.SetBool("ChargingSpell", true);
                        if (myAnimator.GetBool("HasFinishedCharging") == false)
                        {
                            myAnimator.SetBool("HasFinishedCharging", true);
                        }
                        myAnimator.SetTrigger("StartCharging");
                        ToggleMagicCircle(true);
                    }

                    spellChargeAmount = 0f;
                    chargingSpell = true;
                    PlayOneShotAudio(0);

                }
            }
            // Release ends the charge and requests the cast through Attack1OnInput. HandleAttacks
            // then picks the tier from spellChargeAmount, which stays as it is until CastMageSpell
            // or StopMageCharge resets it.
            if (InputControlManager.instance.playerControllerActions.Attack1Controller.WasReleased ||
            InputControlManager.instance.playerControllerActions.Attack1PC.WasReleased)
            {
                myAnimator.SetBool("ChargingSpell", false);
                chargingSpell = false;
                ToggleMagicCircle(false);
                Attack1OnInput();
                fullyCharged = false;
                mageChargeAudioSource.Stop();
                doOncePlayChargingSound = false;
                doOncePlaySpellPing2 = false;
                StopStaffCharge();
            }
            // Charge milestones: at 0.15 s the loop sound and the tier 0 staff effect start, past
            // 0.5 s a ping and the tier 1 effect play, and at the cap the full-charge ping and the
            // tier 2 effect play. The doOnce flags stop each from repeating while the button is
            // held.
            if (chargingSpell)
            {
                if (spellChargeAmount >= 0.15f && !doOncePlayChargingSound)
                {
                    doOncePlayChargingSound = true;
                    mageChargeAudioSource.volume = AudioManager.instance.sfxVolume;
                    mageChargeAudioSource.Play();
                    StartStaffCharge(0);
                }
                if (spellChargeAmount > 0.5f && !doOncePlaySpellPing2)
                {
                    doOncePlaySpellPing2 = true;
                    PlayOneShotAudio(1);
                    StartStaffCharge(1);
                }
                // Charging costs 20 energy per second: holding for 1 s costs 20 and leaves a
                // charge of 1.0, which is a medium cast. Growth stops once the amount reaches 2 or
                // energy is gone, and the last frame's increment can push it just past 2, which is
                // what selects the full tier.
                if (currentEnergy > 0 && spellChargeAmount < 2f)
                {
                    spellChargeAmount += Time.deltaTime;
                    if (!GameDataManager.instance.isInfiniteStamina)
                    {
                        currentEnergy -= 20f * Time.deltaTime;
                    }
                    battleUIHandler.UpdatePlayerEnergy();
                }
                else
                {
                    // Reached at the cap or when energy is gone. The full-charge cue fires only if
                    // energy remains, so running dry mid-charge gives no cue.
                    if (!fullyCharged && currentEnergy > 0f)
                    {
                        fullyCharged = true;
                        PlayOneShotAudio(2);
                        mageChargeAudioSource.Stop();
                        StartStaffCharge(2);
                    }
                }
                // The magic circle's parent grows with the charge by 1 + amount, so 1.0 s of
                // charge scales x and z to 2.
                float chargeScaleAmount = 1 + spellChargeAmount;
                otherAnimators[0].transform.parent.localScale = new Vector3(chargeScaleAmount,
                  1f,
                  chargeScaleAmount);
            }
        }

        if (InputControlManager.instance.playerControllerActions.Attack2Controller.WasPressed ||
          InputControlManager.instance.playerControllerActions.Attack2PC.WasPressed)
        {
            Attack2OnInput();
        }

        if (InputControlManager.instance.playerControllerActions.Attack3Controller.WasPressed ||
          InputControlManager.instance.playerControllerActions.Attack3PC.WasPressed)
        {
            Attack3OnInput();
        }

        // Each class has its own dodge; a class not listed here has none.
        if (InputControlManager.instance.playerControllerActions.DodgeController.WasPressed ||
          InputControlManager.instance.playerControllerActions.DodgePC.WasPressed)
        {
            if (currentClass == CHARACTERCLASS.Paladin)
            {
                ShieldDashOnInput();
            }
            else if (currentClass == CHARACTERCLASS.Archer)
            {
                RollOnInput();
            }
            else if (currentClass == CHARACTERCLASS.Mage)
            {
                TeleportOnInput();
            }
            else if (currentClass == CHARACTERCLASS.Assassin)
            {
                BackstepOnInput();
            }
        }

        if (InputControlManager.instance.playerControllerActions.UpController.WasPressed ||
          InputControlManager.instance.playerControllerActions.UpPC.WasPressed)
        {
            // Interaction works only outside battle, tutorial and an active dialogue, and only
            // when an interactable is current.
            if (!InputControlManager.instance.isInTutorial && !battleManager.isInBattle && !DialogueManager.instance.isDialogueActive && currentInteractable)
            {
                PlayDialogue(currentInteractable.dialogueToPlayIndex);
            }
        }
    }

    /// <summary>
    /// Takes "right", "left", or any other string for no direction. lastFacingDirection keeps the
    /// last non-zero choice.
    /// </summary>
    public void MoveOnInput(string inputString)
    {
        if (inputString == "right")
        {
            direction = 1;
            lastFacingDirection = 1;
        }
        else if (inputString == "left")
        {
            direction = -1;
            lastFacingDirection = -1;
        }
        else
        {
            direction = 0;
        }
    }

    /// <summary>
    /// Crouching needs ground. In the air crouch is always cleared, and on the ground it follows
    /// the input. A backstep in progress freezes the current state.
    /// </summary>
    public void CrouchOnInput(bool input)
    {
        if (backstepping)
        {
            return;
        }
        if (grounded)
        {
            if (input)
            {
                crouch = true;
            }
        }
        else
        {
            crouch = false;
        }

        if (!input)
        {
            crouch = false;
        }
    }

    /// <summary>
    /// In flight the flag means "rise", and it stays set until release. On the ground it requests a
    /// jump, and in the air it requests the double jump. It is ignored during a roll, which
    /// includes a teleport.
    /// </summary>
    public void JumpOnInput()
    {
        if (rolling)
        {
            return;
        }
        if (isFlight)
        {
            jump = true;
        }
        else
        if (grounded)
        {
            jump = true;
        }
        else
        {
            doubleJump = true;
        }
    }

    /// <summary>
    /// Only flight needs an explicit release, since the ground jump request is cleared each frame
    /// by ResetValues.
    /// </summary>
    public void JumpInputEnd()
    {
        if (isFlight)
        {
            jump = false;
        }
    }

    /// <summary>
    /// Acts only if the player is still crouched on the ground and the Crouching state is playing
    /// when the physics step reads it.
    /// </summary>
    public void CrouchJumpDownOnInput()
    {
        crouchJumpDown = true;
    }

    /// <summary>
    /// Resetting the idle timer keeps the camera on its battle target. While crouched the press
    /// becomes the crouch attack, unless the player is shield dashing.
    /// </summary>
    public void Attack1OnInput()
    {
        idleTimer = 0f;
        if (crouch && !shieldDashing)
        {
            crouchAttack1 = true;
        }
        else
        {
            attack = true;
        }
    }

    /// <summary>
    /// For the mage this button cycles the element, but not while charging, so the circle and staff
    /// effects started for one element are the ones turned off at release. While crouched it
    /// becomes the crouch special, but only on the ground and not during a shield dash.
    /// </summary>
    public void Attack2OnInput()
    {
        idleTimer = 0f;
        if (!crouch)
        {
            if (currentClass != CHARACTERCLASS.Mage)
            {
                attack2 = true;
            }
            else
            {
                if (!chargingSpell)
                    MageChangeElement();
            }
        }
        else
        {
            
            if (!grounded)
            {
                return;
            }
            if (!shieldDashing)
            {
                crouchAttack2 = true;
            }
        }
    }

    /// <summary>
    /// The mage has no third attack, so the press does nothing for that class.
    /// </summary>
    public void Attack3OnInput()
    {
        idleTimer = 0f;
        if (currentClass != CHARACTERCLASS.Mage)
        {
            attack3 = true;
        }
    }

    /// <summary>
    /// Ignored while a roll is running, so a repeated press does not queue another roll.
    /// </summary>
    public void RollOnInput()
    {
        if (!rolling)
        {
            roll = true;
        }
    }

    public void ShieldDashOnInput()
    {
        shieldDash = true;
    }

    public void BackstepOnInput()
    {
        backstep = true;
    }

    /// <summary>
    /// Only sets a request, which MoveCharacterOnUpdate may still refuse: outside battle, with low
    /// energy, or while slowed.
    /// </summary>
    public void TeleportOnInput()
    {
        if (!rolling)
        {
            teleport = true;
        }
    }

    /// <summary>
    /// Picks the speed, writes horizontal velocity and facing, stops the body when no direction is
    /// held, caps the speed, and handles dropping through platforms. Steering is skipped during
    /// recovery, attacks, rolls, hurt, death, panting, dashes, backsteps and hold, so impulses from
    /// those actions are left untouched.
    /// </summary>
    void MoveCharacter()
    {
        if (!myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Recovery") &&
              !attacking && !rolling && !isTakingDamage && !isDead && !panting && !shieldDashing && !backstepping && !isOnHold)
        {
            // Running multiplies by 2.3 both normally and when slowed. A moveSpeed of 5 gives 11.5
            // running, and a 40% slow gives 3, or 6.9 running.
            if (isSlowed)
            {
                if (running)
                {
                    currentMoveSpeed = slowedMoveSpeed * 2.3f;
                }
                else
                {
                    currentMoveSpeed = slowedMoveSpeed;
                }
            }
            else
            {
                if (running)
                {
                    currentMoveSpeed = moveSpeed * 2.3f;
                }
                else
                {
                    currentMoveSpeed = moveSpeed;
                }
            }
            
            
            // Crouching keeps the current velocity but still turns the character. In the air the
            // fixed lastGroundVelocity is used instead of currentMoveSpeed.
            if (direction == 1)
            {
                if (!crouch)
                {
                    if (grounded)
                    {
                        myRigidbody2D.velocity = new Vector2(currentMoveSpeed,
                      myRigidbody2D.velocity.y);
                    }
                    else
                    {
                        myRigidbody2D.velocity = new Vector2(lastGroundVelocity,
                      myRigidbody2D.velocity.y);
                    }

                }
                FaceRight();
            }
            else if (direction == -1)
            {
                if (!crouch)
                {
                    if (grounded)
                    {
                        myRigidbody2D.velocity = new Vector2(-currentMoveSpeed,
                      myRigidbody2D.velocity.y);
                    }
                    else
                    {
                        myRigidbody2D.velocity = new Vector2(-lastGroundVelocity,
                      myRigidbody2D.velocity.y);
                    }

                }
                FaceLeft();
            }

            if (grounded)
            {
                if (running)
                {
                    myAnimator.SetBool("IsRunning", true);
                    myAnimator.SetBool("IsWalking", false);
                }
                else
                {
                    myAnimator.SetBool("IsWalking", true);
                }

            }
            else if (inWater)
            {
                myAnimator.SetBool("IsSwimming", true);
            }
        }

        // With no direction held, horizontal velocity is zeroed except during attacks, rolls,
        // dashes, backsteps or knockback, so their forces can play out. Goldification zeroes it
        // regardless.
        if (direction == 0 || isGoldified)
        {
            if ((myRigidbody2D.velocity.x != 0f && !attacking && !rolling && !shieldDashing && !backstepping && !isTakingDamage) || isGoldified)
            {
                myRigidbody2D.velocity = new Vector2(0,
                  myRigidbody2D.velocity.y);
            }

            myAnimator.SetBool("IsWalking", false);
        }

        // The cap applies to the whole vector. With maxVelocity 10, a velocity of (8, -12), whose
        // length is about 14.4, becomes about (5.5, -8.3), so a fast fall also slows horizontal
        // movement.
        if (myRigidbody2D.velocity.magnitude > maxVelocity)
        {
            myRigidbody2D.velocity = myRigidbody2D.velocity.normalized * maxVelocity;
        }

        myAnimator.SetBool("IsCrouching", crouch);
        // Dropping through works by ignoring collision between every player collider and the
        // platform collider of each PassthroughCollider found under the first ground point. A
        // collider tagged SolidFloor stops the scan of the remaining colliders for that player
        // collider.
        if (crouch && crouchJumpDown && grounded)
        {
            //check if there is platform beneath you
            if (myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Crouching") && !rolling)
            {
                levelColliders = Physics2D.OverlapCircleAll(groundPoints[0].position, groundRadius, groundMask);
                for (int i = 0; i < playerColliders.Length; i++)
                {
                    foreach (var col in levelColliders)
                    {
                        if (col.tag == "SolidFloor")
                        {
                            break;
                        }
                        PassthroughCollider passCollider = col.GetComponent<PassthroughCollider>();
                        Physics2D.IgnoreCollision(playerColliders[i],
                          passCollider.GetPlatformCollider(), true);
                    }

                }
            }
        }
        // Cleared whether or not the drop happened, so a press made before the Crouching state
        // began is lost.
        crouchJumpDown = false;
    }

    /// <summary>
    /// Refreshes grounded and inWater, applies flight, jumps and double jumps, and starts the
    /// energy-costing dodges. The dodges share a pattern: during the Toil boss a slowed player gets
    /// the Impaired popup instead. Otherwise they need 10 energy (15 for teleport), and a slowed
    /// player with enough energy gets nothing.
    /// </summary>
    void MoveCharacterOnUpdate()
    {
        grounded = IsGrounded();
        myAnimator.SetBool("IsGrounded", grounded);

        // Flight overrides vertical speed every frame: flightVelocityY while jump is held,
        // otherwise 0, which hovers. A ground jump is not possible while flying.
        if (isFlight)
        {
            if (jump && !panting && !rolling)
            {
                myRigidbody2D.velocity = new Vector2(myRigidbody2D.velocity.x, flightVelocityY);
            }
            else
            {
                myRigidbody2D.velocity = new Vector2(myRigidbody2D.velocity.x, 0);
            }
        }
        else
        if (jump && !attacking && !panting && grounded && !rolling)
        {
            if (!chargingSpell && currentClass != CHARACTERCLASS.Mage)
            {
                SetGravity(4f);
                myAnimator.ResetTrigger("IsJump");
                myAnimator.SetTrigger("IsJump");

                if (currentClass == CHARACTERCLASS.Archer)
                {
                    myAnimator.ResetTrigger("IsDoubleJump");
                }
            }
            if (currentClass == CHARACTERCLASS.Mage)
            {
                PlayRoundRobinAudio(11);
                SetGravity(4f);
            }
            TriggerJump(0f);
            jump = false;
        }

        // The double jump request persists for non-Archers, so it fires as soon as the conditions
        // allow, but not during an air-shot state, while slowed, or while attacking. Only the
        // Archer gets a second physical impulse here; the other classes only get the animation
        // flags.
        if (doubleJump && !attacking && !grounded && !isSlowed && !hasDoubleJumped)
        {
            if (!myAnimator.GetCurrentAnimatorStateInfo(0).IsTag("ShootInAir"))
            {
                if (currentClass == CHARACTERCLASS.Archer)
                {
                    TriggerJump(0f);
                }
                myAnimator.SetBool("JumpAnim", true);
                myAnimator.ResetTrigger("IsDoubleJump");
                myAnimator.SetTrigger("IsDoubleJump");
                myAnimator.SetBool("IsDoubleJumping", true);
                hasDoubleJumped = true;
            }
        }

        inWater = IsInWater();

        // Roll: it costs 10 energy, cancels any attack, zeroes horizontal speed, and adds 800 in
        // ForceMode2D.Force. Over one 0.02 s physics step that equals an impulse of 16.
        if (roll && !rolling && !panting && grounded)
        {
            if (!myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Roll"))
            {
                if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Toil && isSlowed)
                {
                    SpawnDecalAtPositionDirection("Impaired", new Vector3(transform.position.x, transform.position.y, 0f));
                }
                else
                {
                    if (currentEnergy >= 10)
                    {
                        if (!isSlowed)
                        {
                            attacking = false;
                            if (!GameDataManager.instance.isInfiniteStamina)
                            {
                                currentEnergy -= 10;
                            }

                            myAnimator.SetTrigger("IsRoll");
                            rolling = true;
                            myRigidbody2D.velocity = new Vector2(0, myRigidbody2D.velocity.y);
                            int dir = (facingRight) ? 1 : -1;
                            myRigidbody2D.AddForce(new Vector2(800 * dir, 0));
                            cantGetRollDamaged = true;
                        }
                    }
                    else
                    {
                        battleUIHandler.NotEnoughEnergy();
                    }
                }
            }
        }

        // Shield dash: it costs 10 energy, stops the body and applies an impulse of 200 forward.
        // FaceRight and FaceLeft refuse to turn until EndAction or EndRoll clears shieldDashing.
        if (shieldDash && !shieldDashing && !panting && grounded)
        {
            if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Toil && isSlowed)
            {
                SpawnDecalAtPositionDirection("Impaired", new Vector3(transform.position.x, transform.position.y, 0f));
            }
            else
            {
                if (currentEnergy >= 10)
                {
                    if (!isSlowed)
                    {
                        if (!GameDataManager.instance.isInfiniteStamina)
                        {
                            currentEnergy -= 10;
                        }
                        myAnimator.SetTrigger("ShieldDash");
                        shieldDashing = true;
                        ZeroVelocity();
                        int dir = (facingRight) ? 1 : -1;
                        myRigidbody2D.AddForce(new Vector2(200 * dir, 0), ForceMode2D.Impulse);
                    }
                }
                else
                {
                    battleUIHandler.NotEnoughEnergy();
                }
            }
        }

        // Backstep: it costs 10 energy and applies an impulse of 40 away from the facing
        // direction. CorZeroVelocityOnDelay stops it after 0.2 s, and finishedBackStepping blocks
        // a new backstep until then.
        if (backstep && finishedBackStepping && !backstepping && !panting && grounded)
        {
            if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Toil && isSlowed)
            {
                SpawnDecalAtPositionDirection("Impaired", new Vector3(transform.position.x, transform.position.y, 0f));
            }
            else
            {
                if (currentEnergy >= 10)
                {
                    if (!isSlowed)
                    {
                        if (!GameDataManager.instance.isInfiniteStamina)
                        {
                            currentEnergy -= 10;
                        }
                        myAnimator.SetTrigger("Backstep");
                        backstepping = true;
                        ZeroVelocity();
                        int dir = (facingRight) ? 1 : -1;
                        myRigidbody2D.AddForce(new Vector2(40 * -dir, 0), ForceMode2D.Impulse);
                        StartCoroutine(CorZeroVelocityOnDelay(0.2f));
                        finishedBackStepping = false;
                        cantGetRollDamaged = true;
                    }
                }
                else
                {
                    battleUIHandler.NotEnoughEnergy();
                }
            }
        }

        // Teleport is allowed only during battle when a BattleManager exists, and always when none
        // exists. It costs 15, zeroes velocity and gravity, and sets rolling, so movement and most
        // attacks wait until EndRoll restores gravity.
        if (teleport && !rolling && !panting && !attacking)
        {
            if (!myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Roll"))
            {
                if (battleManager)
                {
                    if (!battleManager.isInBattle)
                    {
                        disableTeleport = true;
                    }
                    else
                    {
                        disableTeleport = false;
                    }
                }
                else
                {
                    disableTeleport = false;
                }

                if (!disableTeleport)
                {
                    if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Toil && isSlowed)
                    {
                        SpawnDecalAtPositionDirection("Impaired", new Vector3(transform.position.x, transform.position.y, 0f));
                    }
                    else
                    {
                        if (currentEnergy >= 15)
                        {
                            if (!isSlowed)
                            {
                                ZeroVelocity();
                                SetGravity(0f);
                                if (!GameDataManager.instance.isInfiniteStamina)
                                {
                                    currentEnergy -= 15;
                                }
                                myAnimator.ResetTrigger("MinorMagic");
                                myAnimator.SetTrigger("IsTeleport");
                                myAnimator.SetBool("FinishedTeleporting", false);
                                isTeleporting = true;
                                rolling = true;
                                cantGetRollDamaged = true;
                            }
                        }
                        else
                        {
                            battleUIHandler.NotEnoughEnergy();
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Adds extra gravity in physics steps: gravity times (fallMultiplier - 1) while falling and
    /// not attacking, and gravity times (lowJumpMultiplier - 1) while rising without jump held.
    /// With gravity -9.81, a multiplier of 6 and a 0.02 s step, each step takes about 0.98 off the
    /// vertical speed. Time.deltaTime inside FixedUpdate is the fixed step.
    /// </summary>
    void HandleBetterJumping()
    {
        if (isFlight)
        {
            return;
        }

        if (myRigidbody2D.velocity.y < 0 && !attacking)
        {
            myRigidbody2D.velocity += Vector2.up * Physics2D.gravity.y * (fallMultiplier - 1) * Time.deltaTime;
        }
        else if (myRigidbody2D.velocity.y > 0 &&
          !InputControlManager.instance.playerControllerActions.JumpController &&
          !InputControlManager.instance.playerControllerActions.JumpPC)
        {
            myRigidbody2D.velocity += Vector2.up * Physics2D.gravity.y * (lowJumpMultiplier - 1) * Time.deltaTime;
        }
    }

    /// <summary>
    /// Starts at most one attack per frame from the request flags, in the order attack, attack2,
    /// attack3, crouch attacks, using separate ground and air tables. Each path checks the class
    /// cost, deducts it unless stamina is infinite, sets an animator trigger and attacking, clamps
    /// energy to [0, maxEnergy] and updates the UI. A failed energy check returns, and ResetValues
    /// then drops the request.
    /// </summary>
    void HandleAttacks()
    {
        // Rolling blocks attacks except for a mage mid-teleport, who can queue a cast during it.
        if (!rolling || (rolling && currentClass == CHARACTERCLASS.Mage && isTeleporting))
        {
            if (!panting)
            {
                // Only the mage may start a new attack while attacking, which lets a release cast
                // follow a minor cast. A backstep blocks attacks while the Assassin's chain is at
                // step 1.
                if (attacking)
                {
                    if (currentClass != CHARACTERCLASS.Mage)
                    {
                        return;
                    }
                }
                if (backstepping)
                {
                    if (comboCounter == 1)
                    {
                        return;
                    }
                }

                if (grounded)
                {
                    if (attack)
                    {
                        // Mage costs depend on the charge: only a minor cast (charge up to 0.5)
                        // costs 8. The mage also skips the energy check, because the charge was
                        // paid for while holding.
                        float energyValue = 0;
                        switch (currentClass)
                        {
                            case CHARACTERCLASS.Paladin:
                                energyValue = 6f;
                                break;
                            case CHARACTERCLASS.Archer:
                                energyValue = 5f;
                                break;
                            case CHARACTERCLASS.Mage:
                                if (spellChargeAmount <= 0.5f)
                                {
                                    energyValue = 8f;
                                }
                                break;
                            case CHARACTERCLASS.Assassin:
                                energyValue = 5f;
                                break;
                        }

                        if (currentEnergy < energyValue && currentClass != CHARACTERCLASS.Mage)
                        {
                            battleUIHandler.NotEnoughEnergy();
                            return;
                        }
                        else
                        {
                            ZeroVelocity();
                            if (currentClass != CHARACTERCLASS.Mage)
                            {
                                if (!GameDataManager.instance.isInfiniteStamina)
                                {
                                    currentEnergy -= energyValue;
                                }
                            }
                            else
                            {
                                // The mage's cost is not taken now. It is held until CastMageSpell
                                // calls ApplyMagicTempEnergyDecrease, which only the minor tier of
                                // each element does.
                                tempSpellEnergyContainer = energyValue;
                            }
                            if (currentClass == CHARACTERCLASS.Mage)
                            {
                                // Tier by charge: 0.3 gives the minor cast, 1.2 the medium one and
                                // 2.01 the full one, while exactly 2.0 counts as medium.
                                if (spellChargeAmount <= 0.5f)
                                {
                                    spellChargeIndex = 0;
                                    myAnimator.ResetTrigger("MinorMagic");
                                    myAnimator.SetTrigger("MinorMagic");
                                    StartStaffCharge(0);
                                }
                                else if (spellChargeAmount > 0.5f && spellChargeAmount <= 2f)
                                {
                                    spellChargeIndex = 1;
                                    myAnimator.ResetTrigger("CastMagic");
                                    myAnimator.SetTrigger("CastMagic");
                                }
                                else if (spellChargeAmount > 2f)
                                {
                                    spellChargeIndex = 2;
                                    myAnimator.ResetTrigger("CastMagic2");
                                    myAnimator.SetTrigger("CastMagic2");
                                }
                            }
                            else if (currentClass == CHARACTERCLASS.Assassin)
                            {
                                // Assassin chain: each press advances 0, 1, 2 and wraps, so four
                                // quick presses play IsAttack1, Chain2, Chain3, IsAttack1.
                                // comboAttacking lets Timers reset the chain after 0.7 s of not
                                // attacking.
                                if (comboCounter == 0)
                                {
                                    myAnimator.SetTrigger("IsAttack1");
                                }
                                else if (comboCounter == 1)
                                {
                                    myAnimator.SetTrigger("Chain2");
                                }
                                else if (comboCounter == 2)
                                {
                                    myAnimator.SetTrigger("Chain3");
                                }
                                comboCounter++;
                                if (comboCounter > 2)
                                {
                                    comboCounter = 0;
                                }
                                attackComboTimer = 0f;
                                comboAttacking = true;
                            }
                            else
                            {
                                myAnimator.SetTrigger("IsAttack1");
                            }

                            // TriggerAddAttackForce pushes with attackForce during this attack.
                            attackForce = attackForce1;
                            attacking = true;
                            currentEnergy = Mathf.Clamp(currentEnergy,
                              0,
                              maxEnergy);
                            battleUIHandler.UpdatePlayerEnergy();
                        }
                    }
                    else if (attack2)
                    {
                        float energyValue = 0;
                        switch (currentClass)
                        {
                            case CHARACTERCLASS.Paladin:
                                energyValue = 16f;
                                break;
                            case CHARACTERCLASS.Archer:
                                energyValue = 20f;
                                break;
                            case CHARACTERCLASS.Mage:
                                break;
                            case CHARACTERCLASS.Assassin:
                                energyValue = 10f;
                                break;
                        }

                        // Unlike the other branches, this energy check has no mage exception. The
                        // mage never reaches it, because its Attack2 press changes element
                        // instead.
                        if (currentEnergy < energyValue)
                        {
                            battleUIHandler.NotEnoughEnergy();
                            return;
                        }
                        else
                        {
                            // During the Toil boss, a slowed non-mage's special is replaced by the
                            // Impaired popup and costs nothing.
                            if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Toil && isSlowed 
                                && currentClass != CHARACTERCLASS.Mage)
                            {
                                SpawnDecalAtPositionDirection("Impaired", new Vector3(transform.position.x, transform.position.y, 0f));
                            }
                            else
                            {
                                if (!GameDataManager.instance.isInfiniteStamina)
                                {
                                    currentEnergy -= energyValue;
                                }
                                myAnimator.SetTrigger("IsAttack2");
                                attackForce = attackForce2;
                                attacking = true;
                                currentEnergy = Mathf.Clamp(currentEnergy,
                                  0,
                                  maxEnergy);
                                battleUIHandler.UpdatePlayerEnergy();
                            }
                        }
                    }
                    else if (attack3)
                    {
                        float energyValue = 0;
                        switch (currentClass)
                        {
                            case CHARACTERCLASS.Paladin:
                                energyValue = 18f;
                                break;
                            case CHARACTERCLASS.Archer:
                                energyValue = 16f;
                                break;
                            case CHARACTERCLASS.Mage:
                                if (spellChargeAmount <= 0.5f && !attacking)
                                {
                                    energyValue = 10f;
                                }
                                break;
                            case CHARACTERCLASS.Assassin:
                                energyValue = 12f;
                                break;
                        }

                        if (currentEnergy < energyValue && currentClass != CHARACTERCLASS.Mage)
                        {
                            battleUIHandler.NotEnoughEnergy();
                            return;
                        }
                        else
                        {
                            if (!GameDataManager.instance.isInfiniteStamina)
                            {
                                currentEnergy -= energyValue;
                            }
                            myAnimator.SetTrigger("IsAttack3");
                            // The Paladin and the Archer also start a secondary animator for their
                            // third attack.
                            if (currentClass == CHARACTERCLASS.Paladin)
                            {
                                TriggerStartAnim(otherAnimators[1]);

                            }
                            else if (currentClass == CHARACTERCLASS.Archer)
                            {
                                TriggerStartAnim(otherAnimators[0]);
                            }
                            attacking = true;
                            currentEnergy = Mathf.Clamp(currentEnergy,
                              0,
                              maxEnergy);
                            battleUIHandler.UpdatePlayerEnergy();
                        }

                    }
                    else if (crouchAttack1)
                    {
                        float energyValue = 0;
                        switch (currentClass)
                        {
                            case CHARACTERCLASS.Paladin:
                                energyValue = 5f;
                                break;
                            case CHARACTERCLASS.Archer:
                                energyValue = 5f;
                                break;
                            case CHARACTERCLASS.Mage:
                                if (spellChargeAmount <= 0.5f && !attacking)
                                {
                                    energyValue = 10f;
                                }
                                break;
                            case CHARACTERCLASS.Assassin:
                                energyValue = 7f;
                                break;
                        }

                        if (currentEnergy < energyValue && currentClass != CHARACTERCLASS.Mage)
                        {
                            battleUIHandler.NotEnoughEnergy();
                            return;
                        }
                        else
                        {
                            if (!GameDataManager.instance.isInfiniteStamina)
                            {
                                currentEnergy -= energyValue;
                            }
                            myAnimator.SetTrigger("IsCrouchAttack");
                            attacking = true;
                            currentEnergy = Mathf.Clamp(currentEnergy,
                              0,
                              maxEnergy);
                            battleUIHandler.UpdatePlayerEnergy();
                        }
                    }
                    else if (crouchAttack2)
                    {
                        float energyValue = 0;
                        switch (currentClass)
                        {
                            case CHARACTERCLASS.Paladin:
                                energyValue = 15f;
                                break;
                            case CHARACTERCLASS.Archer:
                                energyValue = 25f;
                                break;
                            case CHARACTERCLASS.Mage:
                                if (spellChargeAmount <= 0.5f && !attacking)
                                {
                                    energyValue = 10f;
                                }
                                break;
                            case CHARACTERCLASS.Assassin:
                                energyValue = 18f;
                                break;
                        }

                        if (currentEnergy < energyValue && currentClass != CHARACTERCLASS.Mage)
                        {
                            battleUIHandler.NotEnoughEnergy();
                            return;
                        }
                        else
                        {
                            if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Toil && isSlowed 
                                && currentClass != CHARACTERCLASS.Mage)
                            {
                                SpawnDecalAtPositionDirection("Impaired", new Vector3(transform.position.x, transform.position.y, 0f));
                            }
                            else
                            {
                                if (!GameDataManager.instance.isInfiniteStamina)
                                {
                                    currentEnergy -= energyValue;
                                }
                                myAnimator.SetTrigger("IsCrouchAttack2");
                                attacking = true;
                                currentEnergy = Mathf.Clamp(currentEnergy,
                                  0,
                                  maxEnergy);
                                battleUIHandler.UpdatePlayerEnergy();
                            }
                            

                        }
                    }
                }
                else
                {
                    // This branch is only entered when not grounded. A mage who has already used
                    // the air cast is stopped here unless in flight.
                    if (currentClass == CHARACTERCLASS.Mage && castAirOnce && !isFlight)
                    {
                        return;
                    }

                    #region Air Attack
                    // Air version of the first attack, with the same costs except the Assassin's
                    // 7. A mage air cast sets castAirOnce, so no second air cast happens until
                    // landing, unless flying.
                    if (attack)
                    {
                        float energyValue = 0;
                        switch (currentClass)
                        {
                            case CHARACTERCLASS.Paladin:
                                energyValue = 6f;
                                break;
                            case CHARACTERCLASS.Archer:
                                energyValue = 5f;
                                break;
                            case CHARACTERCLASS.Mage:
                                if (spellChargeAmount <= 0.5f && !attacking)
                                {
                                    energyValue = 8f;
                                }
                                break;
                            case CHARACTERCLASS.Assassin:
                                energyValue = 7f;
                                break;
                        }

                        if (currentEnergy < energyValue && currentClass != CHARACTERCLASS.Mage)
                        {
                            battleUIHandler.NotEnoughEnergy();
                            return;
                        }
                        else
                        {
                            if (currentClass != CHARACTERCLASS.Mage)
                            {
                                if (!GameDataManager.instance.isInfiniteStamina)
                                {
                                    currentEnergy -= energyValue;
                                }
                            }
                            else
                            {
                                tempSpellEnergyContainer = energyValue;
                            }

                            if (currentClass == CHARACTERCLASS.Mage)
                            {
                                if (spellChargeAmount <= 0.5f)
                                {
                                    spellChargeIndex = 0;
                                    myAnimator.ResetTrigger("MinorMagic");
                                    myAnimator.SetTrigger("MinorMagic");
                                    StartStaffCharge(0);
                                }
                                else if (spellChargeAmount > 0.5f && spellChargeAmount <= 2f)
                                {
                                    spellChargeIndex = 1;
                                    myAnimator.ResetTrigger("CastMagic");
                                    myAnimator.SetTrigger("CastMagic");
                                }
                                else if (spellChargeAmount > 2f)
                                {
                                    spellChargeIndex = 2;
                                    myAnimator.ResetTrigger("CastMagic2");
                                    myAnimator.SetTrigger("CastMagic2");
                                }
                                castAirOnce = true;
                            }
                            else
                            {
                                myAnimator.SetTrigger("IsAirAttack");
                            }


                            attackForce = attackForce1;
                            attacking = true;
                            currentEnergy = Mathf.Clamp(currentEnergy,
                              0,
                              maxEnergy);
                            battleUIHandler.UpdatePlayerEnergy();
                        }
                    }
                    else if (attack2)
                    {
                        float energyValue = 0;
                        switch (currentClass)
                        {
                            case CHARACTERCLASS.Paladin:
                                energyValue = 15f;
                                break;
                            case CHARACTERCLASS.Archer:
                                energyValue = 20f;
                                break;
                            case CHARACTERCLASS.Mage:
                                break;
                            case CHARACTERCLASS.Assassin:
                                energyValue = 10f;
                                break;
                        }

                        if (currentEnergy < energyValue)
                        {
                            battleUIHandler.NotEnoughEnergy();
                            return;
                        }
                        else
                        {
                            if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Toil && isSlowed
                                && currentClass != CHARACTERCLASS.Mage)
                            {
                                SpawnDecalAtPositionDirection("Impaired", new Vector3(transform.position.x, transform.position.y, 0f));
                            }
                            else
                            {
                                if (!GameDataManager.instance.isInfiniteStamina)
                                {
                                    currentEnergy -= energyValue;
                                }
                                myAnimator.SetTrigger("IsAttack2Air");
                                // Only the Paladin's air special does extra work: it stops, drives
                                // down with an impulse of 100, and sets isDownawardsThrust so the
                                // landing plays the impact sound.
                                switch (currentClass)
                                {
                                    case CHARACTERCLASS.Paladin:
                                        ZeroVelocity();
                                        PushDown(100f);
                                        PlayRoundRobinAudio(6);
                                        PlayRoundRobinVoice(12);
                                        isDownawardsThrust = true;
                                        break;
                                    case CHARACTERCLASS.Archer:
                                        break;
                                    case CHARACTERCLASS.Mage:
                                        break;
                                }
                                attacking = true;
                                currentEnergy = Mathf.Clamp(currentEnergy,
                                  0,
                                  maxEnergy);
                                battleUIHandler.UpdatePlayerEnergy();
                            }
                            
                            
                        }


                    }
                    else if (attack3)
                    {
                        float energyValue = 0;
                        switch (currentClass)
                        {
                            case CHARACTERCLASS.Paladin:
                                energyValue = 18f;
                                break;
                            case CHARACTERCLASS.Archer:
                                energyValue = 16f;
                                break;
                            case CHARACTERCLASS.Mage:
                                if (spellChargeAmount <= 0.5f && !attacking)
                                {
                                    energyValue = 10f;
                                }
                                break;
                            case CHARACTERCLASS.Assassin:
                                energyValue = 12f;
                                break;
                        }

                        if (currentEnergy < energyValue && currentClass != CHARACTERCLASS.Mage)
                        {
                            battleUIHandler.NotEnoughEnergy();
                            return;
                        }
                        else
                        {
                            if (!GameDataManager.instance.isInfiniteStamina)
                            {
                                currentEnergy -= energyValue;
                            }
                            myAnimator.SetTrigger("IsAttack3");
                            if (currentClass == CHARACTERCLASS.Paladin)
                            {
                                TriggerStartAnim(otherAnimators[1]);

                            }
                            else if (currentClass == CHARACTERCLASS.Archer)
                            {
                                TriggerStartAnim(otherAnimators[0]);
                            }
                            attacking = true;
                            currentEnergy = Mathf.Clamp(currentEnergy,
                              0,
                              maxEnergy);
                            battleUIHandler.UpdatePlayerEnergy();
                        }

                    }
                    #endregion

                }
            }
        }
    }

    /// <summary>
    /// Regenerates energy when not running, panting, waiting to pant or fully charged: 7 per second
    /// normally and 22 per second while crouched on the ground, so 2 s of crouching restores 44.
    /// Running instead drains 2 per second on the ground. The regen particle shows only during
    /// crouch regen.
    /// </summary>
    void HandleEnergy()
    {
        if (!running)
        {
            if (currentEnergy < maxEnergy && !panting && !pantAfterAttack && !fullyCharged)
            {
                if (crouch && grounded)
                {
                    if (hasCrouched)
                    {
                        hasCrouched = false;
                        if (crouchChargeSound)
                        {
                            audioSource.PlayOneShot(crouchChargeSound, AudioManager.instance.sfxVolume);
                        }
                        // staminaIndicatorTimer limits the Stamina+ popup to once per second, even
                        // with repeated crouch presses.
                        if (staminaIndicatorTimer <= 0f)
                        {
                            SpawnDecalAtPositionDirection("Stamina+", new Vector3(transform.position.x, transform.localPosition.y, 0f));
                            staminaIndicatorTimer = 1f;
                        }
                    }
                    currentEnergy += Time.deltaTime * 22;
                    if (!staminaRegenParticle.gameObject.activeInHierarchy)
                    {
                        staminaRegenParticle.gameObject.SetActive(true);
                    }
                }
                else
                {
                    currentEnergy += Time.deltaTime * 7;
                    if (staminaRegenParticle.gameObject.activeInHierarchy)
                    {
                        staminaRegenParticle.gameObject.SetActive(false);
                    }
                }
                // While charging, the charge loop in HandlePCInputs updates the energy bar itself.
                if (!chargingSpell)
                {
                    battleUIHandler.UpdatePlayerEnergy();
                }
            }
            else
            {
                if (staminaRegenParticle.gameObject.activeInHierarchy)
                {
                    staminaRegenParticle.gameObject.SetActive(false);
                }
            }
        }

        if (running)
        {
            if (currentEnergy > 0 && grounded)
            {
                if (!GameDataManager.instance.isInfiniteStamina)
                {
                    currentEnergy -= Time.deltaTime * 2;
                }

            }
        }

    }

    /// <summary>
    /// Walk smoke plays while grounded, not crouched and moving sideways in either direction. It
    /// stops when standing still, crouched or on hold; in the air it is left in its current state.
    /// </summary>
    void HandleGroundMoveParticle()
    {
        if (isOnHold)
        {
            if (groundWalkSmokeParticle.isPlaying)
            {
                groundWalkSmokeParticle.Stop();
            }
            return;
        }
        if (grounded)
        {
            if (crouch || !grounded)
            {
                if (groundWalkSmokeParticle.isPlaying)
                {
                    groundWalkSmokeParticle.Stop();
                }
                return;
            }
            if (myRigidbody2D.velocity.x > 0 ||
               myRigidbody2D.velocity.x < 0)
            {
                if (!groundWalkSmokeParticle.isPlaying)
                {
                    groundWalkSmokeParticle.Play();
                }
            }
            else
            {
                if (groundWalkSmokeParticle.isPlaying)
                {
                    groundWalkSmokeParticle.Stop();
                }
            }
        }

    }

    /// <summary>
    /// Returns true at the first collider in groundMask, within groundRadius of any ground point,
    /// that isn't the player's own object. It also does landing work: it clears the fall and jump
    /// state and resets the air cast and double jump. On the first grounded call after being
    /// airborne it spawns landing effects and plays a class sound. hasJumped is set on every
    /// airborne call, so those effects happen once per landing even though this runs several times
    /// per frame.
    /// </summary>
    bool IsGrounded()
    {
        foreach (Transform checkPoint in groundPoints)
        {
            groundColliders = Physics2D.OverlapCircleAll(
             checkPoint.position, groundRadius, groundMask);
            foreach (Collider2D col in groundColliders)
            {
                if (col.gameObject != gameObject)
                {
                    myAnimator.ResetTrigger("IsJump");
                    if (myAnimator.GetBool("IsFalling"))
                    {
                        myAnimator.SetBool("IsFalling", false);
                    }

                    if (hasDoubleJumped)
                    {
                        hasDoubleJumped = false;
                    }
                    doubleJump = false;
                    castAirOnce = false;
                    if (hasJumped)
                    {
                        hasJumped = false;
                        // The pooled landing effect takes priority. The smoke particle is used
                        // only when no effect point is assigned.
                        if (groundFXTransform)
                        {
                            GameObject groundFX = objectPooler.GetObject("GroundFallFX");
                            groundFX.transform.position = groundFXTransform.position;
                            groundFX.SetActive(true);
                            Animator groundAnim = groundFX.GetComponent<Animator>();
                            groundAnim.ResetTrigger("Grounded");
                            groundAnim.SetTrigger("Grounded");
                        }
                        else
                        if (groundJumpSmokeParticle && !isOnHold)
                        {
                            groundJumpSmokeParticle.Play();
                        }

                        if (currentClass == CHARACTERCLASS.Paladin)
                        {
                            PlayRoundRobinAudio(2);
                        }
                        else if (currentClass == CHARACTERCLASS.Archer)
                        {
                            PlayRoundRobinAudio(4);
                        }
                        else if (currentClass == CHARACTERCLASS.Mage)
                        {
                            PlayRoundRobinAudio(12);
                        }
                        else if (currentClass == CHARACTERCLASS.Assassin)
                        {
                            PlayRoundRobinAudio(6);
                        }
                    }

                    // The Paladin's downward thrust gets its impact sound at the landing.
                    if (isDownawardsThrust)
                    {
                        isDownawardsThrust = false;
                        PlayRoundRobinAudio(7);
                    }

                    return true;
                }
            }
        }
        hasJumped = true;
        return false;
    }

    /// <summary>
    /// Same circle test as IsGrounded, but against waterMask and without side effects.
    /// </summary>
    bool IsInWater()
    {
        foreach (Transform checkPoint in groundPoints)
        {
            groundColliders = Physics2D.OverlapCircleAll(
             checkPoint.position, groundRadius, waterMask);
            foreach (Collider2D col in groundColliders)
            {
                if (col.gameObject != gameObject)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Turns by setting the x scale to 1, which flips every child, and gives the insignia objects
    /// the same scale. It refuses during an Archer roll or a shield dash, and EndAction or EndRoll
    /// applies lastFacingDirection once those end.
    /// </summary>
    void FaceRight()
    {
        if (currentClass == CHARACTERCLASS.Archer && rolling)
        {
            return;
        }
        if (shieldDashing)
        {
            return;
        }
        
        if (myTransform.localScale.x != 1f)
        {
            myTransform.localScale = new Vector3(1f, 1f, 1f);
            foreach (var insignia in mageInsignias)
            {
                insignia.transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }
        SetSpringBones(1);
        facingRight = true;
    }

    void FaceLeft()
    {
        if (currentClass == CHARACTERCLASS.Archer && rolling)
        {
            return;
        }
        if (shieldDashing)
        {
            return;
        }
        
        if (myTransform.localScale.x != -1f)
        {
            myTransform.localScale = new Vector3(-1f, 1f, 1f);
            foreach (var insignia in mageInsignias)
            {
                insignia.transform.localScale = new Vector3(-1f, 1f, 1f);
            }
        }
        SetSpringBones(-1);
        facingRight = false;
    }

    /// <summary>
    /// Advances Fire, Water, Earth, Wind and back to Fire, and shows only the matching insignia, so
    /// mageInsignias needs four entries in that order. Starting from index 0, the first press
    /// selects Water.
    /// </summary>
    void MageChangeElement()
    {
        PlayRoundRobinAudioNoPitchChange(19);
        currentElementIndex++;
        if (currentElementIndex > 3)
        {
            currentElementIndex = 0;
        }
        switch (currentElementIndex)
        {
            case 0:
                mageInsignias[0].SetActive(true);
                mageInsignias[1].SetActive(false);
                mageInsignias[2].SetActive(false);
                mageInsignias[3].SetActive(false);
                currentElement = MAGE_ELEMENTS.Fire;
                break;
            case 1:
                mageInsignias[0].SetActive(false);
                mageInsignias[1].SetActive(true);
                mageInsignias[2].SetActive(false);
                mageInsignias[3].SetActive(false);
                currentElement = MAGE_ELEMENTS.Water;
                break;
            case 2:
                mageInsignias[0].SetActive(false);
                mageInsignias[1].SetActive(false);
                mageInsignias[2].SetActive(true);
                mageInsignias[3].SetActive(false);
                currentElement = MAGE_ELEMENTS.Earth;
                break;
            case 3:
                mageInsignias[0].SetActive(false);
                mageInsignias[1].SetActive(false);
                mageInsignias[2].SetActive(false);
                mageInsignias[3].SetActive(true);
                currentElement = MAGE_ELEMENTS.Wind;
                break;
        }
    }

    /// <summary>
    /// Plays the staff effect for the tier and current element at index 15 + 4 × tier + slot, with
    /// slots Fire 0, Water 1, Earth 2 and Wind 3. For example, tier 1 Earth is index 21.
    /// </summary>
    void StartStaffCharge(int tierIndex)
    {
        if (tierIndex == 0)
        {
            if (currentElement == MAGE_ELEMENTS.Fire)
            {
                effectsParticleSystems[15].Play();
            }
            if (currentElement == MAGE_ELEMENTS.Water)
            {
                effectsParticleSystems[16].Play();
            }
            if (currentElement == MAGE_ELEMENTS.Earth)
            {
                effectsParticleSystems[17].Play();
            }
            if (currentElement == MAGE_ELEMENTS.Wind)
            {
                effectsParticleSystems[18].Play();
            }
        }
        if (tierIndex == 1)
        {
            if (currentElement == MAGE_ELEMENTS.Fire)
            {
                effectsParticleSystems[19].Play();
            }
            if (currentElement == MAGE_ELEMENTS.Water)
            {
                effectsParticleSystems[20].Play();
            }
            if (currentElement == MAGE_ELEMENTS.Earth)
            {
                effectsParticleSystems[21].Play();
            }
            if (currentElement == MAGE_ELEMENTS.Wind)
            {
                effectsParticleSystems[22].Play();
            }
        }
        if (tierIndex == 2)
        {
            if (currentElement == MAGE_ELEMENTS.Fire)
            {
                effectsParticleSystems[23].Play();
            }
            if (currentElement == MAGE_ELEMENTS.Water)
            {
                effectsParticleSystems[24].Play();
            }
            if (currentElement == MAGE_ELEMENTS.Earth)
            {
                effectsParticleSystems[25].Play();
            }
            if (currentElement == MAGE_ELEMENTS.Wind)
            {
                effectsParticleSystems[26].Play();
            }
        }
    }

    /// <summary>
    /// Stops all twelve staff effects, 15 through 26, whatever element was active.
    /// </summary>
    void StopStaffCharge()
    {
        for (int i = 15; i < 27; i++)
        {
            if (effectsParticleSystems[i].isPlaying)
            {
                effectsParticleSystems[i].Stop();
            }
        }

    }

    /// <summary>
    /// End-of-frame cleanup. For the mage, reaching Idle, Falling or Walking ends the attack and
    /// restores gravity 4 if a cast left it at 0.1. The ground jump request lasts one frame, while
    /// in flight jump stays set as long as the button is held.
    /// </summary>
    public void ResetValues()
    {
        if (currentClass == CHARACTERCLASS.Mage)
        {
            if ((myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle") ||
              myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Falling") ||
            myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Walking")))
            {
                attacking = false;
                if (myRigidbody2D.gravityScale == 0.1f)
                {
                    myRigidbody2D.gravityScale = 4f;
                }

            }
        }
        if (!isFlight)
        {
            jump = false;
        }

        // Only the Archer clears doubleJump every frame. For the other classes the request
        // persists until the player lands, and hasDoubleJumped stops it repeating in the air.
        if (currentClass == CHARACTERCLASS.Archer)
        {
            doubleJump = false;
            myAnimator.SetBool("IsDoubleJumping", false);
        }

        // Every one-shot request is cleared here each frame. An input therefore acts only in the
        // frame it arrives, and holding a button does not repeat the action. The drop-through
        // request is read by MoveCharacter in the next physics step, which clears it.
        crouchAttack1 = false;
        crouchAttack2 = false;
        attack = false;
        attack2 = false;
        attack3 = false;
        roll = false;
        shieldDash = false;
        backstep = false;
        teleport = false;
    }

    /// <summary>
    /// The falling flag follows vertical speed: off in water or when not moving down, and on when
    /// moving down in the air. Moving down while grounded leaves it unchanged, and IsGrounded
    /// clears it on contact.
    /// </summary>
    void HandleFalling()
    {
        if (inWater)
        {
            myAnimator.SetBool("IsFalling", false);
        }
        else
        if (myRigidbody2D.velocity.y >= 0f)
        {
            myAnimator.SetBool("IsFalling", false);
        }
        else
        if (!grounded)
        {
            myAnimator.SetBool("IsFalling", true);
        }
    }

    /// <summary>
    /// Pushes the transform back inside the rectangle after physics and animation have moved it.
    /// Only the out-of-range axis changes, and velocity is left as it is.
    /// </summary>
    void ClampPosition()
    {

        if (myTransform.position.x < clampMinPosition.x)
        {
            myTransform.position = new Vector3(clampMinPosition.x,
              myTransform.position.y,
              myTransform.position.z);
        }

        if (myTransform.position.x > clampMaxPosition.x)
        {
            myTransform.position = new Vector3(
              clampMaxPosition.x,
              myTransform.position.y,
              myTransform.position.z);
        }

        if (myTransform.position.y < clampMinPosition.y)
        {
            myTransform.position = new Vector3(myTransform.position.x,
              clampMinPosition.y,
              myTransform.position.z);
        }

        if (myTransform.position.y > clampMaxPosition.y)
        {
            myTransform.position = new Vector3(myTransform.position.x,
              clampMaxPosition.y,
              myTransform.position.z);
        }
    }

    /// <summary>
    /// Draws the ground circles only when there is more than one ground point.
    /// </summary>
    void OnDrawGizmos()
    {
        if (groundPoints.Length > 1)
        {
            foreach (Transform checkPoint in groundPoints)
            {
                Gizmos.DrawWireSphere(checkPoint.position, groundRadius);
            }
        }
    }

    /// <summary>
    /// Per-frame countdowns. The idle camera logic runs only in battle with no hold, phase change,
    /// charge, camera move or tutorial. There, 2 seconds without direction input switch the camera
    /// to the player, and any direction input switches it back. The other blocks end slowing, hit
    /// flashing, flight, goldification and the Assassin chain when their times run out.
    /// </summary>
    void Timers()
    {
        if (!isOnHold && !isChangingPhase && !chargingSpell && !isMovingCamera && cameraController.startBattle && !InputControlManager.instance.isInTutorial)
        {
            if (direction == 1 || direction == -1)
            {
                idleTimer = 0f;
                if (isIdle)
                {
                    isIdle = false;
                    cameraController.targetTransofrm = cameraTransformPosition;
                }
            }
            else
            if (direction == 0)
            {
                if (idleTimer < 2)
                {
                    idleTimer += Time.deltaTime;
                }
                else
                {
                    if (!isIdle)
                    {
                        isIdle = true;
                        idleTimer = 0f;
                        cameraController.targetTransofrm = myTransform;
                    }
                }
            }

        }

        if (isSlowed)
        {
            if (slowTimer > 0f)
            {
                slowTimer -= Time.deltaTime;
            }
            else
            {
                ChangePlayerTintColor(Color.white);
                isSlowed = false;
                statusEffectParticles[1].Stop();
            }
        }

        // iFrameTimer may end slightly below 0; the flash loop only checks that it is positive.
        if (iFrameTimer > 0)
        {
            iFrameTimer -= Time.deltaTime;
        }

        if (isFlight)
        {
            if (flightTimer > 0f)
            {
                flightTimer -= Time.deltaTime;
            }
            else
            {
                isFlight = false;
                mageFlightAudioSource.Stop();
            }
        }

        // Goldification counts up to goldificationDuration, 5 s by default, then shatters and
        // restores the normal materials.
        if (isGoldified)
        {
            if (goldificationTimer < goldificationDuration)
            {
                goldificationTimer += Time.deltaTime;
            }
            else
            {
                goldificationTimer = 0f;
                RemoveGoldification();
                ResetMaterials();
            }
        }

        // The 0.7 s window counts only while no attack is running, so a long chain step doesn't
        // use it up.
        if (comboAttacking && !attacking)
        {
            attackComboTimer += Time.deltaTime;
            if (attackComboTimer > 0.7f)
            {
                comboAttacking = false;
                attackComboTimer = 0f;
                comboCounter = 0;
            }
        }
        if (staminaIndicatorTimer > 0)
        {
            staminaIndicatorTimer -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Death slows time, drops the player under normal gravity with no horizontal speed, plays the
    /// death animation and retags the object Ignore. It signals EvOnPlayerDeath when an enemy was
    /// cached earlier and has a subscriber, ends any battle as lost, fades the music and plays the
    /// class's death voice.
    /// </summary>
    void Die()
    {
        isDead = true;
        timeManager.SlowDownTime(5f, 0.3f);
        myRigidbody2D.gravityScale = 4f;
        myRigidbody2D.velocity = new Vector2(0f, myRigidbody2D.velocity.y);
        myAnimator.SetBool("IsDead", true);
        transform.tag = "Ignore";
        if (groundWalkSmokeParticle)
        {
            groundWalkSmokeParticle.Stop();
        }
        if (mageChargeAudioSource)
        {
            mageChargeAudioSource.Stop();
        }
        if (enemyBase && enemyBase.EvOnPlayerDeath != null)
        {
            enemyBase.EvOnPlayerDeath();
        }
        if (FindObjectOfType<BattleManager>())
        {
            FindObjectOfType<BattleManager>().BattleEnd(false);
        }
        FindObjectOfType<BattleMusicManager>().FadeOutMusic();
        if (currentClass == CHARACTERCLASS.Paladin)
        {
            PlayRoundRobinVoice(11);
        }
        else if (currentClass == CHARACTERCLASS.Mage)
        {
            PlayRoundRobinVoice(25);
            StopStaffCharge();
        }
        else if (currentClass == CHARACTERCLASS.Assassin)
        {
            PlayRoundRobinVoice(13);
        }
        else if (currentClass == CHARACTERCLASS.Archer)
        {
            PlayRoundRobinVoice(13);
        }
    }

    /// <summary>
    /// Applies a hit: health drops by damage and is clamped to [0, maxHealth], so 30 damage at 20
    /// health leaves 0 and calls Die. Otherwise it knocks the player back by forceAmount, with x
    /// mirrored by dir, starts one second of flashing and shakes the camera. Poison ticks skip the
    /// knockback and the flinch, goldified hits skip the flash, and the second goldified hit breaks
    /// the gold early.
    /// </summary>
    public void DamagePlayer(int damage, int dir, Vector2 forceAmount, bool noVoice)
    {
        if (isDead)
        {
            return;
        }
        // Any hit restores gravity 4, ending a cast's low gravity or a teleport's zero gravity.
        if (myRigidbody2D.gravityScale != 4f)
        {
            myRigidbody2D.gravityScale = 4f;
        }
        if (isGoldified)
        {
            goldifiedHitCount++;
            if (goldifiedHitCount == 2)
            {
                goldificationTimer = 0f;
                RemoveGoldification();
            }
        }

        if (isFlight)
        {
            jump = false;
        }
        timeManager.SlowDownTime(0.1f, 0.3f);
        currentHealth -= damage;
        currentHealth = Mathf.Clamp(currentHealth,
          0,
          maxHealth);
        battleUIHandler.DamagePlayer();
        battleUIHandler.UpdatePlayerHP();
        if (currentHealth <= 0f)
        {
            Die();
        }
        else
        {
            if (!isPoisoned)
            {
                isTakingDamage = true;
                myRigidbody2D.velocity = new Vector2(0, myRigidbody2D.velocity.y);
                myRigidbody2D.AddForce(new Vector2(forceAmount.x * dir, forceAmount.y), ForceMode2D.Impulse);
            }

            if (!isGoldified)
            {
                iFrameTimer = 1f;
                StopCoroutine(CorApplyMaskedHitEffect());
                StartCoroutine(CorApplyMaskedHitEffect());
            }
            cameraShaker.WeakShake();
            if (!myAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Flinch") && !isDead && !isPoisoned)
            {
                myAnimator.SetTrigger("IsFlinch");
            }
            if (!noVoice)
            {
                if (currentClass == CHARACTERCLASS.Paladin)
                {
                    PlayRoundRobinVoice(13);
                    PlayRoundRobinVoice(14);
                }
                else if (currentClass == CHARACTERCLASS.Archer)
                {
                    PlayRoundRobinVoice(11);
                    PlayRoundRobinAudio(12);
                }
                else if (currentClass == CHARACTERCLASS.Mage)
                {
                    PlayRoundRobinVoice(27);
                    PlayRoundRobinVoice(28);
                    StopStaffCharge();
                }
                else if (currentClass == CHARACTERCLASS.Assassin)
                {
                    PlayRoundRobinVoice(11);
                    PlayRoundRobinVoice(12);
                }
            }
        }
    }

    /// <summary>
    /// Adds amount to health and refreshes the UI; the mage also plays a heal sound.
    /// </summary>
    public void HealPlayer(float amount)
    {
        if (currentClass == CHARACTERCLASS.Mage)
        {
            PlayRoundRobinAudioNoPitchChange(9);
        }
        currentHealth += amount;
        battleUIHandler.UpdatePlayerHP();
    }

    /// <summary>
    /// Places a pooled object, chosen by name such as Impaired or Stamina+, at pos and activates
    /// it.
    /// </summary>
    public void SpawnDecalAtPositionDirection(string decalName, Vector3 pos)
    {
        GameObject damageTextObj = objectPooler.GetObject(decalName);
        damageTextObj.transform.position = pos;
        damageTextObj.SetActive(true);
    }

    /// <summary>
    /// Alternates the flash material and the normal one every 0.1 s while iFrameTimer is positive,
    /// so one second of flashing gives about five flashes.
    /// </summary>
    IEnumerator CorApplyMaskedHitEffect()
    {
        while (iFrameTimer > 0)
        {
            SetAllMaterials(flashEffectMaterial);
            yield return new WaitForSeconds(0.1f);
            ResetMaterials();
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Objects tagged Ignore or Effect keep their own material.
    /// </summary>
    void SetSpriteRenderersMaterial(Material mat)
    {
        foreach (SpriteRenderer sr in bodyPartSpriteRendererList)
        {
            if (sr.tag == "Ignore" || sr.tag == "Effect")
            {
                continue;
            }

            sr.material = mat;
        }
    }

    void SetSpriteMeshInstancesMaterial(Material mat)
    {
        foreach (SpriteMeshInstance smi in spriteMeshInstanceRenderers)
        {
            if (smi.tag == "Ignore" || smi.tag == "Effect")
            {
                continue;
            }
            smi.sharedMaterial = mat;
        }
    }

    /// <summary>
    /// Sets a particle system's start color from the colors table by index.
    /// </summary>
    void SetParticleSystemColor(ParticleSystem p, int value)
    {
        p.startColor = colors[value];
    }

    /// <summary>
    /// EntityRenderer takes one material for the whole body. Without it, every mesh instance and
    /// sprite renderer is changed.
    /// </summary>
    void SetAllMaterials(Material mat)
    {
        if (isUsingEntityRenderer)
        {
            entityRenderer.Material = mat;
        }
        else
        {
            if (isUsingSpriteMeshInstance)
            {
                SetSpriteMeshInstancesMaterial(mat);
            }
            SetSpriteRenderersMaterial(mat);
        }
    }

    void ResetMaterials()
    {
        if (isUsingEntityRenderer)
        {
            entityRenderer.Material = defaultSpriteMaterial;
        }
        else
        {
            if (isUsingSpriteMeshInstance)
            {
                SetSpriteMeshInstancesMaterial(defaultSpriteMaterial);
            }
            SetSpriteRenderersMaterial(defaultSpriteMaterial);
        }
    }

    /// <summary>
    /// Turns the magic circle animation on or off for the current element only.
    /// </summary>
    void ToggleMagicCircle(bool state)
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

    void TriggerStartAnim(Animator customAnim)
    {
        customAnim.SetTrigger("StartAnim");
    }

    /// <summary>
    /// Plays one, two or three circle effects 0.1 s apart for tiers 0, 1 and 2. Fire uses effects 0
    /// to 2, Water 4 to 6, Wind 7 to 9 and Earth 10 to 12.
    /// </summary>
    IEnumerator CorPlayCastingCircle(int value)
    {
        if (currentElement == MAGE_ELEMENTS.Fire)
        {
            switch (value)
            {
                case 0:
                    PlayParticleEffect(0);
                    break;
                case 1:
                    PlayParticleEffect(0);
                    yield return new WaitForSeconds(0.1f);
                    PlayParticleEffect(1);
                    break;
                case 2:
                    PlayParticleEffect(0);
                    yield return new WaitForSeconds(0.1f);
                    PlayParticleEffect(1);
                    yield return new WaitForSeconds(0.1f);
                    PlayParticleEffect(2);
                    break;
            }
        }
        else if (currentElement == MAGE_ELEMENTS.Water)
        {
            switch (value)
            {
                case 0:
                    PlayParticleEffect(4);
                    break;
                case 1:
                    PlayParticleEffect(4);
                    yield return new WaitForSeconds(0.1f);
                    PlayParticleEffect(5);
                    break;
                case 2:
                    PlayParticleEffect(4);
                    yield return new WaitForSeconds(0.1f);
                    PlayParticleEffect(5);
                    yield return new WaitForSeconds(0.1f);
                    PlayParticleEffect(6);
                    break;
            }
        }
        else if (currentElement == MAGE_ELEMENTS.Wind)
        {
            switch (value)
            {
                case 0:
                    PlayParticleEffect(7);
                    break;
                case 1:
                    PlayParticleEffect(7);
                    yield return new WaitForSeconds(0.1f);
                    PlayParticleEffect(8);
                    break;
                case 2:
                    PlayParticleEffect(7);
                    yield return new WaitForSeconds(0.1f);
                    PlayParticleEffect(8);
                    yield return new WaitForSeconds(0.1f);
                    PlayParticleEffect(9);
                    break;
            }
        }
        else if (currentElement == MAGE_ELEMENTS.Earth)
        {
            switch (value)
            {
                case 0:
                    PlayParticleEffect(10);
                    break;
                case 1:
                    PlayParticleEffect(10);
                    yield return new WaitForSeconds(0.1f);
                    PlayParticleEffect(11);
                    break;
                case 2:
                    PlayParticleEffect(10);
                    yield return new WaitForSeconds(0.1f);
                    PlayParticleEffect(11);
                    yield return new WaitForSeconds(0.1f);
                    PlayParticleEffect(12);
                    break;
            }
        }
        yield return null;
    }

    /// <summary>
    /// Takes a pooled explosion and moves it to the enemy's x, or to the player's x when there is
    /// no enemy, keeping its own y and z. The first EnemyBase found is cached for later spells.
    /// </summary>
    void MageExplosion()
    {
        if (enemyBase == null)
        {
            enemyBase = FindObjectOfType<EnemyBase>();
        }
        GameObject attackColObj = objectPooler.GetObject("Explosion");
        if (enemyBase)
        {
            attackColObj.transform.position = new Vector3(enemyBase.transform.position.x, attackColObj.transform.position.y, attackColObj.transform.position.z);
        }
        else
        {
            attackColObj.transform.position = new Vector3(transform.position.x, attackColObj.transform.position.y, attackColObj.transform.position.z);
        }

        AttackCollider attCol = attackColObj.GetComponentInChildren<AttackCollider>(true);
        attCol.gameObject.SetActive(true);
        attackColObj.SetActive(true);
    }

    /// <summary>
    /// Fires an animator trigger after a delay.
    /// </summary>
    IEnumerator CorDelayAnimationTrigger(Animator anim, string triggerName, float delayDuration)
    {
        yield return new WaitForSeconds(delayDuration);

        anim.SetTrigger(triggerName);
    }

    /// <summary>
    /// Ends the backstep slide after its delay and allows the next backstep.
    /// </summary>
    IEnumerator CorZeroVelocityOnDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        ZeroVelocity();
        finishedBackStepping = true;
    }

    /// <summary>
    /// Points the camera at target after delay for duration, then back to the player's camera
    /// target unless a phase change is running. isMovingCamera pauses the idle camera logic in
    /// Timers meanwhile. When a BattleManager exists it first waits one frame.
    /// </summary>
    IEnumerator CorChangeCameraTargetWithDuration(float delay, Transform target, float duration)
    {
        if (battleManager)
        {
            yield return null;
        }
        isMovingCamera = true;
        yield return new WaitForSeconds(delay);
        cameraController.targetTransofrm = target;
        yield return new WaitForSeconds(duration);
        if (!isChangingPhase)
        {
            cameraController.targetTransofrm = cameraTransformPosition;
        }
        isMovingCamera = false;
    }

    /// <summary>
    /// Charges the cost held back when the cast started, then clamps energy and refreshes the bar.
    /// </summary>
    void ApplyMagicTempEnergyDecrease()
    {
        if (!GameDataManager.instance.isInfiniteStamina)
        {
            currentEnergy -= tempSpellEnergyContainer;
        }

        currentEnergy = Mathf.Clamp(currentEnergy, 0, maxEnergy);
        battleUIHandler.UpdatePlayerEnergy();
    }

    /// <summary>
    /// Spawns the geyser visual and its hitbox from projectileNames[1] and [2] at the enemy's x, or
    /// the player's x. It fires the Geyser trigger on the hitbox's animator 0.3 s later.
    /// </summary>
    void IceGeyser()
    {
        if (enemyBase == null)
        {
            enemyBase = FindObjectOfType<EnemyBase>();
        }

        GameObject geyserObj = objectPooler.GetObject(projectileNames[1]);
        GameObject attackColObj = objectPooler.GetObject(projectileNames[2]);

        if (enemyBase)
        {
            geyserObj.transform.position = new Vector3(enemyBase.transform.position.x, geyserObj.transform.position.y, geyserObj.transform.position.z);
            attackColObj.transform.position = new Vector3(enemyBase.transform.position.x, attackColObj.transform.position.y, attackColObj.transform.position.z);
        }
        else
        {
            geyserObj.transform.position = new Vector3(transform.position.x, geyserObj.transform.position.y, geyserObj.transform.position.z);
            attackColObj.transform.position = new Vector3(transform.position.x, attackColObj.transform.position.y, attackColObj.transform.position.z);
        }

        geyserObj.SetActive(true);
        attackColObj.SetActive(true);

        StartCoroutine(CorDelayAnimationTrigger(attackColObj.GetComponent<Animator>(), "Geyser", 0.3f));
    }

    /// <summary>
    /// Holds the player, stops movement and any mage charge, and subscribes to the dialogue's end.
    /// Control returns 1.5 s after the dialogue ends, when the handler also unsubscribes, so it
    /// runs once per dialogue.
    /// </summary>
    void PlayDialogue(int dialogueIndex)
    {
        isOnHold = true;
        StopPlayerMovement();
        DialogueManager.instance.EvOnEndDialogue += OnEndDialogue;
        DialogueManager.instance.StartDialogue(dialogueIndex);
    }

    void OnEndDialogue()
    {
        StartCoroutine(CorOnEndDialogue());
    }

    IEnumerator CorOnEndDialogue()
    {
        yield return new WaitForSeconds(1.5f);
        isOnHold = false;
        DialogueManager.instance.EvOnEndDialogue -= OnEndDialogue;
    }

    /// <summary>
    /// Clears direction and horizontal speed. For the mage it also cancels the charge along with
    /// its sound, circle and staff effects.
    /// </summary>
    public void StopPlayerMovement()
    {
        MoveOnInput("default");
        myRigidbody2D.velocity = new Vector2(0, myRigidbody2D.velocity.y);
        myAnimator.SetBool("IsWalking", false);
        if (currentClass == CHARACTERCLASS.Mage)
        {
            myAnimator.SetBool("ChargingSpell", false);
            chargingSpell = false;
            ToggleMagicCircle(false);
            fullyCharged = false;
            mageChargeAudioSource.Stop();
            doOncePlayChargingSound = false;
            doOncePlaySpellPing2 = false;
            StopStaffCharge();
        }
    }

    /// <summary>
    /// Scales the base stats by the game's multipliers and refills health: base health 100 with
    /// multiplier 1.5 gives 150, and base damage 10 with 1.25 gives 12 after truncation. Calling it
    /// mid-battle therefore also heals fully.
    /// </summary>
    public void AdjustPlayerStats()
    {
        float value = defaultMaxHealth * GameDataManager.instance.playerHPMultiplier;
        maxHealth = value;
        currentHealth = maxHealth;
        minDamage = (int)(defaultMinDamage * GameDataManager.instance.playerDmgMultiplier);
        maxDamage = (int)(defaultMaxDamage * GameDataManager.instance.playerDmgMultiplier);
        battleUIHandler.UpdatePlayerHP();
    }

    #region Player Animations
    public void PlayParticleEffect(int value)
    {
        effectsParticleSystems[value].Play();
    }

    public void StopParticleEffect(int value)
    {
        effectsParticleSystems[value].Stop();
    }

    public void PlayCastingCircle(int value)
    {
        StartCoroutine(CorPlayCastingCircle(value));
    }

    /// <summary>
    /// Casts the spell chosen by spellChargeIndex and currentElement. Fire gives a burst, a
    /// projectile or an explosion; Water a bubble shot, effect 14 or an ice geyser; Wind a
    /// projectile, 5 s of flight or a wind beam; Earth a spike (only on the ground), a rock shield,
    /// or a rock dropped 40 units above the target. Only the minor tiers charge the held cost, and
    /// the charge is reset at the end.
    /// </summary>
    public void CastMageSpell()
    {
        //value 0 = min, 1 = med, 2 = max
        if (currentElement == MAGE_ELEMENTS.Fire)
        {
            switch (spellChargeIndex)
            {
                case 0:
                    PlayRoundRobinAudio(3);
                    ApplyMagicTempEnergyDecrease();
                    PlayParticleEffect(3);

                    break;
                case 1:
                    PlayRoundRobinAudio(4);
                    ShootProjectile(0);
                    break;
                case 2:
                    PlayRoundRobinAudio(5);
                    MageExplosion();
                    break;
            }
        }
        else if (currentElement == MAGE_ELEMENTS.Water)
        {
            switch (spellChargeIndex)
            {
                case 0:
                    PlayRoundRobinAudio(7);
                    ApplyMagicTempEnergyDecrease();
                    ShootProjectile(0, "Bubble Shot");
                    break;
                case 1:
                    PlayRoundRobinAudio(8);
                    PlayParticleEffect(14);
                    break;
                case 2:
                    PlayRoundRobinAudio(10);
                    IceGeyser();
                    break;
            }
        }
        else if (currentElement == MAGE_ELEMENTS.Wind)
        {
            switch (spellChargeIndex)
            {
                case 0:
                    PlayRoundRobinAudio(20);
                    ApplyMagicTempEnergyDecrease();
                    ShootProjectile(0, "Wind Projectile");
                    break;
                case 1:
                    PlayRoundRobinAudio(21);
                    // 999 is past the end of projectilePositions, so the object spawns at the
                    // player's position.
                    SpawnObjectAtProjectilePosition(999, "Flight", false);
                    flightTimer = 5f;
                    isFlight = true;
                    mageFlightAudioSource.volume = AudioManager.instance.sfxVolume;
                    mageFlightAudioSource.Play();
                    break;
                case 2:
                    PlayRoundRobinAudio(23);
                    SpawnObjectAtProjectilePosition(0, "Wind Beam", true);
                    break;
            }
        }
        else if (currentElement == MAGE_ELEMENTS.Earth)
        {
            switch (spellChargeIndex)
            {
                case 0:
                    if (grounded)
                    {
                        PlayRoundRobinAudio(14);
                        ApplyMagicTempEnergyDecrease();
                        SpawnObjectAtProjectilePosition(1, "Earth Spike", true);
                    }

                    break;
                case 1:
                    PlayRoundRobinAudio(15);
                    SpawnObjectAtProjectilePosition(999, "Rock Shield", false);
                    break;
                case 2:
                    if (enemyBase == null)
                    {
                        enemyBase = FindObjectOfType<EnemyBase>();
                    }
                    PlayRoundRobinAudio(16);
                    if (enemyBase)
                    {
                        SpawnProjectileAtPosition("Rock Drop", new Vector3(enemyBase.transform.position.x, enemyBase.transform.position.y + 40f, enemyBase.transform.position.z));
                    }
                    else
                    {
                        SpawnProjectileAtPosition("Rock Drop", new Vector3(transform.position.x, transform.position.y + 40f, transform.position.z));
                    }

                    break;
            }
        }

        spellChargeAmount = 0f;
    }

    /// <summary>
    /// Moves the transform directly by amount in the facing direction, without physics.
    /// ClampPosition keeps the result inside the bounds in LateUpdate.
    /// </summary>
    public void TeleportForward(float amount)
    {
        if (facingRight)
        {
            myTransform.position = new Vector3(myTransform.position.x + amount,
              myTransform.position.y, myTransform.position.z);
        }
        else
        {
            myTransform.position = new Vector3(myTransform.position.x + (-amount),
              myTransform.position.y, myTransform.position.z);
        }
    }

    /// <summary>
    /// Debug summary, with health and energy clamped to their ranges for display.
    /// </summary>
    public string GetStats()
    {
        return "Health: " + Mathf.Clamp(currentHealth, 0f, maxHealth) + " / " + maxHealth + "\n" +
          "Energy: " + (int)Mathf.Clamp(currentEnergy, 0f, maxEnergy) + " / " + maxEnergy +
          "\nattacking: " + attacking + ", PantAfterAttack: " + pantAfterAttack +
          "\nVelocity: " + myRigidbody2D.velocity;
    }

    /// <summary>
    /// Clears a leftover backstep when the idle state starts.
    /// </summary>
    public void StartIdle()
    {
        if (backstepping)
        {
            backstepping = false;
        }
    }

    public void StartAction()
    {
    }

    /// <summary>
    /// Finishes the current action, first restoring the facing from the last direction input. If an
    /// attack was running, it ends it, cancels a mage charge, disables every hitbox and may start
    /// panting, then stops. Otherwise it ends panting, a shield dash, or a backstep with gravity
    /// restored.
    /// </summary>
    public void EndAction()
    {
        runShoot = false;
        if (facingRight)
        {
            if (lastFacingDirection == -1)
            {
                FaceLeft();
            }
        }
        else
        {
            if (lastFacingDirection == 1)
            {
                FaceRight();
            }
        }
        if (attacking && !panting)
        {
            attacking = false;
            if (currentClass == CHARACTERCLASS.Mage)
            {
                StopMageCharge();
            }
            if (attackColliders.Length > 0)
            {
                foreach (GameObject col in attackColliders)
                {
                    if (col.activeInHierarchy)
                    {
                        col.SetActive(false);
                    }
                }
            }
            // Panting here stops regen, movement and attacks until the next EndAction ends it.
            if (pantAfterAttack)
            {
                pantAfterAttack = false;
                panting = true;
                myAnimator.SetBool("IsPanting", true);
            }
            return;
        }

        if (panting)
        {
            panting = false;
            myAnimator.SetBool("IsPanting", false);
            // Leaves at least 1 energy after panting, so a player who ran dry can act again.
            if (currentEnergy <= 0)
            {
                currentEnergy = 1f;
            }
        }

        if (shieldDashing)
        {
            shieldDashing = false;
        }

        if (backstepping)
        {
            backstepping = false;
            SetGravity(4f);
        }

    }

    /// <summary>
    /// Fully cancels a mage charge or cast: it restores gravity 4 from 0.1, clears the cast
    /// triggers, turns off the circle and staff effects, and zeroes the charge.
    /// </summary>
    void StopMageCharge()
    {
        if (myRigidbody2D.gravityScale == 0.1f)
        {
            myRigidbody2D.gravityScale = 4f;
        }

        StopStaffCharge();
        attacking = false;
        myAnimator.ResetTrigger("MinorMagic");
        myAnimator.ResetTrigger("CastMagic");
        myAnimator.ResetTrigger("CastMagic2");
        myAnimator.SetBool("ChargingSpell", false);
        if (myAnimator.GetBool("HasFinishedCharging") == false)
        {
            myAnimator.SetBool("HasFinishedCharging", true);
        }
        myAnimator.ResetTrigger("StartCharging");
        ToggleMagicCircle(false);
        StopStaffCharge();

        spellChargeAmount = 0f;
        chargingSpell = false;
        mageChargeAudioSource.Stop();
        doOncePlayChargingSound = false;
    }

    /// <summary>
    /// A flinch cancels the mage's charge and the Assassin's backstep.
    /// </summary>
    public void StartFlinch()
    {

        if (currentClass == CHARACTERCLASS.Mage)
        {
            StopMageCharge();
        }

        if (currentClass == CHARACTERCLASS.Assassin)
        {
            backstepping = false;
        }
    }

    /// <summary>
    /// Ends the hurt state, so HandlePCInputs runs again from the next Update.
    /// </summary>
    public void EndFlinch()
    {
        isTakingDamage = false;
        myAnimator.SetBool("IsFlinch", false);
    }

    public void EndJump()
    {
        myAnimator.SetBool("JumpAnim", false);
    }

    /// <summary>
    /// Ends a roll, shield dash, teleport or backstep. When GameDataManager's selected character is
    /// the mage, gravity returns to 4. If the button is still held, the staff effect for the
    /// current charge restarts: tier 0 up to 0.5, tier 1 below 2 and tier 2 above 2.
    /// </summary>
    public void EndRoll()
    {
        rolling = false;
        cantGetRollDamaged = false;
        if (facingRight)
        {
            if (lastFacingDirection == -1)
            {
                FaceLeft();
            }
        }
        else
        {
            if (lastFacingDirection == 1)
            {
                FaceRight();
            }
        }
        if (currentClass == CHARACTERCLASS.Paladin)
        {
            shieldDashing = false;
        }
        if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Mage)
        {
            SetGravity(4f);
            myAnimator.SetBool("FinishedTeleporting", true);
            isTeleporting = false;
            if (chargingSpell)
            {
                if (spellChargeAmount <= 0.5f)
                {
                    StartStaffCharge(0);
                }
                else
                if (spellChargeAmount > 0.5f && spellChargeAmount < 2f)
                {
                    StartStaffCharge(1);
                }
                else if (spellChargeAmount > 2f)
                {
                    StartStaffCharge(2);
                }
            }

        }

        if (backstepping)
        {
            backstepping = false;
            SetGravity(4f);
        }
    }

    /// <summary>
    /// Crouching stops the body, cancels a mage charge and ends a backstep.
    /// </summary>
    public void StartCrouch()
    {
        ZeroVelocity();
        if (currentClass == CHARACTERCLASS.Mage)
        {
            StopMageCharge();
        }
        if (backstepping)
        {
            backstepping = false;
        }
    }

    /// <summary>
    /// Clears roll invulnerability 0.3 s after it starts.
    /// </summary>
    IEnumerator CorEndRollAfterDelay()
    {
        yield return new WaitForSeconds(0.3f);
        cantGetRollDamaged = false;
    }

    /// <summary>
    /// Marks the mage's charge as unfinished in the animator.
    /// </summary>
    public void OnEnterCustomBehaviour()
    {
        if (currentClass == CHARACTERCLASS.Mage)
        {
            myAnimator.SetBool("HasFinishedCharging", false);
        }
    }

    /// <summary>
    /// Fires the pooled projectile named projectileNames[i] from projectilePositions[i], so the two
    /// arrays must line up by index.
    /// </summary>
    public void ShootProjectile(int projectilePosIndex)
    {
        GameObject ammoClone = objectPooler.GetObject(projectileNames[projectilePosIndex]);
        ammoClone.transform.position = projectilePositions[projectilePosIndex].position;
        PlayerProjectile pap = ammoClone.GetComponent<PlayerProjectile>();
        pap.InitializeProjectile(new Vector2(GetDirection(), 0f));
        ammoClone.SetActive(true);
    }

    /// <summary>
    /// Same as the overload above, but with the pool key given directly.
    /// </summary>
    public void ShootProjectile(int projectilePosIndex, string projectileName)
    {
        GameObject ammoClone = objectPooler.GetObject(projectileName);
        ammoClone.transform.position = projectilePositions[projectilePosIndex].position;
        PlayerProjectile pap = ammoClone.GetComponent<PlayerProjectile>();
        pap.InitializeProjectile(new Vector2(GetDirection(), 0f));
        ammoClone.SetActive(true);
    }

    /// <summary>
    /// Spawns a pooled projectile at a world position, such as above an enemy, aimed in the facing
    /// direction.
    /// </summary>
    public void SpawnProjectileAtPosition(string objectName, Vector3 position)
    {
        GameObject ammoClone = objectPooler.GetObject(objectName);
        ammoClone.transform.position = position;
        PlayerProjectile pap = ammoClone.GetComponent<PlayerProjectile>();
        pap.InitializeProjectile(new Vector2(GetDirection(), 0f));
        ammoClone.SetActive(true);
    }

    /// <summary>
    /// An index past the end of projectilePositions spawns at the player. With useDirection, a
    /// PlayerProjectile gets the facing direction; other objects are flipped by x scale, and facing
    /// right resets the scale to one.
    /// </summary>
    public void SpawnObjectAtProjectilePosition(int projectilePosIndex, string objectName, bool useDirection)
    {
        GameObject objectClone = objectPooler.GetObject(objectName);
        if (projectilePosIndex >= projectilePositions.Length)
        {
            objectClone.transform.position = transform.position;
        }
        else
        {
            objectClone.transform.position = projectilePositions[projectilePosIndex].position;
        }
        if (useDirection)
        {
            PlayerProjectile pap = objectClone.GetComponent<PlayerProjectile>();
            if (pap)
            {
                pap.InitializeProjectile(new Vector2(GetDirection(), 0f));
            }
            else
            {
                if (facingRight)
                {
                    objectClone.transform.localScale = Vector3.one;
                }
                else
                {
                    objectClone.transform.localScale = new Vector3(-Mathf.Abs(objectClone.transform.localScale.x), objectClone.transform.localScale.y, objectClone.transform.localScale.z);
                }
            }
        }


        if (!objectClone.activeInHierarchy)
        {
            objectClone.SetActive(true);
        }

    }

    /// <summary>
    /// Volley patterns by index, each with a spawn point, force and gravity scale: 0 is one flat
    /// shot, 1 three rising shots, and 2 three near-vertical shots with forces between (9, 44) and
    /// (11, 45). Index 3 is a fast flat shot, and 4 and 5 are downward shots. Unknown indices fire
    /// nothing.
    /// </summary>
    public void ShootArrow(int index)
    {
        if (index == 0)
        {
            FireArrow(projectilePositions[0], new Vector2(35, 3), false, Vector2.zero, 2);
        }
        else if (index == 1)
        {
            FireArrow(projectilePositions[2], new Vector2(38, 13), false, Vector2.zero, 5);
            FireArrow(projectilePositions[2], new Vector2(40, 14), false, Vector2.zero, 5);
            FireArrow(projectilePositions[2], new Vector2(44, 15), false, Vector2.zero, 5);
        }
        else if (index == 2)
        {
            FireArrow(projectilePositions[4], new Vector2(9, 44), true, new Vector2(11, 45), 5);
            FireArrow(projectilePositions[4], new Vector2(9, 44), true, new Vector2(11, 45), 5);
            FireArrow(projectilePositions[4], new Vector2(9, 44), true, new Vector2(11, 45), 5);
        }
        else if (index == 3)
        {
            FireArrow(projectilePositions[3], new Vector2(40, 0), false, Vector2.zero, 2);
        }
        else if (index == 4)
        {
            FireArrow(projectilePositions[1], new Vector2(45, -18), false, Vector2.zero, 3);
        }
        else if (index == 5)
        {
            FireArrow(projectilePositions[5], new Vector2(45, -13), false, Vector2.zero, 3);
            FireArrow(projectilePositions[5], new Vector2(45, -21), false, Vector2.zero, 3);
            FireArrow(projectilePositions[5], new Vector2(45, -29), false, Vector2.zero, 3);
        }
    }

    /// <summary>
    /// Arrow setup runs in order (force, gravity, then direction) before the object is activated.
    /// </summary>
    void FireArrow(Transform pos, Vector2 projForce, bool isRandBetTwoVectors, Vector2 maxForce, float gravityScale)
    {
        GameObject ammoClone = objectPooler.GetObject("Archer_Arrow");
        ammoClone.transform.position = pos.position;
        PlayerProjectile pap = ammoClone.GetComponent<PlayerProjectile>();
        pap.InitializeForce(projForce, isRandBetTwoVectors, maxForce);
        pap.InitializeGravity(gravityScale);
        pap.InitializeProjectile(new Vector2(GetDirection(), 0f));
        ammoClone.SetActive(true);
    }

    /// <summary>
    /// Only the Archer has a projectile name here. Other classes log an error and fire nothing.
    /// </summary>
    public void ShootForwardProjectile(int projectilePosIndex)
    {
        string projName = string.Empty;
        if (currentClass == CHARACTERCLASS.Archer)
        {
            projName = "Archer_Arrow";
        }
        if (projName == string.Empty)
        {
            Debug.LogError("Unassigned projectile name");
            return;
        }
        GameObject ammoClone = objectPooler.GetObject(projName);
        ammoClone.transform.position = projectilePositions[projectilePosIndex].position;
        PlayerProjectile pap = ammoClone.GetComponent<PlayerProjectile>();
        pap.InitializeProjectile(new Vector2(GetDirection(), 0f));
        ammoClone.SetActive(true);
    }

    public void ShootDownwardProjectile(int projectilePosIndex)
    {
        string projName = string.Empty;
        if (currentClass == CHARACTERCLASS.Archer)
        {
            projName = "Archer_Arrow_Downward";
        }
        if (projName == string.Empty)
        {
            Debug.LogError("Unassigned projectile name");
            return;
        }
        GameObject ammoClone = objectPooler.GetObject(projName);
        ammoClone.transform.position = projectilePositions[projectilePosIndex].position;
        PlayerProjectile pap = ammoClone.GetComponent<PlayerProjectile>();
        pap.InitializeProjectile(new Vector2(GetDirection(), 0f));
        ammoClone.SetActive(true);
    }

    /// <summary>
    /// Spawns three upward arrows at the same point, each set up the same way.
    /// </summary>
    public void ShootUpwardProjectile(int projectilePosIndex)
    {
        string projName = string.Empty;
        if (currentClass == CHARACTERCLASS.Archer)
        {
            projName = "Archer_Arrow_Upward";
        }
        if (projName == string.Empty)
        {
            Debug.LogError("Unassigned projectile name");
            return;
        }
        for (int i = 0; i < 3; i++)
        {
            GameObject ammoClone = objectPooler.GetObject(projName);
            ammoClone.transform.position = projectilePositions[projectilePosIndex].position;
            PlayerProjectile pap = ammoClone.GetComponent<PlayerProjectile>();
            pap.InitializeProjectile(new Vector2(GetDirection(), 0f));
            ammoClone.SetActive(true);
        }

    }

    public void EnableAttackColliderObject(int value)
    {
        attackColliders[value].SetActive(true);
    }

    public void DisableAttackColliderObject(int value)
    {
        attackColliders[value].SetActive(false);
    }

    /// <summary>
    /// Detaching leaves the hitbox in place in the world while the body moves on.
    /// ReParentAttackCollider restores its parent and local position.
    /// </summary>
    public void UnParentAttackCollider(int value)
    {
        attackColliders[value].transform.parent = null;
    }

    public void ReParentAttackCollider(int value)
    {
        attackColliders[value].transform.parent = attackColliderOriginalParents[value];
        attackColliders[value].transform.localPosition = attackColliderOriginalPositions[value];
    }

    /// <summary>
    /// Matches the emitter's facing to the player, using the opposite sign for emitter 0, then
    /// emits one particle.
    /// </summary>
    public void TriggerAttackParticle(int index)
    {
        if (index == 0)
        {
            if (facingRight)
            {
                attackParticleEmmiters[index].transform.localScale = new Vector3(-1f, 1f, 1f);
            }
            else
            {
                attackParticleEmmiters[index].transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }
        else
        {
            if (facingRight)
            {
                attackParticleEmmiters[index].transform.localScale = new Vector3(1f, 1f, 1f);
            }
            else
            {
                attackParticleEmmiters[index].transform.localScale = new Vector3(-1f, 1f, 1f);
            }
        }
        attackParticleEmmiters[index].Emit(1);
    }

    /// <summary>
    /// Skipped for empty clip slots and while on hold. Plays through AudioManager's shared source
    /// at sfx volume.
    /// </summary>
    public void PlayOneShotAudio(int audioIndex)
    {
        if (audioClips[audioIndex] == null || isOnHold)
        {
            return;
        }
        AudioManager.instance.sfxSource.PlayOneShot(audioClips[audioIndex], AudioManager.instance.sfxVolume);
    }

    /// <summary>
    /// Random pitch on the player's own audio source, at sfx volume.
    /// </summary>
    public void PlayRoundRobinAudio(int audioIndex)
    {
        RoundRobinAudio(audioIndex, true, false);
    }

    public void PlayRoundRobinAudioNoPitchChange(int audioIndex)
    {
        RoundRobinAudio(audioIndex, false, false);
    }

    public void PlayRoundRobinVoice(int audioIndex)
    {
        RoundRobinAudio(audioIndex, false, true);
    }

    /// <summary>
    /// Random.Range(0, 9) yields 0 to 8, and the voice plays only on 0, 2 or 6, a chance of three
    /// in nine.
    /// </summary>
    public void PlayRoundRobinVoiceRNG(int audioIndex)
    {
        int RNGVoice = UnityEngine.Random.Range(0, 9);
        if (RNGVoice == 1 || RNGVoice == 3 || RNGVoice == 7 || RNGVoice == 9
          || RNGVoice == 5 || RNGVoice == 8 || RNGVoice == 4)
        {
            return;
        }
        else
        {
            RoundRobinAudio(audioIndex, false, true);
        }
    }

    /// <summary>
    /// Returns early when there is no AudioSource, or when on hold in game mode 0, because
    /// &amp;&amp; binds before ||. It picks a random clip when the entry holds more than one. With
    /// pitch variation it plays on the player's source at a pitch of 0.8 to 1.2, which stays set on
    /// that source; otherwise it plays on AudioManager's shared source. Voices use voice volume.
    /// </summary>
    void RoundRobinAudio(int audioIndex, bool usePitch, bool isVoice)
    {
        if (audioSource == null || isOnHold && (int)GameDataManager.instance.currentGameMode == 0)
        {
            return;
        }
        int roundRobinIndexer = 0;
        if (roundRobinAudioClips[audioIndex].audioClips.Length > 1)
        {
            roundRobinIndexer = UnityEngine.Random.Range(0, roundRobinAudioClips[audioIndex].audioClips.Length);
        }
        if (usePitch)
        {
            audioSource.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
            if (!isVoice)
            {
                audioSource.PlayOneShot(roundRobinAudioClips[audioIndex].audioClips[roundRobinIndexer], AudioManager.instance.sfxVolume);
            }
            else
            {
                audioSource.PlayOneShot(roundRobinAudioClips[audioIndex].audioClips[roundRobinIndexer], AudioManager.instance.voiceVolume);
            }
        }
        else
        {
            if (!isVoice)
            {
                AudioManager.instance.sfxSource.PlayOneShot(roundRobinAudioClips[audioIndex].audioClips[roundRobinIndexer], AudioManager.instance.sfxVolume);
            }
            else
            {
                AudioManager.instance.sfxSource.PlayOneShot(roundRobinAudioClips[audioIndex].audioClips[roundRobinIndexer], AudioManager.instance.voiceVolume);
            }
        }
    }

    /// <summary>
    /// percentage is a whole-number percent: 40 with moveSpeed 5 takes off 5 × 0.4 = 2, so
    /// slowedMoveSpeed is 3. A new call replaces the timer and speed rather than stacking. The
    /// frost particle needs the status-effect flag and particle slot 1.
    /// </summary>
    public void SlowPlayer(float duration, float percentage, Color colorToChange, bool isFrostEffect)
    {
        percentage /= 100;
        percentage = moveSpeed * percentage;
        slowedMoveSpeed = moveSpeed - percentage;
        ChangePlayerTintColor(colorToChange);

        slowTimer = duration;
        if (isFrostEffect && affectedByStatusEffects && statusEffectParticles[1])
        {
            statusEffectParticles[1].Play();
        }
        isSlowed = true;
    }

    /// <summary>
    /// Freezes the animator and swaps in the gold material. Update then skips input and
    /// MoveCharacter zeroes horizontal speed until Timers or a second hit ends it.
    /// </summary>
    public void GoldifyPlayer()
    {
        GameObject loopObj = objectPooler.GetObject("Goldification Effect");
        loopObj.transform.position = transform.position;
        loopObj.SetActive(true);
        myAnimator.enabled = false;
        SetAllMaterials(goldificationEffectMaterial);
        isGoldified = true;
    }

    /// <summary>
    /// Shows the shatter effect, restarts the animator and resets the hit count. Materials are not
    /// touched here.
    /// </summary>
    void RemoveGoldification()
    {
        GameObject loopObj = objectPooler.GetObject("Goldification Shatter");
        loopObj.transform.position = transform.position;
        loopObj.SetActive(true);
        myAnimator.enabled = true;
        isGoldified = false;
        goldifiedHitCount = 0;
    }

    /// <summary>
    /// A call while already poisoned refreshes the remaining time and strength used by the running
    /// coroutine instead of starting another, and its color is not applied.
    /// </summary>
    public void PoisonPlayer(float duration, float percentage, Color colorToChange)
    {
        poisonDuration = duration;
        poisonPercentage = percentage;
        if (!isPoisoned)
        {
            StartCoroutine(CorApplyPoisonEffect(colorToChange));
        }
    }

    /// <summary>
    /// Ticks once per second of frame time: 5% poison with maxHealth 200 deals 10 per tick. The
    /// loop runs until poisonDuration drops below -0.9, so a duration of 3 lasts about 3.9 s and
    /// deals three ticks. While poisoned, hits don't knock back or flinch.
    /// </summary>
    IEnumerator CorApplyPoisonEffect(Color colorToChange)
    {
        isPoisoned = true;
        float poisonCounter = 0f;
        ChangePlayerTintColor(colorToChange);
        while (poisonDuration > -0.9)
        {
            poisonDuration -= Time.deltaTime;
            poisonCounter += Time.deltaTime;
            if (poisonCounter >= 1f)
            {
                poisonCounter = 0f;
                float percStat = poisonPercentage / 100;
                float calcDmg = maxHealth * percStat;
                DamagePlayer((int)calcDmg, 0, Vector2.zero, false);
                AudioManager.instance.PlayRoundRobinSFX(16);
                SpawnDamageText(calcDmg);
            }

            yield return new WaitForEndOfFrame();
        }
        isPoisoned = false;
        ChangePlayerTintColor(Color.white);


    }
    /// <summary>
    /// A new burn while burning adds its duration to the running one. Its damage and color are not
    /// used.
    /// </summary>
    public void ApplyBurningEffect(float duration, float damagePerSec, Color colorToChange)
    {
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
    /// Deals damagePerSec every second until the hit count reaches burningDuration, so 3 s at 10
    /// gives three hits of 10. Adding 2 s mid-burn makes it five hits.
    /// </summary>
    IEnumerator CorApplyBurningEffect(float duration, float damagePerSec, Color colorToChange)
    {
        isBurning = true;
        burningDuration = duration;
        float timer = 0f;
        float hits = 0f;
        ChangePlayerTintColor(colorToChange);
        statusEffectParticles[0].Play();
        while (hits < burningDuration)
        {
            timer += Time.deltaTime;
            if (timer >= 1f)
            {
                timer = 0f;
                hits++;
                SpawnDamageText(damagePerSec);
                DamagePlayer((int)damagePerSec, 1, Vector2.zero, false);
            }
            yield return new WaitForEndOfFrame();
        }
        statusEffectParticles[0].Stop();
        isBurning = false;
        ChangePlayerTintColor(Color.white);
    }

    /// <summary>
    /// Objects tagged Ignore keep their color. Effect-tagged ones are tinted, unlike in the
    /// material swap.
    /// </summary>
    public void ChangePlayerTintColor(Color newColor)
    {
        foreach (var sr in bodyPartSpriteRendererList)
        {
            if (sr.tag == "Ignore")
            {
                continue;
            }
            sr.color = newColor;
        }
        if (isUsingSpriteMeshInstance)
        {
            foreach (var smi in spriteMeshInstanceRenderers)
            {
                if (smi.tag == "Ignore")
                {
                    continue;
                }
                smi.color = newColor;
            }
        }
    }

    /// <summary>
    /// Skipped after death or when damage text is turned off in game data.
    /// </summary>
    void SpawnDamageText(float damage)
    {
        if (isDead)
        {
            return;
        }
        if (!GameDataManager.instance.damageTextEnabled)
        {
            return;
        }
        GameObject damageTextObj = objectPooler.GetObject("Damage Text");
        DamageText dt = damageTextObj.GetComponent<DamageText>();
        dt.SetTextDetails(damage.ToString(), false);
        dt.transform.position = myTransform.position;
        damageTextObj.gameObject.SetActive(true);
    }
    #endregion

    #region Force Methods
    /// <summary>
    /// Uses ForceMode2D.Force, so the push acts over one physics step. attackForce was set by the
    /// attack that started.
    /// </summary>
    public void TriggerAddAttackForce()
    {
        int direction = GetDirection();
        myRigidbody2D.AddForce(new Vector2(attackForce * direction, 0f));
    }

    public void AddForwardForce(float forceAdd)
    {
        int direction = GetDirection();
        myRigidbody2D.AddForce(new Vector2(forceAdd * direction, 0f));
    }

    public void AddForwardImpulseForce(float forceAdd)
    {
        int direction = GetDirection();
        myRigidbody2D.AddForce(new Vector2(forceAdd * direction, 0f), ForceMode2D.Impulse);
    }

    /// <summary>
    /// All motion is stopped first, so the downward impulse sets the speed rather than adding to
    /// it.
    /// </summary>
    public void PushDown(float forceAmount)
    {
        myRigidbody2D.velocity = Vector2.zero;
        myRigidbody2D.AddForce(new Vector2(0f, -forceAmount), ForceMode2D.Impulse);
    }

    /// <summary>
    /// Stops all motion, then applies the chosen custom impulse with x in the facing direction.
    /// </summary>
    public void PushUsingCustomForce(int customForceIndex)
    {
        myRigidbody2D.velocity = Vector2.zero;
        myRigidbody2D.AddForce(new Vector2(customForces[customForceIndex].x * GetDirection(), customForces[customForceIndex].y)
          , ForceMode2D.Impulse);
    }

    public void TriggerStopddForce()
    {
        myRigidbody2D.velocity = new Vector2(0f, myRigidbody2D.velocity.y);
    }

    public void ZeroVelocity()
    {
        myRigidbody2D.velocity = Vector2.zero;
    }

    public void SetGravity(float newGravity)
    {
        myRigidbody2D.gravityScale = newGravity;
    }

    /// <summary>
    /// 0 means "use the jumpForce field"; the parameter hides that field, hence this.jumpForce.
    /// Velocity is zeroed first, so every jump starts from rest and has the same height.
    /// </summary>
    public void TriggerJump(float jumpForce)
    {
        myRigidbody2D.velocity = new Vector2(0f, 0f);
        if (jumpForce == 0f)
        {
            myRigidbody2D.AddForce(new Vector2(0f, this.jumpForce), ForceMode2D.Impulse);
        }
        else
        {
            myRigidbody2D.AddForce(new Vector2(0f, jumpForce), ForceMode2D.Impulse);
        }


    }
    #endregion

    #region Misc Getter Methods
    public int GetDirection()
    {
        int direction = facingRight ? 1 : -1;
        return direction;
    }

    public bool GetFacingRight()
    {
        return facingRight;
    }
    #endregion

    #region Critical Methods
    /// <summary>
    /// Random.Range(0, 99) gives 0 to 98, so critChance 10 crits on 11 of 99 rolls, about 11%, and
    /// a value of 98 or more always crits.
    /// </summary>
    public bool IsCrit()
    {
        int rng = Random.Range(0, 99);
        if (rng <= critChance)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Truncates toward zero: a multiplier of 1.5 turns 15 into 22.
    /// </summary>
    public int CalculateCritDamage(int damageValue, bool crit)
    {
        if (crit)
        {
            damageValue = (int)(critDamageMultiplier * damageValue);
        }
        return damageValue;
    }
    #endregion

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so min 10 and max 20 roll 10 to 19. The
    /// Paladin adds 5, giving 15 to 24.
    /// </summary>
    public int CheckRawWeaponDamage(CHARACTERCLASS characterClass)
    {
        int weaponDamage = 0;
        switch (characterClass)
        {
            case CHARACTERCLASS.Paladin:
                weaponDamage = 5;
                break;
            case CHARACTERCLASS.Archer:
                break;
            case CHARACTERCLASS.Mage:
                break;
        }

        int rawWeaponDamage = Random.Range(minDamage, maxDamage);
        weaponDamage += rawWeaponDamage;

        return weaponDamage;

    }

    /// <summary>
    /// Mirrors spring-bone stiffness when the character turns. Facing right restores the absolute
    /// defaults, and facing left negates them, but only when the first default is positive. The
    /// last direction is cached, so repeated calls for the same facing do nothing.
    /// </summary>
    void SetSpringBones(int direction)
    {
        if (disableSetSpringBone)
        {
            return;
        }
        if (!isUsingSpringBones)
        {
            return;
        }
        if (lastSetSpringBoneValue == direction)
        {
            return;
        }
        if (springBones.Length <= 0)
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

    /// <summary>
    /// Sets the flag on entering a Water Block; nothing in this class clears it.
    /// </summary>
    void OnCollisionEnter2D(Collision2D col)
    {
        if (col.collider.tag == "Water Block")
        {
            myAnimator.SetBool("IsInWaterBlock", true);
        }
    }

}

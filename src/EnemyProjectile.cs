/*
 * Runs a pooled enemy projectile from launch until it goes back to the pool. Each OnEnable resets
 * the per-shot timers and flags, caching components on the first enable only, and takes damage and
 * direction from the owning EnemyBase. HandleMovement then applies the chosen movement mode every
 * physics step: a one-time launch velocity or impulse, a ballistic throw, homing, straight travel
 * to the target's position, per-step translation, or wobble. Update advances the lifetime, delay,
 * hit-interval, homing and audio timers and drives the scale, depth-layer and distance-tint
 * visuals. Trigger contacts, including those relayed by DontGoThroughThings, and particle
 * collisions go to player, ally, debris and level handlers. These deal damage, apply effects,
 * spawn pooled objects and play audio, then either stick arrows to what they hit or return the
 * projectile to the ObjectPooler.
 */
using Anima2D;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyProjectile : MonoBehaviour
{
	/// <summary>
	/// Owner of the shot: supplies damage, facing direction and Target, and receives custom event
	/// triggers. If left unset, Initialize takes whichever EnemyBase FindObjectOfType returns.
	/// </summary>
	public EnemyBase enemyBase;

	[Space(10)]
	public bool isArrow;
	public Sprite[] arrowSprites;
	public TrailRenderer arrowTrail;

	/// <summary>
	/// The movement modes read the two components differently: scaled by direction for a velocity
	/// launch, x scaled and y raw for an impulse, per-step Translate distances, a speed along the
	/// local right or up axis, or the x alone for target-position travel.
	/// </summary>
	public Vector2 projectileSpeed;
	/// <summary>
	/// When set, OnEnable arms a single launch that HandleMovement applies once projectileDelay has
	/// run out. When clear, translation-based movement is used instead.
	/// </summary>
	public bool isPhysicsBased;
	public bool useAddForce;
	public bool moveTowardsPlayerPosition;
	public bool moveUsingDirection;
	public bool moveUsingY;
	public bool moveUsingX;
	public bool limitMaxVelocity;
	public float maxVelocity;
	public bool disableColliderOnHit;

	[Space(10)]
	public float damageMultiplier = 1;
	public Vector2 attackForce;
	public bool isMovementActive = true;
	public bool destroyableByShieldDash = true;
	public bool canGetRolled = true;
	public bool hasTweenScript;
	/// <summary>
	/// Seconds left before the projectile fades or returns to the pool; counted down in Update.
	/// </summary>
	public float lifetime;
	/// <summary>
	/// Overwritten in Initialize with the serialized lifetime, so every OnEnable can restore the
	/// full lifetime on reuse from the pool.
	/// </summary>
	public float initialLifetime;
	public bool destroyOffscreen;
	/// <summary>
	/// Copied into projectileDelay on each enable. While that is positive, trigger hits are
	/// ignored, translation is held back and the physics launch waits unless
	/// ignoreInitialDelayOnMovement is set.
	/// </summary>
	public float initialProjectileDelay;
	public bool ignoreInitialDelayOnMovement;

	public bool hasFlipAnimation;
	public bool disableFlip;
	public bool flipOnY;
	public bool dontInitializeDirection;
	public bool dontInitializeRotation;
	public bool isRotatingProjectile;

	[Space(10)]
	public bool changeGravityAfterSecs;
	public float gravityToChangeTo;
	public float changeGravitySeconds;

	[Space(10)]
	public bool hasRotateObjectScript;

	[Space(10)]
	public bool isThrowTowardsPlayer;
	/// <summary>
	/// Flight time in seconds that Throw solves for; it divides the horizontal gap, so the x
	/// velocity is the gap divided by this value.
	/// </summary>
	public float timeTillHit;
	/// <summary>
	/// Added to the vertical gap as throwHeight multiplied by timeTillHit squared, which raises the
	/// launch angle and the vertical speed.
	/// </summary>
	public float throwHeight = 15;
	public bool fixedYThrow;
	public float fixedYForThrow;

	[Space(10)]
	public bool isHomingProjectile;
	/// <summary>
	/// Seconds after enable during which homing steering, movement and all trigger hits are
	/// suspended; copied into delayHomingDuration.
	/// </summary>
	public float initialDelayBeforeHoming;
	public float initialHomingDuration;
	public float speedAfterHomingDuration;
	public float rotatingSpeed = 200;

	[Space(10)]
	public bool isWobblyProjectile;
	/// <summary>
	/// Only the x component is used, as a per-physics-step Translate distance along the local x
	/// axis.
	/// </summary>
	public Vector2 wobbleSpeed;
	public bool wobbleOnX;
	public float wobbleDistanceX;
	public bool wobbleOnFalling;
	public bool waitForGravityChangeBeforeWobble;
	public bool zeroVelocityOnStartWobble;

	[Space(10)]
	public bool hasParticle;
	public string particleName;

	[Space(10)]
	public bool collidesWithLevel = true;
	public bool disableOnHit = true;
	public bool dontDestroyOnCollideLevel;
	/// <summary>
	/// Minimum seconds between two hits from the same projectile; a hit loads it into hitTimer, and
	/// OnTriggerStay2D returns early while that is positive.
	/// </summary>
	public float hitInterval;
	[Space(10)]
	public float projectileScale = 1;

	public bool ignoreSolidCollisionWithPlayer;

	public bool ignoreSolidCollisionWithDebris;
	public Collider2D colliderToIgnoreCollisionDebris;

	/// <summary>
	/// With this set, the collider is only active while the z position lies strictly between
	/// minZPos and maxZPos.
	/// </summary>
	public bool limitZCollision;
	public float minZPos;
	public float maxZPos;
	public ParticleSystem childParticle;
	public string layerAfterMaxZ;

	/// <summary>
	/// Blends the sprite from white toward endColor as camera distance grows; the blend factor is
	/// distance divided by maxDist.
	/// </summary>
	public bool tintColorBasedOnZ;
	public Color endColor;
	public float maxDist;

	/// <summary>
	/// Grows and shrinks the absolute scale by deltaTime each frame between minScaleValue and
	/// maxScaleValue, keeping the mirror sign chosen by Flip.
	/// </summary>
	public bool isPingPongAnimateTransform;
	public float minScaleValue;
	public float maxScaleValue;

	[Space(10)]
	public bool isProjectileRotateTowardsPlayer;
	public float projectileRotationSpeed;
	/// <summary>
	/// When set, turning toward the player runs only until rotateTowardsTimer, reloaded from
	/// initialRotateTowardsTimer on enable, runs out.
	/// </summary>
	public bool useTimedRotateTowards;
	public float initialRotateTowardsTimer;
	private float rotateTowardsTimer;

	[Space(10)]
	public bool clampPosition;
	public bool clampPhysics;
	public Vector2 minClampPos;
	public Vector2 maxClampPos;

	[Space(10)]
	public bool isParticleProjectile;
	public bool particleCanDamage;
	public bool isMultipleParticles;
	/// <summary>
	/// Number of particle collisions that together count as one damaging hit when
	/// isMultipleParticles is set.
	/// </summary>
	public float numberOfHitsToDamage;
	public bool useMaxNumberOfParticleHits;
	public int maxParticleHits;

	public bool isHealParticle;
	public float healAmount;
	public bool hasParticleHealEffect;
	public string healEffect;

	public ParticleSystem attatchedParticle;
	public bool stopAttachedParticleAfterSecs;
	public float stopAttachedParticleSecs;

	[Space(10)]
	public bool spawnDecalOnHit;
	public string decalHitName;

	[Space(10)]
	public bool spawnDecalOnCollision;
	public string decalName;

	[Space(10)]
	public bool spawnGameObjectEffectOnHit;
	public string objectToSpawnOnHitName;

	[Space(10)]
	public bool spawnGameObjectEffectOnHitGround;
	public string objectToSpawnOnHitGroundName;

	[Space(10)]
	public bool triggerEventOnCollideLevel;
	public int collideLevelCustomEventIndex;

	[Space(10)]
	public bool triggerEventOnDisable;
	public int eventOnDisableIndex;

	[Space(10)]
	[Header("Audio:")]
	public AudioClip[] audioClips;
	/// <summary>
	/// When a round-robin flag is set, the per-event index fields select an entry here, and one
	/// clip is picked at random from that entry; otherwise the same index fields select a single
	/// clip from audioClips.
	/// </summary>
	public RoundRobinAudio[] roundRobinAudioClips;
	public AudioSource[] loopingSources;

	[Space(10)]
	public bool playAudioOnEnable;
	public bool isOnEnableAudioRoundRobin;
	public int playAudioOnEnableIndex;
	public bool playLoopingSourceOnEnable;
	public int loopingSourceIndex;

	[Space(10)]
	public bool playAudioAfterDelay;
	public bool isPlayAfterDelayRoundRobin;
	public int playAfterDelayIndex;
	public float playAfterDelayTime;
	private bool doPlayAfterDelayOnce;
	private float playAfterDelayTimer;

	[Space(10)]
	public bool playAudioOnHit;
	public bool isOnHitAudioRoundRobin;
	public int playAudioOnHitIndex;

	[Space(10)]
	public bool playAudioOnHitGround;
	public bool isOnHitGroundRoundRobin;
	public int playAudioOnHitGroundIndex;

	[Space(10)]
	public bool playAudioOnDelayMove;
	public bool isOnDelayMoveRoundRobin;
	public int playAudioOnDelayMoveIndex;

	[Space(10)]
	[Header("Projectile Effects:")]
	[Space(10)]
	[Header("Slow Effect:")]
	public bool slowEnabled;
	public float slowDuration;
	public float slowPercent;
	public Color colorToChangeTo;
	public bool isFrost;

	[Space(10)]
	[Header("Goldify:")]
	public bool goldifyEnabled;
	public bool triggerEventonGoldify;
	public int eventIndex;
	public GameObject goldEffects;

	[Space(10)]
	[Header("Poison Effect:")]
	public bool poisonEnabled;
	public float poisonDuration;
	public float poisonPercentage;
	public Color poisonColor;

	[Space(10)]
	public bool hasDoTweenScript;
	public bool playDoTweenOnEnable;
	public string doTweenID;
	/// <summary>
	/// Fetched in Initialize only when hasDoTweenScript is set, so PlayDoTweenAnim needs that flag.
	/// </summary>
	DOTweenAnimation dotweenAnimationInstance;

	[Space(20)]
	public Vector2 direction;
	[HideInInspector]
	public ObjectPooler objectPooler;

	/// <summary>
	/// Picks which index field PlayRoundRobinAudio reads; ONHITGROUND is the fallback branch.
	/// </summary>
	enum AUDIO_TYPE { ONENABLE, ONHIT, ONHITGROUND, ONDELAYMOVEMENT, ONPLAYAFTERDELAY }

	float damage;

	/// <summary>
	/// homingDuration counts down only after delayHomingDuration has reached zero, so homing
	/// steering follows the delay.
	/// </summary>
	float homingDuration;
	float delayHomingDuration;

	bool isInitialized;
	bool doOnce;
	bool doOnceDeath;
	bool doOnceOnHoming;
	bool flipped;
	bool reversePingPong;
	/// <summary>
	/// Stops limitZCollision from switching the collider back on after a hit; cleared on every
	/// enable.
	/// </summary>
	bool hasHit;
	bool hasWobbleLeft;
	bool wobbleDoOnce;
	bool wobbleAfterGravity;
	bool doOnceTriggerEventOnLevelCollision;
	/// <summary>
	/// Cleared on enable so that the direction toward the target is sampled once, on the first
	/// movement step; after that the projectile travels in a straight line.
	/// </summary>
	bool doInitializeTargetDirectionOnce;
	bool doOncePushTowardsPlayer;

	float startZRotation;
	float projectileDelay;
	float hitTimer;
	float maxXWobble;
	float minXWobble;
	float defaultGravity;

	Vector3 targetDirection;

	/// <summary>
	/// particleHits counts raw particle collisions up to numberOfHitsToDamage; timesParticleHasHit
	/// counts damaging hits and is compared with maxParticleHits.
	/// </summary>
	int particleHits;
	int timesParticleHasHit;

	Vector2 shootTowardsAngle;

	Rigidbody2D myRigidbody2D;
	ObjectPooler enemyProjectileParticlePooler;
	FallingDebris lastFallingDebris;
	Vector3 lastHomingDir;
	TweenSpriteRendererAlpha tweenSpriteRendererAlpha;
	RotateObject rotateObject;
	Collider2D myCollider2D;
	SpriteRenderer spriteRenderer;
	Transform camTransform;
	Renderer childParticleRenderer;

	/// <summary>
	/// Its Collided event is subscribed to OnTriggerStay2D, so contacts it reports go through the
	/// same hit logic as physics triggers.
	/// </summary>
	private DontGoThroughThings dontGoThroughThings;

	float stopParticlesAfterSecsTimer;
	bool doStopParticlesAfterSecsOnce;

	/// <summary>
	/// Pooled instances are enabled many times, so this resets all per-shot state; the component
	/// lookups happen only on the first enable.
	/// </summary>
	void OnEnable()
	{
		// Must run first, because the steps below use the cached rigidbody, collider, renderer and
		// tween components.
		if (!isInitialized)
		{
			Initialize();
		}

		if (isArrow)
		{
			myRigidbody2D.simulated = true;
			if(arrowSprites.Length > 0)
			{
				spriteRenderer.sprite = arrowSprites[0];
			}

			if(arrowTrail)
			{
				arrowTrail.enabled = true;
			}
		}

		// Takes damage and facing from the owner at enable time. Spawners that set the direction
		// themselves set dontInitializeDirection so this step does not overwrite it.
		if (!dontInitializeDirection && enemyBase)
		{
			InitializeProjectile(enemyBase.GetDamage(), enemyBase.GetDirection());
		}

		lifetime = initialLifetime;

		// Captures the offset to the target at enable and forces physics mode, so that
		// HandleMovement's one-time launch calls Throw.
		if (isThrowTowardsPlayer)
		{
			shootTowardsAngle = enemyBase.Target.position - transform.position;
			isPhysicsBased = true;
		}

		if (isWobblyProjectile)
		{
			wobbleDoOnce = true;
		}

		// Arms the one-shot launch in HandleMovement.
		if (isPhysicsBased)
		{
			doOnce = true;
		}

		if (isHomingProjectile)
		{
			homingDuration = initialHomingDuration;
			delayHomingDuration = initialDelayBeforeHoming;
			doOnceOnHoming = true;
		}

		Flip();

		// Applies the stored start angle only when the rigidbody is free to rotate and the shot is
		// not mirrored on Y.
		if (!myRigidbody2D.freezeRotation)
		{
			if (!flipOnY && !dontInitializeRotation)
			{
				SetRotation();
			}
		}

		// Reloads the delay each time the object is reused; Update counts it down.
		projectileDelay = initialProjectileDelay;

		if (hasTweenScript)
		{
			tweenSpriteRendererAlpha.FadeInSprite();
		}

		if (hasRotateObjectScript)
		{
			rotateObject.EnableObjectOnDelay(initialProjectileDelay);
		}

		if (moveTowardsPlayerPosition)
		{
			doInitializeTargetDirectionOnce = false;
		}

		// Starts with the collider off and the Enemy sorting layer; Update enables the collider
		// inside the z range and switches layers past maxZPos.
		if (limitZCollision)
		{
			myCollider2D.enabled = false;
			if(spriteRenderer)
			{
				spriteRenderer.sortingLayerName = "Enemy";
			}

			if(childParticle)
			{
				childParticleRenderer.sortingLayerName = "Enemy";
			}
		}

		if (tintColorBasedOnZ)
		{
			spriteRenderer.color = endColor;
		}

		hasHit = false;

		doOnceDeath = true;

		// Restores the gravity captured in Initialize before the coroutine changes it, so a reused
		// projectile does not start with the altered gravity.
		if (changeGravityAfterSecs)
		{
			myRigidbody2D.gravityScale = defaultGravity;
			wobbleAfterGravity = false;
			StartCoroutine(CorChangeGravityAfterSecs(changeGravitySeconds));
		}

		if (hasDoTweenScript)
		{
			if (playDoTweenOnEnable)
			{
				PlayDoTweenAnim(doTweenID);
			}
		}

		doOnceTriggerEventOnLevelCollision = false;

		// Re-enables a collider that PlayerHit switched off on a previous use.
		if (disableColliderOnHit)
		{
			myCollider2D.enabled = true;
		}

		// The same index field picks either a round-robin entry or a clip from audioClips,
		// depending on the round-robin flag.
		if (playAudioOnEnable)
		{
			if (isOnEnableAudioRoundRobin)
			{
				PlayRoundRobinAudio(AUDIO_TYPE.ONENABLE);
			}
			else
			{
				AudioManager.instance.sfxSource.PlayOneShot(audioClips[playAudioOnEnableIndex], AudioManager.instance.sfxVolume);
			}
		}

		if (playLoopingSourceOnEnable)
		{
			loopingSources[loopingSourceIndex].volume = AudioManager.instance.sfxVolume;
			loopingSources[loopingSourceIndex].Play();
		}

		if (useTimedRotateTowards)
		{
			rotateTowardsTimer = initialRotateTowardsTimer;
		}

		if (playAudioAfterDelay)
		{
			doPlayAfterDelayOnce = false;
			playAfterDelayTimer = playAfterDelayTime;
		}

		if (stopAttachedParticleAfterSecs)
		{
			doStopParticlesAfterSecsOnce = false;
			stopParticlesAfterSecsTimer = stopAttachedParticleSecs;
		}
	}

	/// <summary>
	/// Stops the looping source started in OnEnable so it does not keep playing while the object
	/// sits in the pool.
	/// </summary>
	void OnDisable()
	{
		if (triggerEventOnDisable)
		{
			enemyBase.CustomEventTrigger(eventOnDisableIndex);
		}

		if (playLoopingSourceOnEnable)
		{
			loopingSources[loopingSourceIndex].Stop();
		}
	}

	/// <summary>
	/// Runs once per instance; its results are kept for every later reuse from the pool.
	/// </summary>
	void Initialize()
	{
		myRigidbody2D = GetComponent<Rigidbody2D>();
		myCollider2D = GetComponent<Collider2D>();
		spriteRenderer = GetComponent<SpriteRenderer>();
		dontGoThroughThings = GetComponent<DontGoThroughThings>();

		// Lets a continuous collision helper report contacts that trigger callbacks might not
		// receive at high speed.
		if (dontGoThroughThings)
		{
			dontGoThroughThings.Collided += new DontGoThroughThings.CollidedDelegate(OnTriggerStay2D);
		}

		if (tintColorBasedOnZ)
		{
			camTransform = FindObjectOfType<Camera>().transform;
		}

		// Saves the serialized lifetime before Update starts decrementing it, so OnEnable can
		// restore it.
		initialLifetime = lifetime;

		// Falls back to any EnemyBase in the scene when none was assigned.
		if (!enemyBase)
		{
			enemyBase = FindObjectOfType<EnemyBase>();
		}

		if (!objectPooler)
		{
			objectPooler = FindObjectOfType<ObjectPooler>();
		}

		// Particle effects are taken from the same pooler as the projectile itself.
		enemyProjectileParticlePooler = objectPooler;

		transform.localScale = new Vector3(projectileScale, projectileScale, 1);

		if (hasTweenScript)
		{
			tweenSpriteRendererAlpha = GetComponent<TweenSpriteRendererAlpha>();
		}

		if (hasRotateObjectScript)
		{
			rotateObject = GetComponent<RotateObject>();
		}

		if (childParticle)
		{
			childParticleRenderer = childParticle.GetComponent<Renderer>();
		}

		// Captured once, so OnEnable can undo gravity changes made by CorChangeGravityAfterSecs.
		defaultGravity = myRigidbody2D.gravityScale;

		if (hasDoTweenScript)
		{
			dotweenAnimationInstance = GetComponent<DOTweenAnimation>();
		}

		isInitialized = true;
	}

	/// <summary>
	/// Runs per frame, alongside the movement that HandleMovement applies in FixedUpdate.
	/// </summary>
	void Update()
	{
		// Once lifetime reaches zero, this branch runs every frame until the pooler disables the
		// object.
		if (lifetime > 0)
		{
			lifetime -= Time.deltaTime;
		}
		else
		{
			// With a fade script, FadeOutSprite is started once (guarded by doOnceDeath), and the
			// object is pooled only once the script's fadeOut flag is clear.
			if (hasTweenScript)
			{
				if (doOnceDeath)
				{
					doOnceDeath = false;
					tweenSpriteRendererAlpha.FadeOutSprite();
				}

				if (tweenSpriteRendererAlpha.finishedFadingOut)
				{
					spriteRenderer.color = new Color(1, 1, 1, 0);
					if (isArrow && arrowSprites.Length > 0)
					{
						spriteRenderer.sprite = arrowSprites[0];
					}
				}

				// The object is released once tweenSpriteRendererAlpha.fadeOut reads false.
				if (!tweenSpriteRendererAlpha.fadeOut)
				{
					if (objectPooler)
					{
						objectPooler.DestroyObject(gameObject);
					}

					if (hasRotateObjectScript)
					{
						rotateObject.rotateEnabled = false;
					}
				}
			}
			else
			{
				if (stopAttachedParticleAfterSecs)
				{
					attatchedParticle.Clear(true);
				}

				if (objectPooler)
				{
					objectPooler.DestroyObject(gameObject);
				}

				if (hasRotateObjectScript)
				{
					rotateObject.rotateEnabled = false;
				}
			}
		}

		// Starts from the absolute scale so mirroring from Flip does not invert the comparisons.
		// For example, with min 0.8 and max 1.2 the scale climbs by deltaTime per frame past 1.2,
		// then falls until below 0.8, and repeats.
		if (isPingPongAnimateTransform)
		{
			Vector3 scale = new Vector3(Mathf.Abs(transform.localScale.x), Mathf.Abs(transform.localScale.y), 1);

			if (reversePingPong)
			{
				if (scale.x < minScaleValue)
				{
					reversePingPong = false;
				}
				else
				{
					scale = new Vector3(scale.x - Time.deltaTime, scale.y - Time.deltaTime, 1);
				}
			}
			else
			{
				if (scale.x > maxScaleValue)
				{
					reversePingPong = true;
				}
				else
				{
					scale = new Vector3(scale.x + Time.deltaTime, scale.y + Time.deltaTime, 1);
				}
			}

			if (!flipped)
			{
				transform.localScale = new Vector3(scale.x, scale.y, 1);
			}
			else
			{
				transform.localScale = new Vector3(-scale.x, scale.y, 1);
			}
		}

		// The collider is enabled only while minZPos < z < maxZPos and the projectile has not hit
		// yet; outside that range it is disabled.
		if (limitZCollision)
		{
			if ((transform.position.z > minZPos && transform.position.z < maxZPos))
			{
				if (myCollider2D.enabled == false && !hasHit)
				{
					myCollider2D.enabled = true;
				}
			}
			else
			{
				if (myCollider2D.enabled == true)
				{
					myCollider2D.enabled = false;
				}
			}

			// Once z drops below maxZPos, both the sprite and the child particle move to
			// layerAfterMaxZ for the rest of the shot.
			if (transform.position.z < maxZPos)
			{
				if (spriteRenderer)
				{
					spriteRenderer.sortingLayerName = layerAfterMaxZ;
				}

				if (childParticle)
				{
					childParticleRenderer.sortingLayerName = layerAfterMaxZ;
				}
			}
		}

		if (tintColorBasedOnZ)
		{
			// Color.Lerp clamps its factor to 0..1. For example, distance 5 with maxDist 10 gives
			// a colour halfway between white and endColor, and at 10 or more it is fully endColor.
			float dist = Vector3.Distance(camTransform.position, transform.position);
			Color color = Color.Lerp(Color.white, endColor, dist / maxDist);
			spriteRenderer.color = color;
		}

		if (projectileDelay > 0)
		{
			projectileDelay -= Time.deltaTime;
		}

		if (hitTimer > 0)
		{
			hitTimer -= Time.deltaTime;
		}

		// The homing timer only starts counting after the pre-homing delay has reached zero.
		if (delayHomingDuration > 0)
		{
			delayHomingDuration -= Time.deltaTime;
		}
		else if (homingDuration > 0)
		{
			homingDuration -= Time.deltaTime;
		}

		// Plays once per shot, after playAfterDelayTime seconds; doPlayAfterDelayOnce is cleared
		// again on enable.
		if (playAudioAfterDelay)
		{
			if (playAfterDelayTimer > 0)
			{
				playAfterDelayTimer -= Time.deltaTime;
			}
			else
			{
				if (!doPlayAfterDelayOnce)
				{
					doPlayAfterDelayOnce = true;
					if (isPlayAfterDelayRoundRobin)
					{
						PlayRoundRobinAudio(AUDIO_TYPE.ONPLAYAFTERDELAY);
					}
					else
					{
						AudioManager.instance.sfxSource.PlayOneShot(audioClips[playAfterDelayIndex], AudioManager.instance.sfxVolume);
					}
				}
			}
		}

		RotateTowardsPlayer();

		if (clampPosition)
		{
			ClampObject();
		}

		// Points the sprite along its velocity each frame, which is why Flip does not mirror
		// rotating projectiles on X.
		if (isRotatingProjectile)
		{
			Vector3 dir = myRigidbody2D.velocity;
			float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
			transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
		}

		// When the timer runs out, the attached particle is stopped once. From then on
		// OnTriggerStay2D and OnParticleCollision ignore all contacts.
		if (stopAttachedParticleAfterSecs)
		{
			if (stopParticlesAfterSecsTimer > 0)
			{
				stopParticlesAfterSecsTimer -= Time.deltaTime;
			}
			else
			{
				if (!doStopParticlesAfterSecsOnce)
				{
					doStopParticlesAfterSecsOnce = true;
					if (attatchedParticle)
					{
						attatchedParticle.Stop();
					}
				}
			}
		}
	}

	void FixedUpdate()
	{
		HandleMovement();
	}

	/// <summary>
	/// Called every physics step. The launch, homing, target travel, translation, wobble and
	/// velocity cap are applied in that order, and each stage can override the velocity set by an
	/// earlier one.
	/// </summary>
	void HandleMovement()
	{
		if (!isMovementActive)
		{
			return;
		}

		if (PauseMenuManager.instance.isGamePaused)
		{
			return;
		}

		// Launch happens on the first step where the delay has run out, or immediately if
		// ignoreInitialDelayOnMovement is set; it fires once per enable.
		if (doOnce)
		{
			if (projectileDelay <= 0 || ignoreInitialDelayOnMovement)
			{
				doOnce = false;
				if (useAddForce)
				{
					// The impulse uses only direction.x; the vertical part is projectileSpeed.y
					// regardless of direction.y.
					myRigidbody2D.AddForce(new Vector2(direction.x * projectileSpeed.x, projectileSpeed.y), ForceMode2D.Impulse);
				}
				else if (isThrowTowardsPlayer)
				{
					Throw();
				}
				else
				{
					// For example, direction (-1, 0) and speed (8, 2) give velocity (-8, 0).
					myRigidbody2D.velocity = new Vector2(direction.x * projectileSpeed.x, direction.y * projectileSpeed.y);
				}

				if(playAudioOnDelayMove)
				{
					PlayRoundRobinAudio(AUDIO_TYPE.ONDELAYMOVEMENT);
				}
			}
		}

		//homing
		if (isHomingProjectile)
		{
			// Returning here also skips wobble and the velocity cap while the homing delay is
			// running.
			if (delayHomingDuration > 0)
			{
				return;
			}

			// The z of the cross product is the sine of the angle between the target direction and
			// the projectile's travel axis. Its sign therefore turns the projectile toward the
			// target, and its size shrinks as the projectile lines up.
			if (homingDuration > 0)
			{
				Vector2 rotDir = enemyBase.Target.transform.position - transform.position;
				rotDir.Normalize();

				float angularDirectionAmount = 0;

				// A left-facing shot travels along -transform.right, so the opposite axis is used.
				// For example, facing right with the target straight above: Cross((0,1), (-1,0)).z
				// = 1, giving positive angular velocity, which turns the nose upward.
				if (direction.x == -1)
				{
					angularDirectionAmount = Vector3.Cross(rotDir, transform.right).z;
				}
				else
				{
					angularDirectionAmount = Vector3.Cross(rotDir, -transform.right).z;
				}

				myRigidbody2D.angularVelocity = rotatingSpeed * angularDirectionAmount;
			}
			// Keeps the velocity along the current facing even after homingDuration has run out,
			// so the projectile continues on its last heading.
			MoveUsingXAxis();
		}
		else
		{
			if (moveTowardsPlayerPosition)
			{
				if (!doInitializeTargetDirectionOnce)
				{
					doInitializeTargetDirectionOnce = true;
					InitializeInitialTargetDirection();
				}
				// Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so
				// projectileSpeed.x is in units per second along the sampled direction.
				transform.position += targetDirection * projectileSpeed.x * Time.deltaTime;
			}
			else
			{
				// Translation modes wait for projectileDelay even when the physics launch ignores
				// it.
				if (!isPhysicsBased && projectileDelay <= 0)
				{
					if (!moveUsingDirection)
					{
						// Not scaled by time: the projectile moves projectileSpeed per physics
						// step in local space, and the y part is not multiplied by direction.y.
						transform.Translate(new Vector2(direction.x * projectileSpeed.x, (1) * projectileSpeed.y));
					}
					else
					{
						if (moveUsingX)
						{
							MoveUsingXAxis();
						}
						else if (moveUsingY)
						{
							MoveUsingYAxis();
						}
					}
				}
			}
		}

		// Wobble can be limited to falling (negative y velocity) and to after the gravity change;
		// both conditions pass when their flags are off.
		if (isWobblyProjectile)
		{
			if ((wobbleOnFalling && myRigidbody2D.velocity.y < 0) || (!wobbleOnFalling))
			{
				if ((waitForGravityChangeBeforeWobble && wobbleAfterGravity) || (!waitForGravityChangeBeforeWobble))
				{
					if (wobbleDoOnce)
					{
						wobbleDoOnce = false;
						if (zeroVelocityOnStartWobble)
						{
							myRigidbody2D.velocity = Vector2.zero;
						}
						// Bounds are fixed where wobble first starts. For example, x = 3 with
						// wobbleDistanceX 2 gives a range of 1 to 5, with the direction reversing
						// at each edge.
						maxXWobble = transform.position.x + wobbleDistanceX;
						minXWobble = transform.position.x - wobbleDistanceX;
					}

					if (!hasWobbleLeft)
					{
						transform.Translate(wobbleSpeed.x, 0, 0);
						if (transform.position.x >= maxXWobble)
						{
							hasWobbleLeft = true;
						}
					}
					else
					{
						transform.Translate(-wobbleSpeed.x, 0, 0);
						if (transform.position.x <= minXWobble)
						{
							hasWobbleLeft = false;
						}
					}
				}
			}
		}

		// Scales the velocity down while keeping its direction. For example, (6, 8) has magnitude
		// 10; with maxVelocity 5 it becomes (3, 4).
		if (limitMaxVelocity)
		{
			if (myRigidbody2D.velocity.magnitude > maxVelocity)
			{
				myRigidbody2D.velocity = myRigidbody2D.velocity.normalized * maxVelocity;
			}
		}
	}

	/// <summary>
	/// Sets a velocity that covers the horizontal gap in timeTillHit seconds. The x speed works out
	/// to h / timeTillHit and the y speed to (yHeight + throwHeight * timeTillHit²) / timeTillHit.
	/// </summary>
	void Throw()
	{
		float h = enemyBase.Target.position.x - transform.position.x;
		float yHeight;

		if (fixedYThrow)
		{
			yHeight = fixedYForThrow - transform.position.y;
		}
		else
		{
			yHeight = enemyBase.Target.position.y - transform.position.y;
		}

		// Example: h = 10, yHeight = 0, throwHeight 15, timeTillHit 1 gives angle atan(1.5) ≈
		// 56.3°, speed ≈ 18.03, and velocity (10, 15). With h = -10, the angle and speed change
		// sign, giving (-10, 15).
		float angle = Mathf.Atan((yHeight + throwHeight * (timeTillHit * timeTillHit)) / h);
		float speed = h / (Mathf.Cos(angle) * timeTillHit);

		float xSpeed = speed * Mathf.Cos(angle);
		float ySpeed = speed * Mathf.Sin(angle);

		myRigidbody2D.velocity = (new Vector2(xSpeed, ySpeed));
	}

	/// <summary>
	/// Receives physics trigger stays and DontGoThroughThings reports. Every hit branch is gated by
	/// the launch delay, the homing delay, the hit interval and the stopped-particle state.
	/// </summary>
	void OnTriggerStay2D(Collider2D other)
	{
		if (projectileDelay > 0)
		{
			return;
		}

		if (delayHomingDuration > 0)
		{
			return;
		}

		if (hitTimer > 0)
		{
			return;
		}

		// Once the attached particle has been stopped, the projectile no longer deals damage.
		if (stopAttachedParticleAfterSecs)
		{
			if (stopParticlesAfterSecsTimer <= 0)
			{
				return;
			}
		}

		if (other.tag == "Player")
		{
			// No damage while the owner is held, dead or allied with the player.
			if (enemyBase.isOnHold || enemyBase.isDead || enemyBase.playerAlly)
			{
				return;
			}

			PlayerControl playerControl = other.GetComponent<PlayerControl>();

			// A rolling player avoids projectiles marked canGetRolled.
			if (canGetRolled && playerControl.cantGetRollDamaged)
			{
				return;
			}

			// A shield dash consumes a destroyable projectile: the hit effects play, it returns to
			// the pool and a Blocked decal and sound play on the player, with no damage dealt.
			if (playerControl.shieldDashing && destroyableByShieldDash)
			{
				ApplySpecialEffects();
				DestroyObject();
				playerControl.SpawnDecalAtPositionDirection("Blocked", new Vector3(playerControl.transform.position.x, playerControl.transform.position.y, 0));
				playerControl.PlayRoundRobinAudio((int)PlayerControl.PLAYER_AUDIO_TYPE.BLOCKED);
				return;
			}

			PlayerHit(playerControl, other);
			hasHit = true;
		}
		else if (other.tag == "Debris")
		{
			// The interval is loaded before the checks below, so even a contact that is then
			// ignored blocks further hits for hitInterval.
			if (hitTimer <= 0)
			{
				hitTimer = hitInterval;
			}

			FallingDebris fallingDebris = other.GetComponent<FallingDebris>();

			if(fallingDebris.isTakingDamage)
			{
				return;
			}

			// A projectile damages the same debris piece only once in a row; a different piece can
			// still be hit.
			if(fallingDebris == lastFallingDebris)
			{
				return;
			}

			// After contact, the chosen collider stops physically pushing against every collider
			// on that debris.
			if (ignoreSolidCollisionWithDebris)
			{
				Collider2D[] colliders = fallingDebris.GetComponents<Collider2D>();
				foreach (Collider2D col in colliders)
				{
					Physics2D.IgnoreCollision(colliderToIgnoreCollisionDebris, col, true);
				}
			}

			lastFallingDebris = fallingDebris;

			// The cast to int truncates. For example, damage 10 with multiplier 1.25 gives 12.
			int damageToTake = (int)(enemyBase.GetDamage() * damageMultiplier);

			if(GameDataManager.instance.damageTextEnabled)
			{
				GameObject damageTextObject = enemyBase.objectPooler.GetObject("Damage Text");
				DamageText damageText = damageTextObject.GetComponent<DamageText>();
				damageText.SetTextDetails(damageToTake.ToString(), false);
				damageText.transform.position = other.gameObject.transform.position;
				damageTextObject.gameObject.SetActive(true);
			}

			fallingDebris.DealDamage(damageToTake);

			// Arrows stick to the debris by parenting and switch to the stuck sprite at index 1;
			// other projectiles return to the pool if disableOnHit is set.
			if (isArrow)
			{
				transform.parent = other.transform;
				if (arrowSprites.Length > 0)
				{
					spriteRenderer.sprite = arrowSprites[1];
				}

				arrowTrail.enabled = false;
			}
			else if (disableOnHit)
			{
				objectPooler.DestroyObject(gameObject);
			}

			hasHit = true;
		}
		else if (other.gameObject.layer == LayerMask.NameToLayer("Level"))
		{
			// LevelHit runs first and may return a non-arrow projectile to the pool. Arrows then
			// stop simulating physics and stay parented to the level geometry.
			if (collidesWithLevel)
			{
				LevelHit();
				hasHit = true;

				if (isArrow)
				{
					myRigidbody2D.simulated = false;
					transform.parent = other.transform;
					if(arrowSprites.Length > 0)
					{
						spriteRenderer.sprite = arrowSprites[1];
					}
				}
			}
		}
		else if (other.gameObject.layer == LayerMask.NameToLayer("PlayerAlly"))
		{
			EnemyBase allyEbase = other.GetComponent<EnemyBase>();

			if (allyEbase.isOnHold || allyEbase.isDead)
			{
				return;
			}

			PlayerAllyHit(allyEbase, other);
		}
	}

	/// <summary>
	/// Shared by trigger hits and particle hits. Hits are ignored while the player is rolling, dead
	/// or in invulnerability frames.
	/// </summary>
	void PlayerHit(PlayerControl playerControl, Collider2D other)
	{
		if (!(playerControl.cantGetRollDamaged && canGetRolled))
		{
			if (!playerControl.isDead)
			{
				if (playerControl.iFrameTimer > 0)
				{
					return;
				}

				// Loaded only when idle, so the interval starts at the first landed hit.
				if (hitTimer <= 0)
				{
					hitTimer = hitInterval;
				}

				if (goldifyEnabled)
				{
					playerControl.GoldifyPlayer();
					if (triggerEventonGoldify)
					{
						enemyBase.CustomEventTrigger(eventIndex);
					}
				}

				if (ignoreSolidCollisionWithPlayer)
				{
					Collider2D[] colliders = playerControl.GetComponents<Collider2D>();
					foreach (Collider2D col in colliders)
					{
						Physics2D.IgnoreCollision(colliderToIgnoreCollisionDebris, col, true);
					}
				}

				int damageToTake = 0;
				damageToTake = (int)(enemyBase.GetDamage() * damageMultiplier);

				// Only for character 0: shield dashing or a Crouching-tagged animation halves
				// damage, then truncates. For example, 13 becomes (int)6.5 = 6.
				if (GameDataManager.instance.currentCharacter == 0)
				{
					if (playerControl.shieldDashing || playerControl.myAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Crouching"))
					{
						damageToTake = (int)(damageToTake - damageToTake * .5f);
						playerControl.PlayRoundRobinAudio((int)PlayerControl.PLAYER_AUDIO_TYPE.BLOCKED);
						playerControl.SpawnDecalAtPositionDirection("Blocked", new Vector3(playerControl.transform.position.x, playerControl.transform.position.y, 0));
					}
				}

				if (GameDataManager.instance.damageTextEnabled)
				{
					GameObject damageTextObject = playerControl.objectPooler.GetObject("Damage Text");
					DamageText damageText = damageTextObject.GetComponent<DamageText>();
					damageText.SetTextDetails(damageToTake.ToString(), false);
					damageText.transform.position = playerControl.gameObject.transform.position;
					damageTextObject.gameObject.SetActive(true);
				}

				// Knockback uses the owner's facing, not the projectile's own direction.
				playerControl.DamagePlayer(damageToTake, (int)enemyBase.GetDirection().x, attackForce, false);
				ApplyProjectileEffects(playerControl);
				ApplySpecialEffects();

				if (disableColliderOnHit)
				{
					myCollider2D.enabled = false;
				}

				// An arrow sticks into the player. A collider on the same object as a
				// CompositeCollider2D is parented to that object's Bone2D so the arrow follows the
				// rig, and the sprite is chosen at random from index 1 upward, since index 0 is
				// the flight sprite.
				if (isArrow)
				{
					if (other.GetComponent<CompositeCollider2D>())
					{
						transform.parent = other.GetComponent<Bone2D>().transform;
					}
					else
					{
						transform.parent = other.transform;
					}

					if (arrowSprites.Length > 0)
					{
						spriteRenderer.sprite = arrowSprites[Random.Range(1, arrowSprites.Length)];
					}

					arrowTrail.enabled = false;
				}
				else if (disableOnHit)
				{
					objectPooler.DestroyObject(gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Same damage path as PlayerHit, applied to an enemy on the player's side; it applies no slow,
	/// poison or block reduction.
	/// </summary>
	void PlayerAllyHit(EnemyBase ebase, Collider2D other)
	{
		if (!ebase.isDead)
		{
			if (hitTimer <= 0)
			{
				hitTimer = hitInterval;
			}

			int damageToTake = 0;
			damageToTake = (int)(enemyBase.GetDamage() * damageMultiplier);

			if (GameDataManager.instance.damageTextEnabled)
			{
				GameObject damageTextObject = enemyBase.objectPooler.GetObject("Damage Text");
				DamageText damageText = damageTextObject.GetComponent<DamageText>();
				damageText.SetTextDetails(damageToTake.ToString(), false);
				damageText.transform.position = ebase.gameObject.transform.position;
				damageTextObject.gameObject.SetActive(true);
			}

			ebase.DealDamage(damageToTake, (int)enemyBase.GetDirection().x, false, false);
			ApplySpecialEffects();

			if (isArrow)
			{
				if (other.GetComponent<CompositeCollider2D>())
				{
					transform.parent = other.GetComponent<Bone2D>().transform;
				}
				else
				{
					transform.parent = other.transform;
				}

				if (arrowSprites.Length > 0)
				{
					spriteRenderer.sprite = arrowSprites[Random.Range(1, arrowSprites.Length)];
				}

				arrowTrail.enabled = false;
			}
			else if (disableOnHit)
			{
				objectPooler.DestroyObject(gameObject);
			}
		}
	}

	/// <summary>
	/// Spawns ground-impact effects at the projectile's position and triggers the owner's
	/// level-collision event at most once per enable.
	/// </summary>
	void LevelHit()
	{
		if (hasParticle)
		{
			GameObject newParticle = enemyProjectileParticlePooler.GetObject(particleName);
			ProjectileParticle projectileParticle = newParticle.GetComponentInChildren<ProjectileParticle>(true);
			projectileParticle.particleObjectPooler = enemyProjectileParticlePooler;
			newParticle.transform.position = transform.position;
			newParticle.SetActive(true);
		}

		if(spawnGameObjectEffectOnHitGround)
		{
			SpawnObjectAtPosition(objectToSpawnOnHitGroundName);
		}

		if (spawnDecalOnCollision)
		{
			GameObject newDecal = objectPooler.GetObject(decalName);
			newDecal.transform.position = transform.position;
			newDecal.SetActive(true);
		}

		if (playAudioOnHitGround)
		{
			if (isOnHitGroundRoundRobin)
			{
				PlayRoundRobinAudio(AUDIO_TYPE.ONHITGROUND);
			}
			else
			{
				AudioManager.instance.sfxSource.PlayOneShot(audioClips[playAudioOnHitGroundIndex], AudioManager.instance.sfxVolume);
			}
		}

		if (triggerEventOnCollideLevel)
		{
			if (!doOnceTriggerEventOnLevelCollision)
			{
				doOnceTriggerEventOnLevelCollision = true;
				enemyBase.CustomEventTrigger(collideLevelCustomEventIndex);
			}
		}

		// Arrows are never pooled here; they stay stuck in the level until their lifetime runs
		// out.
		if (!dontDestroyOnCollideLevel)
		{
			if (!isArrow)
			{
				objectPooler.DestroyObject(gameObject);
			}
		}
	}

	/// <summary>
	/// Unity calls this for particle collisions when collision messages are on. It only acts when
	/// isParticleProjectile is set.
	/// </summary>
	void OnParticleCollision(GameObject other)
	{
		if (!isParticleProjectile)
		{
			return;
		}

		if (stopAttachedParticleAfterSecs)
		{
			if (stopParticlesAfterSecsTimer <= 0)
			{
				return;
			}
		}

		// A heal particle touching any EnemyBase heals the owner. Unless particleCanDamage is also
		// set, it stops there.
		if (isHealParticle)
		{
			if(other.GetComponent<EnemyBase>())
			{
				HealPlayer(other.GetComponent<EnemyBase>());
			}

			if (!particleCanDamage)
			{
				return;
			}
		}

		if (particleCanDamage)
		{
			if (useMaxNumberOfParticleHits)
			{
				if(timesParticleHasHit >= maxParticleHits)
				{
					return;
				}
			}

			// Only every numberOfHitsToDamage-th collision goes on to damage. For example, with 3,
			// the first two calls return and the third resets the counter and continues.
			if (isMultipleParticles)
			{
				particleHits ++;
				if (particleHits >= numberOfHitsToDamage)
				{
					particleHits = 0;
					timesParticleHasHit ++;
				}
				else
				{
					return;
				}
			}

			// Repeats the roll, shield dash, dead and on-hold checks from the trigger path before
			// calling PlayerHit with the player's collider.
			if (other.GetComponent<PlayerControl>())
			{
				PlayerControl playerControl = other.GetComponent<PlayerControl>();

				if (canGetRolled && playerControl.cantGetRollDamaged)
				{
					return;
				}

				if (destroyableByShieldDash)
				{
					if (playerControl.shieldDashing)
					{
						return;
					}
				}

				if (playerControl.isDead || playerControl.isOnHold)
				{
					return;
				}

				PlayerHit(playerControl, other.GetComponent<Collider2D>());
			}
		}
	}

	/// <summary>
	/// Returns early if the touched enemy is dead. Otherwise it clears the attached particle, shows
	/// the heal effect and text at the owner, and heals the owner by healAmount.
	/// </summary>
	void HealPlayer(EnemyBase ebase)
	{
		if(ebase.isDead)
		{
			return;
		}

		attatchedParticle.Clear(false);

		if (hasParticleHealEffect)
		{
			GameObject newObj = enemyBase.objectPooler.GetObject(healEffect);
			newObj.transform.position = enemyBase.transform.position;
			newObj.SetActive(true);
		}
		GameObject damageTextObject = enemyBase.objectPooler.GetObject("Heal Text");
		DamageText damageText = damageTextObject.GetComponent<DamageText>();
		damageTextObject.transform.position = enemyBase.transform.position;
		damageText.SetTextDetails(healAmount.ToString(), false);

		enemyBase.HealEnemy(healAmount);
	}

	void ApplyProjectileEffects(PlayerControl playerControl)
	{
		if (slowEnabled)
		{
			playerControl.SlowPlayer(slowDuration, slowPercent, colorToChangeTo, isFrost);
		}

		if (poisonEnabled)
		{
			playerControl.PoisonPlayer(poisonDuration, poisonPercentage, poisonColor);
		}
	}

	/// <summary>
	/// A pooled particle takes priority over the spawned hit object; only one of them appears. The
	/// hit decal and audio are independent of that choice.
	/// </summary>
	void ApplySpecialEffects()
	{
		if (hasParticle)
		{
			GameObject newParticle = enemyProjectileParticlePooler.GetObject(particleName);
			ProjectileParticle projectileParticle = newParticle.GetComponentInChildren<ProjectileParticle>(true);
			projectileParticle.particleObjectPooler = enemyProjectileParticlePooler;
			newParticle.transform.position = transform.position;
			newParticle.SetActive(true);
		}
		else if (spawnGameObjectEffectOnHit)
		{
			SpawnObjectAtPosition(objectToSpawnOnHitName);
		}

		if (spawnDecalOnHit)
		{
			GameObject newDecal = objectPooler.GetObject(decalHitName);
			newDecal.transform.position = transform.position;
			newDecal.SetActive(true);
		}

		if (playAudioOnHit)
		{
			if(isOnHitAudioRoundRobin)
			{
				PlayRoundRobinAudio(AUDIO_TYPE.ONHIT);
			}
			else
			{
				AudioManager.instance.sfxSource.PlayOneShot(audioClips[playAudioOnHitIndex], AudioManager.instance.sfxVolume);
			}
		}
	}

	/// <summary>
	/// Picks the index field for the event, then plays a random clip from that round-robin entry;
	/// Random.Range with ints excludes the upper bound, so every clip can be chosen.
	/// </summary>
	void PlayRoundRobinAudio(AUDIO_TYPE audioType)
	{
		int useIndex = 0;
		int roundRobinIndex = 0;

		if (audioType == AUDIO_TYPE.ONENABLE)
		{
			roundRobinIndex = playAudioOnEnableIndex;
		}
		else if (audioType == AUDIO_TYPE.ONHIT)
		{
			roundRobinIndex = playAudioOnHitIndex;
		}
		else if (audioType == AUDIO_TYPE.ONDELAYMOVEMENT)
		{
			roundRobinIndex = playAudioOnDelayMoveIndex;
		}
		else if (audioType == AUDIO_TYPE.ONPLAYAFTERDELAY)
		{
			roundRobinIndex = playAfterDelayIndex;
		}
		else
		{
			roundRobinIndex = playAudioOnHitGroundIndex;
		}

		// An entry with one clip always plays index 0.
		if (roundRobinAudioClips[roundRobinIndex].audioClips.Length > 1)
		{
			useIndex = Random.Range(0, roundRobinAudioClips[roundRobinIndex].audioClips.Length);
		}
		AudioManager.instance.sfxSource.PlayOneShot(roundRobinAudioClips[roundRobinIndex].audioClips[useIndex], AudioManager.instance.sfxVolume);
	}

	/// <summary>
	/// Velocity follows the local right axis, so rotation from homing, SetRotation or
	/// RotateTowardsPlayer steers the projectile.
	/// </summary>
	void MoveUsingXAxis()
	{
		if (direction.x == -1)
		{
			myRigidbody2D.velocity = -transform.right * projectileSpeed.x;
		}
		else
		{
			myRigidbody2D.velocity = transform.right * projectileSpeed.x;
		}
	}

	/// <summary>
	/// Same as the x-axis variant, along the local up axis and using projectileSpeed.y.
	/// </summary>
	void MoveUsingYAxis()
	{
		if (direction.x == -1)
		{
			myRigidbody2D.velocity = -transform.up * projectileSpeed.y;
		}
		else
		{
			myRigidbody2D.velocity = transform.up * projectileSpeed.y;
		}
	}

	void SpawnObjectAtPosition(string objName)
	{
		GameObject newEffect = objectPooler.GetObject(objName);
		// Arrow effects are offset 2 units ahead in the facing direction using local position,
		// because an arrow may already be parented to what it hit.
		if (isArrow)
		{
			if (direction.x == 1)
			{
				newEffect.transform.localPosition = new Vector3(transform.localPosition.x + 2, transform.localPosition.y, transform.localPosition.z);
			}
			else
			{
				newEffect.transform.localPosition = new Vector3(transform.localPosition.x - 2, transform.localPosition.y, transform.localPosition.z);
			}
		}
		else
		{
			newEffect.transform.position = transform.position;
		}
		newEffect.SetActive(true);
	}

	/// <summary>
	/// Reapplies the angle stored by InitializeRotation.
	/// </summary>
	void SetRotation()
	{
		transform.eulerAngles = new Vector3(0, 0, startZRotation);
	}

	/// <summary>
	/// Turns the projectile toward the target by a fraction of the remaining angle each frame,
	/// deltaTime multiplied by projectileRotationSpeed, so the turn slows as it lines up.
	/// </summary>
	void RotateTowardsPlayer()
	{
		if (!isProjectileRotateTowardsPlayer)
		{
			return;
		}

		if (useTimedRotateTowards)
		{
			if (rotateTowardsTimer > 0)
			{
				rotateTowardsTimer -= Time.deltaTime;
			}
			else
			{
				return;
			}
		}

		Vector3 difference = enemyBase.Target.position - transform.position;
		float rotateAngle = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
		Quaternion q = Quaternion.AngleAxis(rotateAngle, Vector3.forward);
		transform.rotation = Quaternion.Slerp(transform.rotation, q, Time.deltaTime * projectileRotationSpeed);
	}

	/// <summary>
	/// Each axis is clamped separately. With clampPhysics set, touching any bound also zeroes the
	/// velocity.
	/// </summary>
	void ClampObject()
	{
		if (transform.position.x < minClampPos.x)
		{
			transform.position = new Vector3(minClampPos.x, transform.position.y, transform.position.z);

			if (clampPhysics)
			{
				ZeroVelocity();
			}
		}

		if (transform.position.x > maxClampPos.x)
		{
			transform.position = new Vector3(maxClampPos.x, transform.position.y, transform.position.z);

			if (clampPhysics)
			{
				ZeroVelocity();
			}
		}

		if (transform.position.y < minClampPos.y)
		{
			transform.position = new Vector3(transform.position.x, minClampPos.y, transform.position.z);

			if (clampPhysics)
			{
				ZeroVelocity();
			}
		}

		if (transform.position.y > maxClampPos.y)
		{
			transform.position = new Vector3(transform.position.x, maxClampPos.y, transform.position.z);

			if (clampPhysics)
			{
				ZeroVelocity();
			}
		}
	}

	/// <summary>
	/// Mirrors the angle for left-facing shots; for example, 30 becomes -30. The direction should
	/// therefore be set before calling this.
	/// </summary>
	public void InitializeRotation(float initialRot)
	{
		startZRotation = initialRot;
		if (direction.x == -1)
		{
			startZRotation = -startZRotation;
		}

		transform.eulerAngles = new Vector3(0, 0, startZRotation);
	}

	public void InitializeProjectile(Vector2 direction)
	{
		this.direction = direction;
		Flip();
	}

	/// <summary>
	/// Sets the damage and direction, then reapplies the mirroring to match.
	/// </summary>
	public void InitializeProjectile(float damage, Vector2 direction)
	{
		this.damage = damage;
		this.direction = direction;
		Flip();
	}

	public void InitializeProjectileSpeed(Vector2 newSpeed)
	{
		projectileSpeed = newSpeed;
	}

	/// <summary>
	/// Can be called before the first OnEnable, so it fetches the rigidbody itself if needed.
	/// OnEnable restores the captured gravity only when changeGravityAfterSecs is set.
	/// </summary>
	public void InitializeGravity(float newGravity)
	{
		if (!myRigidbody2D)
		{
			myRigidbody2D = GetComponent<Rigidbody2D>();
		}

		myRigidbody2D.gravityScale = newGravity;
	}

	/// <summary>
	/// Leaves targetDirection unchanged when the owner has no target.
	/// </summary>
	public void InitializeInitialTargetDirection()
	{
		if (!enemyBase.Target)
		{
			return;
		}

		targetDirection = (enemyBase.Target.position - transform.position).normalized;
	}

	/// <summary>
	/// Clears the velocity first so the impulse alone sets the new motion: a velocity of
	/// forceAmount divided by mass toward the target.
	/// </summary>
	public void PushTowardTarget(float forceAmount)
	{
		myRigidbody2D.velocity = Vector2.zero;
		Vector2 dir = (enemyBase.Target.position - transform.position).normalized;
		myRigidbody2D.AddForce(dir * forceAmount, ForceMode2D.Impulse);
	}

	public void PushTowardPosition(float forceAmount, Vector3 targetPos)
	{
		myRigidbody2D.velocity = Vector2.zero;
		Vector2 dir = (targetPos - transform.position).normalized;
		myRigidbody2D.AddForce(dir * forceAmount, ForceMode2D.Impulse);
	}

	public void PushUsingForce(float xForce, float yForce)
	{
		myRigidbody2D.AddForce(new Vector2(xForce, yForce), ForceMode2D.Impulse);
	}

	public void ZeroVelocity()
	{
		myRigidbody2D.velocity = Vector2.zero;
	}

	/// <summary>
	/// Returns the object to the pool, which triggers OnDisable.
	/// </summary>
	public void DestroyObject()
	{
		objectPooler.DestroyObject(gameObject);
	}

	/// <summary>
	/// Requires hasDoTweenScript, since the animation component is only fetched in that case.
	/// </summary>
	public void PlayDoTweenAnim(string animID)
	{
		dotweenAnimationInstance.DORestartById(animID);
	}

	void Flip()
	{
		if (disableFlip)
		{
			return;
		}

		// Left-facing shots are mirrored on Y when flipOnY is set; otherwise they are mirrored on
		// X or play a Flip animation trigger. Rotating projectiles skip X mirroring, and all other
		// cases reset to the unmirrored scale.
		if (flipOnY)
		{
			if (direction.x == -1)
			{
				flipped = true;
				transform.localScale = new Vector3(projectileScale, -projectileScale, 1);
			}
			else
			{
				flipped = false;
				transform.localScale = new Vector3(projectileScale, projectileScale, 1);
			}
		}
		else if (direction.x == -1 && !isRotatingProjectile)
		{
			flipped = true;
			if (hasFlipAnimation)
			{
				GetComponent<Animator>().SetTrigger("Flip");
			}
			else
			{
				transform.localScale = new Vector3(-projectileScale, projectileScale, 1);
			}
		}
		else
		{
			flipped = false;
			transform.localScale = new Vector3(projectileScale, projectileScale, 1);
		}
	}

	public void MediumShake()
	{
		enemyBase.MediumShake();
	}

	/// <summary>
	/// Unity calls this when the renderer is no longer seen by any camera; the projectile is pooled
	/// only if destroyOffscreen is set.
	/// </summary>
	void OnBecameInvisible()
	{
		if (destroyOffscreen)
		{
			if (objectPooler)
			{
				objectPooler.DestroyObject(gameObject);
			}
		}
	}

	/// <summary>
	/// Started from OnEnable; after the wait it switches gravity and sets wobbleAfterGravity, which
	/// allows wobble when waitForGravityChangeBeforeWobble is set.
	/// </summary>
	IEnumerator CorChangeGravityAfterSecs(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		myRigidbody2D.gravityScale = gravityToChangeTo;
		wobbleAfterGravity = true;
	}
}

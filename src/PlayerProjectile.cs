/*
 * Drives one player or ally projectile from the moment it is enabled until it goes back to its
 * pool, covering straight, physics, wobbling and particle-based shots. OnEnable resets the
 * per-shot state, such as lifetime, hit flags, collider, trail and sprite, after a one-time
 * Initialize that caches components and the PlayerControl. Spawners then call
 * InitializeProjectile, and optionally InitializeForce or InitializeGravity, to set the direction
 * and launch data. Update counts down the lifetime and hit interval, FixedUpdate moves the body,
 * and LateUpdate restores the particle hit budget. Trigger and particle collisions go to EnemyHit
 * or HitDebris, which work out damage, show text, play audio and spawn effects, then either stick
 * the arrow or hand the object back to the pooler of whichever side fired it.
 */
using System;
using UnityEngine;

public class PlayerProjectile : MonoBehaviour {
	[Space (10f)]
	public float damageMultiplier = 1.0f;
	/// <summary>
	/// Applied on top of damageMultiplier only when the hit lands on an EnemyHitSpot marked as a
	/// weakness.
	/// </summary>
	public float weaknessMultiplier = 2.3f;
	public bool isFromPlayerAlly;
	/// <summary>
	/// Source of both damage and pooler when isFromPlayerAlly is set; player shots use the
	/// PlayerControl's instead.
	/// </summary>
	public EnemyBase playerAllyEnemyBase;

	[Space (10f)]
	public bool isArrow;
	public bool isChargedArrow;
	public Sprite[] arrowSprites;
	public bool disableCollisionOnHitSpot;
	public TrailRenderer arrowTrail;
	public float lifetime;
	/// <summary>
	/// Copied from lifetime in Initialize and written back into lifetime on every enable, so the
	/// inspector lifetime acts as the duration of each shot.
	/// </summary>
	public float initialLifetime;
	public bool dontCollideWithGround;
	public bool disableOnHit = true;
	public bool disableFlip;
	public bool disableMovement;
	public bool shakeOnEnable;
	public bool pushbackPlayerOnEnable;
	public float pushbackForce;
	/// <summary>
	/// Minimum seconds between trigger hits; OnTriggerEnter2D restarts hitTimer from this value on
	/// every call that gets past the gate, whatever the collider turns out to be.
	/// </summary>
	public float hitInterval;
	bool doOnceAlpha = true;

	/// <summary>
	/// Cleared by a hit unless this is a charged arrow; while false it stops translation, rotation
	/// and enemy-tag hits until the next enable.
	/// </summary>
	bool canHit = true;
	/// <summary>
	/// With disableCollisionOnHitSpot set, this limits the projectile to one hit-spot hit per
	/// enable.
	/// </summary>
	bool canHitEnemyHitSpot = true;
	[HideInInspector]
	public Vector2 direction;
	[HideInInspector]
	public EnemyBase enemyBase;
	float damage;
	bool isInitialized;
	public bool isObjectPooled = true;
	public bool enableTimeStopOnHit = true;
	public float projectileScale = 1.0f;

	[Space (10f)]
	public Vector2 projectileSpeed;
	public bool isPhysicsBased;
	public bool useAddForce;
	public Vector2 projectileForce;
	public bool randomizeBetweentwoVectorForce;
	public Vector2 maxForce;
	public Vector2 attackForce;
	public bool limitMaxVelocity;
	public float maxVelocity;
	/// <summary>
	/// Set on enable only for physics-based projectiles, so the launch velocity or impulse is
	/// applied once, in the first FixedUpdate after that.
	/// </summary>
	bool doOnce;

	[Space (10f)]
	public ParticleSystem attatchedParticle;
	public bool stopEmittingOnSeconds;
	public float secondsFromLifetime;
	public bool particleCanDamage;
	public bool isMultipleParticles;
	/// <summary>
	/// With a value of 3, every third particle collision counts as one damaging hit.
	/// </summary>
	public float numberOfHitsToDamage;
	public bool useMaxNumberOfParticleHits;
	/// <summary>
	/// Cap on damaging hits per particle burst; CheckForParticleHit resets the count once the
	/// particle system is no longer alive.
	/// </summary>
	public int maxParticleHits;
	bool hasStopAttachedParticleEmission;
	int particleHits;
	int timesParticleHasHit;
	float hitTimer;

	public bool isHealParticle;
	public float healAmount;
	public bool hasParticleHealEffect;
	public string healEffect;

	[Space (10f)]
	public bool hasFlipAnimation;

	[Space (10f)]
	public bool isRotatingProjectile;

	[Space (10f)]
	public bool isWobblyProjectile;
	public float wobbleDistance;
	bool haswobbleUp;
	/// <summary>
	/// Set around the position at enable time: y 5 with wobbleDistance 0.5 gives a band from 4.5 to
	/// 5.5.
	/// </summary>
	float maxYWobble;
	float minYWobble;

	[Space (10f)]
	public bool spawnHitEffectOnHit;
	public string hitEffectName;

	[Space (10f)]
	public bool spawnCriticalEffectOnHit;
	public string criticalEffectObject;

	[Space (10f)]
	public bool spawnHitEffectOnHitGround;
	public string hitEffectOnHitGroundName;

	[Space (10f)]
	[Header ("Fade Alpha")]
	public bool hasFade;
	Rigidbody2D myRigidbody2D;
	PlayerControl playerControl;
	Collider2D myCollider2D;
	SpriteRenderer spriterenderer;
	TweenSpriteRendererAlpha tweenSpriteRendererAlpha;

	[Space (10f)]
	[Header ("Audio:")]
	public AudioClip[] audioClips;
	public RoundRobinAudio[] roundRobinAudioClips;
	[Space (10f)]
	public bool playAudioOnHit;
	public bool isOnHitAudioRoundRobin;
	public int playAudioOnHitIndex;
	[Space (10f)]
	public bool playAudioOnHitGround;
	public bool isOnHitGroundRoundRobin;
	public int playAudioOnHitGroundIndex;

	[Space (10f)]
	[Header ("Status Effects")]
	public bool applyBurnEffect;
	public float burnDuration;
	public float burnDPS;
	public Color enemyBurnTintColor;
	[Space (10f)]
	public bool applySlowEffect;
	public float slowDuration;
	public float slowPercentage;
	public Color enemySlowTintColor;

	GameObject objectCollidedWithParticle;
	/// <summary>
	/// Buffer for GetCollisionEvents, first sized from the particle system's maximum particle count
	/// and grown when Unity reports a larger safe size.
	/// </summary>
	ParticleCollisionEvent[] CollisionEvents;
	FallingDebris lastFallingDebris;

	DontGoThroughThings dontGoThroughThings;

	void OnEnable () {
		// Initialize has to run before lifetime is restored below, because it captures
		// initialLifetime from the inspector lifetime on the first enable.
		if (!isInitialized) {
			Initialize ();
		}

		// Arrows reparent themselves onto whatever they hit, so a pooled projectile is moved back
		// under the pooler each time it is reused.
		if (playerControl && isObjectPooled) {
			if (transform.parent != playerControl.objectPooler.transform) {
				transform.parent = playerControl.objectPooler.transform;
			}
		}

		// Particle-damaging projectiles leave the collider as it is, because their hits arrive
		// through OnParticleCollision.
		if (!particleCanDamage) {
			myCollider2D.enabled = true;
		}

		lifetime = initialLifetime;

		if (isPhysicsBased) {
			doOnce = true;
		}

		// Undoes the stop that a previous hit applied to the body.
		myRigidbody2D.simulated = true;

		canHit = true;

		if (hasFade) {
			doOnceAlpha = true;
			tweenSpriteRendererAlpha.FadeInSprite ();
		}

		if (isArrow && arrowSprites.Length > 0) {
			// Restores the in-flight sprite; the stuck sprites use indices from 1 upward.
			spriterenderer.sprite = arrowSprites [0];
		}

		if (arrowTrail) {
			// Clearing removes the trail from the previous flight, so no line is drawn from the
			// old position.
			arrowTrail.Clear ();
			arrowTrail.enabled = true;
		}

		if (isWobblyProjectile) {
			maxYWobble = transform.position.y + wobbleDistance;
			minYWobble = transform.position.y - wobbleDistance;
		}

		if (stopEmittingOnSeconds) {
			hasStopAttachedParticleEmission = false;
		}

		if (shakeOnEnable) {
			playerControl.cameraShaker.WeakShake ();
		}

		// Recoil impulse against the facing direction: facing right with pushbackForce 5 applies
		// (-5, 0) to the player.
		if (pushbackPlayerOnEnable && playerControl) {
			if (playerControl.GetFacingRight ()) {
				playerControl.myRigidbody2D.AddForce (new Vector2 (-pushbackForce, 0f), ForceMode2D.Impulse);
			} else {
				playerControl.myRigidbody2D.AddForce (new Vector2 (pushbackForce, 0f), ForceMode2D.Impulse);
			}
		}

		// Flip uses whatever direction is stored at this point; InitializeProjectile flips again
		// after it sets a new one.
		Flip ();

		hitTimer = 0.0f;
		canHitEnemyHitSpot = true;
	}



	void Initialize () {
		myRigidbody2D = GetComponent<Rigidbody2D> ();
		playerControl = FindObjectOfType<PlayerControl> ();
		myCollider2D = GetComponent<Collider2D> ();

		// Initialize runs once per instance, so this subscription is made only once; it sends the
		// hits detected by DontGoThroughThings through the same trigger handler.
		dontGoThroughThings = GetComponent<DontGoThroughThings> ();
		if (dontGoThroughThings) {
			dontGoThroughThings.Collided += OnTriggerEnter2D;
		}

		initialLifetime = lifetime;
		// When no enemy is assigned, the first EnemyBase found in the scene is used.
		if (!enemyBase) {
			enemyBase = FindObjectOfType<EnemyBase> ();
		}

		transform.localScale = new Vector3 (projectileScale, projectileScale, 1f);

		tempProjectileSpeed = projectileSpeed;

		spriterenderer = GetComponent<SpriteRenderer> ();

		if (hasFade) {
			tweenSpriteRendererAlpha = GetComponent<TweenSpriteRendererAlpha> ();
			// Starts transparent so the sprite is not seen before the fade-in runs on enable.
			spriterenderer.color = new Color (1f, 1f, 1f, 0f);
		}

		if (particleCanDamage) {
			// One slot per possible particle as the starting size for collision event queries.
			CollisionEvents = new ParticleCollisionEvent[attatchedParticle.maxParticles];
		}


		isInitialized = true;

	}

	void Update () {
		HandleLifetimeAndTimers ();
	}

	void FixedUpdate () {
		HandleMovement ();
	}

	void LateUpdate () {
		CheckForParticleHit ();
	}

	/// <summary>
	/// Only pooled projectiles expire here; a projectile with isObjectPooled false never counts
	/// down its lifetime or returns itself.
	/// </summary>
	void HandleLifetimeAndTimers () {
		// The hit interval counts down for every projectile, pooled or not.
		if (hitTimer > 0.0f) {
			hitTimer -= Time.deltaTime;
		}

		if (!isObjectPooled) {
			return;
		}

		if (lifetime > 0.0f) {
			lifetime -= Time.deltaTime;

			// With lifetime 3 and secondsFromLifetime 1, emission stops after about 2 seconds, and
			// particles already alive finish before the object is returned.
			if (stopEmittingOnSeconds) {
				if (!hasStopAttachedParticleEmission) {
					if (attatchedParticle) {
						if (lifetime <= secondsFromLifetime) {
							hasStopAttachedParticleEmission = true;
							attatchedParticle.Stop ();
						}
					}
				}
			}
		} else {
			// Once lifetime reaches zero, a fading projectile starts the fade-out once and is
			// returned only after the tween reports it has finished, which is checked every frame.
			if (hasFade) {
				if (doOnceAlpha) {
					tweenSpriteRendererAlpha.FadeOutSprite ();
					doOnceAlpha = false;
				}

				if (tweenSpriteRendererAlpha.finishedFadingOut) {
					// Alpha and arrow sprite are reset before the return, so the pooled object
					// starts hidden and in flight pose the next time it is used.
					spriterenderer.color = new Color (1f, 1f, 1f, 0f);

					if (isArrow && arrowSprites.Length > 0) {
						spriterenderer.sprite = arrowSprites [0];
					}

					if (!isFromPlayerAlly) {
						if (playerControl.objectPooler) {
							playerControl.objectPooler.DestroyObject (gameObject);
						}
					} else {
						playerAllyEnemyBase.objectPooler.DestroyObject (gameObject);
					}		
				}
			} else {
				if (!isFromPlayerAlly) {
					if (playerControl && playerControl.objectPooler) {
						playerControl.objectPooler.DestroyObject (gameObject);
					}
				} else {
					playerAllyEnemyBase.objectPooler.DestroyObject (gameObject);
				}
			}
		}
	}

	void HandleMovement () {
		if (disableMovement) {
			return;
		}

		// Non-physics projectiles never enter here, because doOnce is only set on enable when
		// isPhysicsBased is true.
		if (doOnce) {
			doOnce = false;

			if (useAddForce) {
				if (!randomizeBetweentwoVectorForce) {
					// The horizontal part of the impulse follows direction.x and the vertical part
					// does not: direction (-1, 0) with force (8, 4) gives (-8, 4).
					myRigidbody2D.AddForce (new Vector2 (direction.x * projectileForce.x, projectileForce.y), ForceMode2D.Impulse);
				} else {
					// Each axis is drawn independently between projectileForce and maxForce.
					myRigidbody2D.AddForce (new Vector2 (direction.x * UnityEngine.Random.Range (projectileForce.x, maxForce.x), 
						UnityEngine.Random.Range (projectileForce.y, maxForce.y)), ForceMode2D.Impulse);
				}
			} else { 
				myRigidbody2D.velocity = new Vector2 (direction.x * projectileSpeed.x, projectileSpeed.y);
			}
		}

		// Wobbling moves by Translate every step, whatever canHit is: it climbs by
		// projectileSpeed.y until it reaches maxYWobble, then descends until it reaches
		// minYWobble.
		if (isWobblyProjectile) {
			if (!haswobbleUp) {
				transform.Translate (direction.x * projectileSpeed.x, projectileSpeed.y, 0.0f);

				if (transform.position.y >= maxYWobble) {
					haswobbleUp = true;
				}
			} else {
				transform.Translate (direction.x * projectileSpeed.x, -projectileSpeed.y, 0.0f);

				if (transform.position.y <= minYWobble) {
					haswobbleUp = false;
				}
			}

		} else if (!isPhysicsBased && canHit) {
			// Translate works in local space once per physics step, so projectileSpeed here is a
			// distance per step, not per second.
			transform.Translate (new Vector2 (direction.x * projectileSpeed.x, projectileSpeed.y));

		} 

		if (isRotatingProjectile && canHit) {
			// Velocity (3, 3) gives 45 degrees, so the sprite points along its path of travel.
			Vector3 forceDirection = myRigidbody2D.velocity;

			// Keep this in Z axis for 2D.
			float angle = Mathf.Atan2 (forceDirection.y, forceDirection.x) * Mathf.Rad2Deg;

			transform.rotation = Quaternion.AngleAxis (angle, Vector3.forward);
		}

		if (limitMaxVelocity) {
			// Limit the bullet's velocity
			if (myRigidbody2D.velocity.magnitude > maxVelocity) {
				// With maxVelocity 10, a velocity of (12, 16), magnitude 20, becomes (6, 8) and
				// keeps its direction.
				myRigidbody2D.velocity = myRigidbody2D.velocity.normalized * maxVelocity;
			}
		}
	}

	Vector2 tempProjectileSpeed;

	void OnTriggerEnter2D (Collider2D other) {
		// Any trigger contact within hitInterval is ignored. A contact outside it restarts the
		// interval, even when the collider then matches none of the branches below.
		if (hitTimer > 0.0f) {
			return;
		} else {
			if (hitTimer <= 0.0f) {
				hitTimer = hitInterval;
			}
		}

		// Arrows skip enemy bodies and only register on hit spots, the level or debris.
		if (other.tag == "Enemy" && canHit && !isArrow) {
			EnemyBase enemyBase;
			enemyBase = other.GetComponent<EnemyBase> ();
			if (enemyBase.isOnHold) {
				return;
			}

			if (!canHitEnemyHitSpot) {
				return;
			}

			if (enemyBase.isFar) {
				return;
			}

			if (enemyBase.invincible) {
				return;
			}

			EnemyHit (enemyBase, other, null);
		} else if (other.tag == "EnemyHitSpot") {
			if (!canHitEnemyHitSpot) {
				return;
			}
			if (disableCollisionOnHitSpot) {
				// Clearing this also blocks the enemy-tag branch above for the rest of the flight.
				canHitEnemyHitSpot = false;
			}

			EnemyHitSpot enemyHitSpot;
			enemyHitSpot = other.GetComponent<EnemyHitSpot> ();
			if (enemyHitSpot.enemyBase.isOnHold) {
				return;
			}

			if (enemyHitSpot.enemyBase.isFar) {
				return;
			}

			if (enemyHitSpot.enemyBase.invincible) {
				return;
			}

			if (playerAllyEnemyBase) {
				Debug.Log ("Has Hit: " + transform.name);
			}

			EnemyHit (enemyHitSpot.enemyBase, other, enemyHitSpot);

		} else if (other.gameObject.layer == LayerMask.NameToLayer ("Level")) {
			if (dontCollideWithGround) {
				return;
			}

			// Hitting the level stops a non-charged projectile; a charged arrow keeps flying.
			if (!isChargedArrow) {
				myRigidbody2D.simulated = false;
				canHit = false;
			}

			if (spawnHitEffectOnHitGround) {
				SpawnObjectAtPosition (hitEffectOnHitGroundName);
			}

			if (playAudioOnHitGround) {
				if (isOnHitGroundRoundRobin) {
					PlayRoundRobinAudio (false);
				} else {
					AudioManager.instance.sfxSource.PlayOneShot (audioClips [playAudioOnHitGroundIndex], AudioManager.instance.sfxVolume);
				}
			}

			if (isArrow) {
				// An arrow sticks in the level by parenting to it and switching to the stuck
				// sprite at index 1.
				transform.parent = other.transform;

				if (arrowSprites.Length > 0) {
					spriterenderer.sprite = arrowSprites [1];
				}
			} else {
				if (disableOnHit) {
					if (isObjectPooled) {
						DestroyPooledObject ();
					}
				}
			}
		} else if (other.tag == "Debris") {
			FallingDebris fallingDebris = other.GetComponent<FallingDebris> ();

			HitDebris (fallingDebris, other);
		}

			
	}

	void OnParticleCollision (GameObject other) {
		// Kept so SpawnObjectAtPosition can query the contact points of this collision.
		objectCollidedWithParticle = other;

		// Heal particles heal only an object that has PlayerControl, then return unless they also
		// deal damage.
		if (isHealParticle) {
			if (other.GetComponent<PlayerControl> ()) {
				HealPlayer (other.GetComponent<PlayerControl> ());
			}
			
			if (!particleCanDamage) {
				return;
			}
		}

		if (particleCanDamage) {
			if (useMaxNumberOfParticleHits && timesParticleHasHit >= maxParticleHits) {
				return;
			}

			// With numberOfHitsToDamage 3 and maxParticleHits 2, collisions 3 and 6 deal damage
			// and later ones are ignored until the count is reset. The count only rises here, so
			// the cap has an effect only when isMultipleParticles is set.
			if (isMultipleParticles) {
				particleHits++;
				if (particleHits >= numberOfHitsToDamage) {
					particleHits = 0;
					timesParticleHasHit++;
				} else {
					return;
				}
			}
			
			// Hit spots are checked before EnemyBase, so a spot's weakness and its own HP apply.
			if (other.GetComponent<EnemyHitSpot> ()) {
				// The enemy is taken from the hit spot the particle collided with.
				EnemyBase enemyBase = other.GetComponent<EnemyHitSpot> ().enemyBase;
				if (enemyBase.isFar || enemyBase.isDead || enemyBase.isOnHold) {
					return;
				}

				if (enemyBase) {
					EnemyHit (enemyBase, other.GetComponent<Collider2D> (), other.GetComponent<EnemyHitSpot> ());
				}
			} else if (other.GetComponent<EnemyBase> ()) {
				EnemyBase enemyBase = other.GetComponent<EnemyBase> ();
				if (enemyBase.isFar || enemyBase.isDead || enemyBase.isOnHold) {
					return;
				}

				EnemyHit (other.GetComponent<EnemyBase> (), other.GetComponent<Collider2D> (), null);
			} else if (other.GetComponent<FallingDebris> ()) {
				FallingDebris fallingDebris = other.GetComponent<FallingDebris> ();
				HitDebris (fallingDebris, other.GetComponent<Collider2D> ());
			}
		}
	}

	void EnemyHit (EnemyBase enemyBase, Collider2D other, EnemyHitSpot enemyHitSpot) {
		if (!enemyBase.isDead) {
			// Player damage comes from the current weapon with a crit roll, then the multipliers
			// with truncation: raw 10, damageMultiplier 1.5 and a weakness spot at 2.3 give
			// (int)34.5 = 34.
			int damage = 0;
			bool isCrit = false;
			if (!isFromPlayerAlly) {
				isCrit = playerControl.IsCrit ();
				damage = playerControl.CalculateCritDamage (playerControl.CheckRawWeaponDamage (playerControl.currentClass), isCrit);
				if (isCrit) {
					playerControl.cameraShaker.LightShake ();
				}

				if (enemyHitSpot != null) {
					if (enemyHitSpot.isWeakness) {
						damage = (int)(damage * damageMultiplier * weaknessMultiplier);
					} else {
						damage = (int)(damage * damageMultiplier);
					}
				} else {
					damage = (int)(damage * damageMultiplier);
				}
			} else {
				// Ally shots use the ally's damage and never crit.
				damage = (int)(playerAllyEnemyBase.GetDamage () * damageMultiplier);
			}

			if (GameDataManager.instance.damageTextEnabled) {
				GameObject newDamageText;
				if (!isFromPlayerAlly) {
					newDamageText = playerControl.objectPooler.GetObject ("Damage Text");
				} else {
					newDamageText = playerAllyEnemyBase.objectPooler.GetObject ("Damage Text");
				}
				DamageText damageText = newDamageText.GetComponent<DamageText> ();
				damageText.SetTextDetails (damage.ToString (), isCrit);
				// Particle hits put the text on the hit spot or the enemy; other projectiles put
				// it where the projectile is.
				if (particleCanDamage) {
					if (enemyHitSpot) {
						damageText.transform.position = enemyHitSpot.transform.position;
					} else {
						damageText.transform.position = enemyBase.transform.position;
					}
				} else {
					damageText.transform.position = transform.position;
				}

				newDamageText.gameObject.SetActive (true);
			}

			if (playAudioOnHit) {
				if (isOnHitAudioRoundRobin) {
					PlayRoundRobinAudio (true);
				} else {
					AudioManager.instance.sfxSource.PlayOneShot (audioClips [playAudioOnHitIndex], AudioManager.instance.sfxVolume);
				}
			}

			if (enemyHitSpot != null) {
				// A hit spot with its own HP takes the damage in place of the enemy. Enemies take
				// knockback along their own facing x, cast to int.
				if (enemyHitSpot.hasHP) {
					enemyHitSpot.DealDamage (damage);
				} else {
					enemyBase.DealDamage (damage, (int)enemyBase.GetDirection ().x, enableTimeStopOnHit, isCrit);
				}
			} else {
				enemyBase.DealDamage (damage, (int)enemyBase.GetDirection ().x, enableTimeStopOnHit, isCrit);
			}

			if (!isChargedArrow) {
				myRigidbody2D.simulated = false;
				canHit = false;
			}

			// isDead is read after the damage is dealt, so the crit effect only shows on an enemy
			// that survived; otherwise the normal hit effect is used.
			if (spawnCriticalEffectOnHit && !enemyBase.isDead && isCrit) {
				SpawnObjectAtPosition (criticalEffectObject);
			} else if (spawnHitEffectOnHit) {
				SpawnObjectAtPosition (hitEffectName);
			}

			if (applyBurnEffect) {
				enemyBase.ApplyBurningEffect (burnDuration, burnDPS, enemyBurnTintColor);
			}

			if (applySlowEffect) {
				enemyBase.ApplySlowEffect (slowDuration, slowPercentage, enemySlowTintColor);
			}

			if (arrowTrail) {
				arrowTrail.enabled = false;
			}
			if (isArrow) {
				// For a target with a composite collider, the arrow is parented to the Bone2D on
				// that object so it follows the skeletal animation.
				if (other.GetComponent<CompositeCollider2D> ()) {
					transform.parent = other.GetComponent<Anima2D.Bone2D> ().transform;
				} else {
					transform.parent = other.transform;
				}

				if (arrowSprites.Length > 0) {
					// Integer Range excludes its maximum, so with three sprites index 1 or 2 is
					// chosen and never the in-flight sprite 0.
					spriterenderer.sprite = arrowSprites [UnityEngine.Random.Range (1, arrowSprites.Length)];
				}
			} else {
				if (disableOnHit) {
					if (isObjectPooled) {
						DestroyPooledObject ();
					}
				}
			}
		}
	}

	void HitDebris (FallingDebris fallingDebris, Collider2D other) {
		// Debris that is already taking damage ignores the hit.
		if (fallingDebris.isTakingDamage) {
			return;
		}

		lastFallingDebris = fallingDebris;
		int damage = 0;

		// Debris damage always comes from the player's weapon, even for ally shots, and never gets
		// the weakness factor.
		bool isCrit = playerControl.IsCrit ();
		damage = playerControl.CalculateCritDamage (playerControl.CheckRawWeaponDamage (playerControl.currentClass), isCrit);
		damage = (int)(damage * damageMultiplier);
		if (isCrit) {
			playerControl.cameraShaker.LightShake ();
		}

		if (GameDataManager.instance.damageTextEnabled) {
			GameObject newDamageText = playerControl.objectPooler.GetObject ("Damage Text");
			DamageText damageText = newDamageText.GetComponent<DamageText> ();
			damageText.SetTextDetails (damage.ToString (), isCrit);
			damageText.transform.position = other.gameObject.transform.position;
			newDamageText.gameObject.SetActive (true);
		}

		fallingDebris.DealDamage (damage);

		// The critical effect replaces the normal hit effect on debris.
		if (spawnCriticalEffectOnHit && isCrit && criticalEffectObject != string.Empty && criticalEffectObject != null) {
			SpawnObjectAtPosition (criticalEffectObject);
		} else if (spawnHitEffectOnHit) {
			SpawnObjectAtPosition (hitEffectName);
		}

		if (!isChargedArrow) {
			myRigidbody2D.simulated = false;
			canHit = false;
		}

		if (playAudioOnHit) {
			if (isOnHitAudioRoundRobin) {
				PlayRoundRobinAudio (true);
			} else {
				AudioManager.instance.sfxSource.PlayOneShot (audioClips [playAudioOnHitIndex], AudioManager.instance.sfxVolume);
			}
		}
		if (arrowTrail) {
			arrowTrail.enabled = false;
		}
		if (isArrow) {
			transform.parent = other.transform;
			// The arrow stays stuck to the debris with the sprite at index 1.
			if (arrowSprites.Length > 0) {
				spriterenderer.sprite = arrowSprites [1];
			}

		} else {
			if (disableOnHit) {
				if (isObjectPooled) {
					DestroyPooledObject ();
				}
			}
		}
	}

	void SpawnObjectAtPosition (string objectName) {
		GameObject newSpawnObject;
		if (!isFromPlayerAlly) {
			newSpawnObject = playerControl.objectPooler.GetObject (objectName);
		} else {
			newSpawnObject = playerAllyEnemyBase.objectPooler.GetObject (objectName);
		}

		if (isArrow) {
			// Arrow effects are placed 2 units along local x: to the right when direction.x is
			// exactly 1, to the left otherwise.
			if (direction.x == 1f) {
				newSpawnObject.transform.localPosition = new Vector3 (transform.localPosition.x + 2f, transform.localPosition.y, transform.localPosition.z);
			} else {
				newSpawnObject.transform.localPosition = new Vector3 (transform.localPosition.x - 2f, transform.localPosition.y, transform.localPosition.z);
			}
		} else {
			if (particleCanDamage) {
				// The buffer is grown to the size Unity needs so that GetCollisionEvents can
				// return every event.
				int safeLength = attatchedParticle.GetSafeCollisionEventSize ();
				if (CollisionEvents.Length < safeLength) {
					CollisionEvents = new ParticleCollisionEvent[safeLength];
				}

				int numCollisionEvents = attatchedParticle.GetCollisionEvents (objectCollidedWithParticle, CollisionEvents);
				int i = 0;
				// Each event overwrites the position, so the effect ends up at the last
				// intersection; with no events it keeps the position it already had.
				while (i < numCollisionEvents) {
					newSpawnObject.transform.localPosition = CollisionEvents [i].intersection;
					i++;
				}
			} else {
				newSpawnObject.transform.localPosition = transform.position;
			}
		}

		newSpawnObject.SetActive (true);
	}

	void HealPlayer(PlayerControl pControl) {
		if (pControl.isDead) {
			return;
		}
		// Clear(false) removes this system's live particles and leaves child systems untouched.
		attatchedParticle.Clear (false);

		if (hasParticleHealEffect) {
			GameObject newDamageText = playerControl.objectPooler.GetObject (healEffect);
			newDamageText.transform.position = pControl.transform.position;
			newDamageText.SetActive (true);
		}

		GameObject newHealText = playerControl.objectPooler.GetObject ("Heal Text");
		DamageText healText = newHealText.GetComponent<DamageText> ();
		// The heal text is placed on the cached player, not on pControl.
		newHealText.transform.position = playerControl.transform.position;
		healText.SetTextDetails (healAmount.ToString (), false);
		pControl.HealPlayer (healAmount);
	}

	void PlayRoundRobinAudio (bool isHit) {
		int randomIndex = 0;
		int useIndex = 0;

		if (isHit) {
			useIndex = playAudioOnHitIndex;
		} else {
			useIndex = playAudioOnHitGroundIndex;
		}

		// The set is chosen by the hit or ground index; a random clip is drawn only when the set
		// has more than one, otherwise index 0 plays.
		if (roundRobinAudioClips [useIndex].audioClips.Length > 1) {
			randomIndex = UnityEngine.Random.Range (0, roundRobinAudioClips [useIndex].audioClips.Length);
		}
		AudioManager.instance.sfxSource.PlayOneShot (roundRobinAudioClips [useIndex].audioClips [randomIndex], AudioManager.instance.sfxVolume);
	}

	public void DestroyPooledObject () {
		if (!isFromPlayerAlly) {
			// Returns the object to the pooler of whichever side fired it.
			playerControl.objectPooler.DestroyObject (gameObject);
		} else {
			playerAllyEnemyBase.objectPooler.DestroyObject (gameObject);
		}
	}

	void CheckForParticleHit () {
		if (!useMaxNumberOfParticleHits) {
			return;
		}

		// Once the attached system has no live particles left, the hit budget is restored for the
		// next burst.
		if (!attatchedParticle.IsAlive ()) {
			if (timesParticleHasHit != 0) {
				timesParticleHasHit = 0;
			}
		}
	}

	public void InitializeProjectile (Vector2 direction) {
		this.direction = direction;
		// Flip follows the new direction so the scale matches the heading.
		Flip ();
	}

	public void InitializeForce (Vector2 newForce, bool isRandom, Vector2 newForce2) {
		// Only stored here; HandleMovement reads them at the next physics launch, and only if
		// useAddForce is set.
		projectileForce = newForce;
		randomizeBetweentwoVectorForce = isRandom;
		maxForce = newForce2;
	}

	public void InitializeGravity (float newGravity) {
		// May be called before the first enable, so the rigidbody is fetched here if Initialize
		// has not run yet.
		if (!myRigidbody2D) {
			myRigidbody2D = GetComponent<Rigidbody2D> ();
		}
		myRigidbody2D.gravityScale = newGravity;
	}

	public void InitializeProjectile (float damage, Vector2 direction) {
		// Same as the other overload, but also stores a damage value.
		this.damage = damage;
		this.direction = direction;
		Flip ();
	}

	void Flip () {
		if (disableFlip) {
			return;
		}

		// Only a direction.x of exactly -1 counts as leftward; rotating projectiles get their
		// heading from rotation, so they keep a positive scale.
		if (direction.x == -1f && !isRotatingProjectile) {
			// dynamite flip
			if (hasFlipAnimation) {
				GetComponent<Animator> ().SetTrigger ("Flip");
			} else {
				transform.localScale = new Vector3 (-projectileScale, projectileScale, 1f);
			}
		} else {
			transform.localScale = new Vector3 (projectileScale, projectileScale, 1f);
		}
	}
}

/*
 * Runs one boss phase as a per-frame state machine driven by EnemyBase, which calls Enter once,
 * then Execute each frame, then Exit. Custom event slot 0 triggers Phase4Magic and slot 1 triggers
 * ShowMagicCircles. HandleBossMainLogic picks two different spell circles and starts a casting
 * animation. Phase4Magic launches both spells and starts the casting countdown. The
 * UnrestrictedTimers methods then drive the delayed projectile waves. Rest, waiting and casting
 * flags gate each other so that only one spell set runs at a time, and the phase ends in
 * HandleRemainingHealth once health reaches zero.
 */
using UnityEngine;

public class CreatorPattern4 : IEnemyState {

	// Boss Main Data
	private EnemyBase enemyBase;

	// Boss Main Variables
	private float attackRestCooldown = 1.0f;
	private bool attackRest = false;
	private float attackRestTimer = 0;
	private float creatorPhase4SetCooldown = 1.2f;
	private bool canCreatorPhase4Set = false;
	private float creatorPhase4SetTimer = 0;
	private int functionCount = 2;
	private float spawnFunctionDelay = 0.3f;
	private bool spawningFunctions = false;
	private float spawnFunctionDelayTimer = 0;
	private int functionCounter = 0;
	private bool creatorFunctionEnabled = false;
	private int protocolCounter = 0;
	private Vector3 protocolPos1;
	private Vector3 protocolPos2;
	private float protocolDelayTimer;
	private bool castingProtocol = false;
	private bool protocolEnabled = false;
	private float creatorBeamDelayTimer;
	private bool castingCreatorBeam = false;
	private Vector3 creatorBeamPos;
	private Vector3 creatorBeamPos2;
	private bool creatorBeamEnabled = false;
	private float teleportTimer = 0;
	private Vector3 newTeleportPosition = Vector3.zero;
	private bool doTeleportOnce = true;
	private bool isTeleporting = false;
	private float repositionCooldown = 5.0f;
	private float repositionTimer = 0;
	private bool canReposition = false;
	private float waitingDuration = 2f;
	private float waitingTimer = 0;
	private float waitBeforeAvoidTimer = 0;

	private int magicCircleIndex = 0;
	private int magicCircleIndex2 = 0;
	private int magicCircleIndex3 = 0;

	// Magic Circles 1 2
	private int magicIndex1 = 0;
	private int magicIndex2 = 0;
	private int randomAnimIndex = 0;
	private bool isCastingMagic = false;
	private float castingTimer = 0;
	private float castingDelay = 9.0f;

	public void Enter(EnemyBase enemyBase) {
		this.enemyBase = enemyBase;

		enemyBase.EvEndAttack += AttackEnded;
		enemyBase.EvEnterAttack += AttackEntered;

		// The array is replaced with eight fresh slots, so any handlers attached to the old slots
		// are dropped. Only slots 0 and 1 are used here.
		enemyBase.EvCustomEvents = new System.Action[8];
		enemyBase.EvCustomEvents[0] += Phase4Magic;
		enemyBase.EvCustomEvents[1] += ShowMagicCircles;

		// Increase difficulty
		if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic) {
			// Heroic shortens the post-attack rest from 1.0 to 0.75 seconds and the casting hold
			// from 9 to 8 seconds. Nightmare lowers these to 0.4 and 7 seconds.
			attackRestCooldown = 0.75f;
			castingDelay = 8.0f;
		} else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare) {
			attackRestCooldown = 0.4f;
			castingDelay = 7.0f;
		}

		// Default settings
		enemyBase.SetGravity(0); // remove gravity
		enemyBase.AdjustEnemyStats();

		// Initial Teleportation
		TeleportToCenter(new Vector3(0,3f,0));

		enemyBase.disableFlip = true;

		// automatically chant when entering phase
		if (enemyBase.customBools[0]) {
			enemyBase.customBools[0] = false;
			// TeleportOut sets waitingTimer to waitingDuration 0.3 seconds later, so this value
			// only covers the teleport window itself.
			waitingTimer = 2.0f;
		}
	}

	public void Execute() {
		if (enemyBase.TargetController.isDead) {
			return;
		}
		HandleBossMainLogic();
		HandleRemainingHealth();

		// Spell-set pacing only advances while the boss is neither attacking nor flinching.
		// Teleports and projectile waves keep running regardless.
		if (!enemyBase.Attack && !enemyBase.Flinch) {
			Timers();
		}
		UnrestrictedTimers();
	}

	private void AttackEntered() {
		
	}
	private void AttackEnded() {
		Rest();
	}

	public void Exit() {
		enemyBase.EvEndAttack -= AttackEnded;
		enemyBase.EvEnterAttack -= AttackEntered;

		enemyBase.EvCustomEvents[0] -= Phase4Magic;
		enemyBase.EvCustomEvents[1] -= ShowMagicCircles;
	}

	public void OnTriggerEnter(Collider2D other) {

	}

	private void HandleBossMainLogic() {
		float attackRange = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);

		// The branches are checked in priority order: the post-teleport wait, then holding an
		// active cast, then starting a new set. A new set therefore never starts while either of
		// the first two is running.
		if (waitingTimer > 0) {
			waitingTimer -= Time.deltaTime;
		} else if (isCastingMagic) {
			// castingTimer was loaded with castingDelay when the set began, but it only counts
			// down after Phase4Magic sets isCastingMagic.
			if (castingTimer > 0) {
				castingTimer -= Time.deltaTime;
			} else {
				if (randomAnimIndex == 0) {
					enemyBase.otherAnimators[1].SetBool("IsCasting1", false);
					enemyBase.otherAnimators[1].SetTrigger("EndCast1");
				} else if (randomAnimIndex == 1) {
					enemyBase.otherAnimators[1].SetBool("IsCasting2", false);
					enemyBase.otherAnimators[1].SetTrigger("EndCast2");
				} else if (randomAnimIndex == 2) {
					enemyBase.otherAnimators[1].SetBool("IsCasting3", false);
					enemyBase.otherAnimators[1].SetTrigger("EndCast3");
				}
				enemyBase.otherSpriteRenderers[1].gameObject.SetActive(false);
				enemyBase.otherSpriteRenderers[2].gameObject.SetActive(false);

				isCastingMagic = false;
			}
		
		}
		else if (canCreatorPhase4Set && HasFinishedAttacking()) {
			canCreatorPhase4Set = false;

			// get new set of magic circles
			magicIndex1 = UnityEngine.Random.Range(0,11);
			magicIndex2 = UnityEngine.Random.Range(0,11);

			// Re-rolls until both indices map to different circles. For example, 1 (slant) and 6
			// (side) both map to circle 0, so that pair is rejected.
			while (GetCorrectMagicCircleIndex(magicIndex2) == GetCorrectMagicCircleIndex(magicIndex1)) {
				magicIndex2 = UnityEngine.Random.Range(0,11);
			}

			magicCircleIndex = magicIndex1;
			magicCircleIndex2 = magicIndex2;
		
			// casting animation
			randomAnimIndex = UnityEngine.Random.Range(0,2);
			if (randomAnimIndex == 0) {
				enemyBase.otherAnimators[1].SetBool("IsCasting1", true);
				enemyBase.otherAnimators[1].SetTrigger("StartCast1");
			} else if (randomAnimIndex == 1) {
				enemyBase.otherAnimators[1].SetBool("IsCasting2", true);
				enemyBase.otherAnimators[1].SetTrigger("StartCast2");
			} else if (randomAnimIndex == 2) {
				enemyBase.otherAnimators[1].SetBool("IsCasting3", true);
				enemyBase.otherAnimators[1].SetTrigger("StartCast3");
			}

			// wait for casting animation to end
			castingTimer = castingDelay;
		}
	}
	
	private void HandleRemainingHealth() {
		if (enemyBase.isDamaged) {
			float healthPercentage = 0;
			float healthCurrent = enemyBase.currentHealth;
			float healthMax = enemyBase.maxHealth;
			// Example: current 0 with max 800 gives 0 percent, which ends the phase. The block
			// runs only on frames where isDamaged is set.
			healthPercentage = (healthCurrent / healthMax) * 100;

			if (healthPercentage <= 0) {
				enemyBase.ZeroVelocity();

				// All three cast animations are cleared, so the flinch plays no matter which cast
				// was active.
				enemyBase.otherAnimators[1].ResetTrigger("StartCast1");
				enemyBase.otherAnimators[1].SetBool("IsCasting1", false);
				enemyBase.otherAnimators[1].ResetTrigger("EndCast1");

				enemyBase.otherAnimators[1].ResetTrigger("StartCast2");
				enemyBase.otherAnimators[1].SetBool("IsCasting2", false);
				enemyBase.otherAnimators[1].ResetTrigger("EndCast2");

				enemyBase.otherAnimators[1].ResetTrigger("StartCast3");
				enemyBase.otherAnimators[1].SetBool("IsCasting3", false);
				enemyBase.otherAnimators[1].ResetTrigger("EndCast3");

				enemyBase.otherSpriteRenderers[1].gameObject.SetActive(false);
				enemyBase.otherSpriteRenderers[2].gameObject.SetActive(false);

				enemyBase.otherAnimators[1].SetTrigger("Flinch");

				enemyBase.PlayRoundRobinAudio(26);

				enemyBase.battleMusicManager.ChangePhase(4);
				enemyBase.TargetController.battleUIHandler.NextPhase();
			}
		}
	}

	private void Timers() {		
		// Attack Cooldown
		if (attackRest) {
			if (attackRestTimer > 0) {
				attackRestTimer -= Time.deltaTime;
			} else {
				attackRest = false;
				enemyBase.enemyData.attackRest = false;
			}
		}

		// While resting, the spell-set cooldown is frozen unless a wait or a cast is in progress.
		if (attackRest && waitingTimer <= 0 && !isCastingMagic) {
			return;
		}

		// Phase 4 Spell
		if (!canCreatorPhase4Set) {
			// The cooldown accumulates upward to 1.2 seconds. It then resets to zero and arms the
			// next set, which HandleBossMainLogic consumes.
			if (creatorPhase4SetTimer < creatorPhase4SetCooldown) {
				creatorPhase4SetTimer += Time.deltaTime;
			} else {
				creatorPhase4SetTimer = 0;
				canCreatorPhase4Set = true;
			}
		}
	}

	// Timers that do not require checking if currently attacking or not
	private void UnrestrictedTimers() {

		// Teleport
		if (teleportTimer > 0) {
			teleportTimer -= Time.deltaTime;
		} else if (!doTeleportOnce) {
			doTeleportOnce = true;
			TeleportOut();
		}
		
		// Spawning Functions
		if (spawningFunctions) {
			if (functionCounter < functionCount) {
				if (spawnFunctionDelayTimer < spawnFunctionDelay) {
					spawnFunctionDelayTimer += Time.deltaTime;
				} else {
					// Resetting to -3 means each function after the first waits 3.3 seconds
					// instead of 0.3. With a count of 2, spawns happen at about 0.3 and 3.6
					// seconds.
					spawnFunctionDelayTimer = -3;
					enemyBase.SpawnProjectile("Creator Function", new Vector3(0, 13.0f, 0));
					functionCounter++;
				}
			} else {
				// The frame after the last spawn clears the counter and stops the sequence.
				functionCounter = 0;
				spawningFunctions = false;
			}
		}

		// Spawning Protocol
		if (castingProtocol) {
			if (protocolDelayTimer > 0) {
				protocolDelayTimer -= Time.deltaTime;
			} else {
				castingProtocol = false;
				// This is the second half of the first protocol set: a mirrored copy spawns at the
				// left-side position one second after the right-side one.
				enemyBase.SpawnProjectile("Creator Protocol 1", protocolPos2);
			}
		}

		// Spawning Beam
		if (castingCreatorBeam) {
			// Counts up for two seconds after the ground warning effects appear. It then drops a
			// beam from height 20 at each warned x.
			if (creatorBeamDelayTimer < 2.0f) {
				creatorBeamDelayTimer += Time.deltaTime;
			} else {
				enemyBase.SpawnDecalAtPosition("Creator Beam", new Vector3(creatorBeamPos.x, 20.0f, 0));
				enemyBase.SpawnDecalAtPosition("Creator Beam", new Vector3(creatorBeamPos2.x, 20.0f, 0));
				castingCreatorBeam = false;
			}
		}
	}

	private bool HasFinishedAttacking() {
		// True when no attack animation is running and the post-attack rest has expired.
		return (!enemyBase.Attack && !attackRest);
	}

	private void Rest() {
		// Called on every attack end. It starts the rest that Timers counts down and that
		// HandleBossMainLogic and the spell-set cooldown respect.
		attackRestTimer = attackRestCooldown;
		attackRest = true;
	}
	private void TeleportToCenter(Vector3 teleportPosition) {
		newTeleportPosition = teleportPosition;

		teleportTimer = 0.3f;
		doTeleportOnce = false;

		if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Archer) {
			// Includes inactive children, so all player projectiles parented to the boss are
			// returned to their pool before it vanishes.
			PlayerProjectile[] projectiles = enemyBase.GetComponentsInChildren<PlayerProjectile>(true);
			foreach (PlayerProjectile playerProj in projectiles) {
				playerProj.DestroyPooledObject();
			}
		}
		
		enemyBase.SpawnDecalAtPosition("Creator Teleport Out", new Vector3(enemyBase.transform.position.x, enemyBase.transform.position.y+1.0f, 0));
		// Both animated parts are hidden during the teleport. TeleportOut reactivates only
		// animator 1.
		enemyBase.otherAnimators[0].gameObject.SetActive(false);
		enemyBase.otherAnimators[1].gameObject.SetActive(false);
	
		isTeleporting = true;
	}

	private void TeleportOut() {
		enemyBase.Attack = false;

		enemyBase.SpawnDecalAtPosition("Creator Teleport In", new Vector3(newTeleportPosition.x, newTeleportPosition.y+1.0f, 0));

		enemyBase.transform.position = newTeleportPosition;
		enemyBase.otherAnimators[1].gameObject.SetActive(true);
		
		enemyBase.PlayRoundRobinAudio(20);

		// This wait makes HandleBossMainLogic pause for two seconds before it can start a spell
		// set.
		waitingTimer = waitingDuration; // wait after teleport in
		isTeleporting = false;
	}

	private void SpawnSideProjectiles() {
		// The rain spawner is placed on the side the boss is not facing. Facing right forces its x
		// negative; otherwise x is forced positive. Its height is kept.
		if (enemyBase.IsFacingRight()) {
			enemyBase.enemyData.makeRainSpawner.transform.position = new Vector3(-Mathf.Abs(enemyBase.enemyData.makeRainSpawner.transform.position.x), enemyBase.enemyData.makeRainSpawner.transform.position.y,0);
		} else {
			enemyBase.enemyData.makeRainSpawner.transform.position = new Vector3(Mathf.Abs(enemyBase.enemyData.makeRainSpawner.transform.position.x), enemyBase.enemyData.makeRainSpawner.transform.position.y, 0);
		}

		enemyBase.enemyData.makeRainSpawner.SpawnProjectilesRandomly(enemyBase.enemyData.makeRainDelay, enemyBase.enemyData.makeRainSpawnAmount, enemyBase.enemyData.isHorizontalMakeRain);
	}

	private void Phase4Magic() {
		ApplyMagic(magicIndex1);
		ApplyMagic(magicIndex2);
		// This starts the countdown that ends the cast in HandleBossMainLogic, so both spells
		// launch before the hold timer runs.
		isCastingMagic = true;
	}

	private void ApplyMagic(int index) {
		// 0 = side projectiles, 1 = slant projectiles, 2 = 3 hadoukens
		// 3 = creator function, 4 = creator protocol, 5 = creator beam
		switch(index) {
			case 0:
			case 6:
				SpawnSideProjectiles();
				break;
			
			case 1:
			case 7:
				StartMakeRainSlantProjectile();
				break;
				
			case 2:
			case 8:
				Hadouken(new Vector3(8,5,0));
				Hadouken(new Vector3(-8,5,0));
				break;
			
			case 3:
			case 9:
				StartCreatorFunction();
				break;
				
			case 4:
			case 10:
				StartCreatorProtocol();
				break;
			
			case 5:
			case 11:
				StartCreatorBeam();
				break;
			
			default:
				break;
		}
	}

	private void ShowMagicCircles() {
		enemyBase.PlayRoundRobinAudio(7); // play global sound

		// The stored rolls are converted in place to circle indices 0 to 4. These index both
		// myColors and otherSprites.
		magicCircleIndex = GetCorrectMagicCircleIndex(magicCircleIndex);
		magicCircleIndex2 = GetCorrectMagicCircleIndex(magicCircleIndex2);

		enemyBase.otherSpriteRenderers[1].color = enemyBase.myColors[magicCircleIndex];
		enemyBase.otherSpriteRenderers[1].sprite = enemyBase.otherSprites[magicCircleIndex];

		enemyBase.otherSpriteRenderers[2].color = enemyBase.myColors[magicCircleIndex2];
		enemyBase.otherSpriteRenderers[2].sprite = enemyBase.otherSprites[magicCircleIndex2];

		enemyBase.otherSpriteRenderers[1].gameObject.SetActive(true);
		enemyBase.otherSpriteRenderers[2].gameObject.SetActive(true);
	}

	private int GetCorrectMagicCircleIndex(int input) {
		// Side and slant projectiles share circle 0, which is why the roll loop never pairs them.
		if (input == 0 || input == 6) { // Rain of Light
			return 0;
		}
		if (input == 1 || input == 7) { // Rain of Light
			return 0;
		}
		if (input == 2 || input == 8) { // Hadouken
			return 1;
		}
		if (input == 3 || input == 9) { // Creator Function
			return 2;
		}
		if (input == 4 || input == 10) { // Creator Protocol
			return 3;
		}
		if (input == 5 || input == 11) { // Creator Beam
			return 4;
		}
		// Any value outside 0 to 11 falls back to circle 0.
		return 0;
	}

	private void Hadouken(Vector3 newPos) {
		enemyBase.SpawnProjectile("Creator Hadouken Projectile", newPos);
	}

	private void StartMakeRainSlantProjectile() {
		ProjectileSpawner spawner = enemyBase.GetMakeRainSpawner("Creator Slant Projectile");
		// Spawns 10 slant projectiles with a 1 second delay setting. This uses a spawner looked up
		// by name, separate from the side-projectile spawner.
		spawner.SpawnProjectilesRandomly(1.0f, 10, true);
	}

	private void StartCreatorFunction() {
		// Only arms the sequence. UnrestrictedTimers performs the two spawns over the following
		// frames.
		spawningFunctions = true;
		functionCounter = 0;
		spawnFunctionDelayTimer = 0;
	}

	private void StartCreatorProtocol() {
		// Successive casts rotate through three protocol variants. The first variant uses random x
		// positions and a delayed second spawn; the other two use fixed positions.
		if (protocolCounter == 0) {
			// randomizing spawn positions only applies to first set
			int tempX1 = UnityEngine.Random.Range(8,13);
			int tempX2 = UnityEngine.Random.Range(-8,-13);
			protocolPos1 = new Vector3(tempX1, 8.0f,0);
			protocolPos2 = new Vector3(tempX2, 8.0f,0);

			protocolDelayTimer = 1.0f;
			enemyBase.SpawnProjectile("Creator Protocol 1", protocolPos1);
			castingProtocol = true;
		} else if (protocolCounter == 1) {
			enemyBase.SpawnProjectile("Creator Protocol 2", new Vector3(10, -1.3f,0));
		} else if (protocolCounter == 2) {
			enemyBase.SpawnProjectile("Creator Protocol 3", new Vector3(8,8,0));
		}

		// Protocol counter incremenets
		protocolCounter++;
		// Wraps after the third variant, so the cycle goes 0, 1, 2, 0.
		if (protocolCounter > 2) {
			protocolCounter = 0;
		}
	}

	private void StartCreatorBeam() {
		// The upper bound is excluded, so the beams land at integer x from -14 to -9 and from 8 to
		// 13.
		int randomX1 = UnityEngine.Random.Range(-14,-8);
		int randomX2 = UnityEngine.Random.Range(8,14);

		creatorBeamPos = new Vector3(randomX1, -1.86f, 0);
		creatorBeamPos2 = new Vector3(randomX2, -1.86f, 0);

		// Warning effects are placed at ground height. The actual beams follow two seconds later
		// at the same x positions.
		enemyBase.SpawnDecalAtPosition("Creator Beam Effect", creatorBeamPos);
		enemyBase.SpawnDecalAtPosition("Creator Beam Effect", creatorBeamPos2);

		creatorBeamDelayTimer = 0;
		castingCreatorBeam = true;
	}
}

/*
 * Runs one attack phase of a boss as an IEnemyState. Enter binds handlers to enemyBase, Exit
 * unbinds them, and Execute runs every frame. Each frame HandleBossMainLogic picks at most one
 * action by fixed priority, while Timers and UnrestrictedTimers count down cooldowns and delayed
 * spawns. Attacks are started by animator triggers, and the projectiles appear only when the
 * animation calls back through EvCustomEvents. The class also watches health and, when it reaches
 * zero, stops everything and moves the battle music and UI to phase 2.
 */
using DG.Tweening;
using UnityEngine;

public class CreatorPattern2: IEnemyState
{
	public CreatorPattern2() { }

	EnemyBase enemyBase;
	/// <summary>
	/// Seconds of rest after an ordinary attack ends (see Rest); Enter lowers this and the other
	/// cooldowns on Heroic and Nightmare.
	/// </summary>
	float attackRestCooldown = 0.75f;
	bool attackRest;
	float attackRestTimer;
	/// <summary>
	/// Each attack uses a cooldown, a ready flag and a timer: Timers counts the timer up to the
	/// cooldown while the flag is false, then sets the flag and zeroes the timer, and
	/// HandleBossMainLogic clears the flag when it fires that attack.
	/// </summary>
	float chopCooldown = 1.5f;
	bool canChop;
	float chopTimer;
	float kickCooldown = 0.75f;
	bool canKick;
	float kickTimer;
	float headbuttCooldown = 1.65f;
	bool canHeadbutt;
	float headbuttTimer;
	float diveCooldown = 1.9f;
	bool canDive;
	float diveTimer;
	/// <summary>
	/// The *Enabled flags gate both the cooldown ticking in Timers and the choice in
	/// HandleBossMainLogic, so a disabled attack neither recharges nor fires.
	/// </summary>
	bool diveEnabled;
	float smackCooldown = 2.15f;
	bool canSmack;
	float smackTimer;
	float chickenWalkCooldown = 2f;
	bool canChickenWalk;
	float chickenWalkTimer;
	bool isChickenWalking;
	/// <summary>
	/// Number of charges done in the current chicken walk; the walk ends once this reaches 3.
	/// </summary>
	int chickenWalkCounter;
	float chargingDelayTimer;
	bool doOnceChickenWalkDelay;
	bool doChickenWalkEndOnce;
	bool isEndChickenWalk;
	/// <summary>
	/// Move speed saved before the chicken walk sets it to 12, restored when the walk ends or the
	/// health check fires.
	/// </summary>
	float tempMoveSpeedHolder;
	bool chickenWalkEnabled;
	float hadoukenCooldown = 2f;
	bool canHadouken;
	float hadoukenTimer;
	bool hadoukenEnabled;
	float spawnSideProjectilesCooldown = 4f;
	bool canSpawnSideProjectiles;
	float spawnSideProjectilesTimer;
	bool spawnSideProjectilesEnabled;
	float spawnSlantProjectilesCooldown = 4f;
	bool canSpawnSlantProjectiles;
	float spawnSlantProjectilesTimer;
	bool spawnSlantProjectilesEnabled;
	float creatorFunctionCooldown = 5f;
	bool canCreatorFunction;
	float creatorFunctionTimer;
	bool spawningFunctions;
	/// <summary>
	/// Functions spawned per cast, one after another, by UnrestrictedTimers.
	/// </summary>
	int functionCount = 3;
	float spawnFunctionDelay = 0.3f;
	float spawnFunctionDelayTimer;
	int functionCounter;
	bool creatorFunctionEnabled;

	float creatorProtocolCooldown = 1.0f;
	bool canCreatorProtocol = false;
	float creatorProtocolTimer;
	int protocolCounter;
	/// <summary>
	/// Protocol cast 0 spawns at protocolPos1 at once and at protocolPos2 after protocolDelayTimer
	/// runs out.
	/// </summary>
	Vector3 protocolPos1;
	Vector3 protocolPos2;
	float protocolDelayTimer;
	bool castingProtocol;
	bool protocolEnabled = false;

	float creatorBeamCooldown = 3f;
	bool canCreatorBeam = false;
	float creatorBeamTimer;
	float creatorBeamDelayTimer;
	bool castingCreatorBeam;
	Vector3 creatorBeamPos;
	bool creatorBeamEnabled;

	bool doTeleportOnce = true;
	float teleportTimer;
	Vector3 newTeleportPosition;
	bool isTeleporting;

	float repositionCooldown = 5f;
	bool canReposition = false;
	float repositionTimer;

	/// <summary>
	/// Idle time set by TeleportOut; while waitingTimer is positive HandleBossMainLogic does
	/// nothing but count it down.
	/// </summary>
	float waitingDuration = 2.0f;
	float waitingTimer;
	/// <summary>
	/// Short pause before walking resumes; StopWalking resets it to 0.2 s every frame it runs, so
	/// the boss must leave the stop branch for 0.2 s before moving.
	/// </summary>
	float waitBeforeAvoidTimer;

	/// <summary>
	/// Picks the color and sprite that ShowSideMagicCircle uses; it is set when a magic trigger
	/// fires, before the animation raises the event.
	/// </summary>
	int magicCircleIndex = 0;

	/// <summary>
	/// Set by the magic-circle event, so AttackEnded can give a fixed 2 s rest after a spell
	/// instead of attackRestCooldown.
	/// </summary>
	bool hasCastMagic = false;

	public void Enter(EnemyBase enemyBase)
	{
		this.enemyBase = enemyBase;
		enemyBase.EvEndAttack += AttackEnded;
		enemyBase.EvEnterAttack += AttackEntered;

		// Replaces the array with eight new slots, so the index each handler is bound to here must
		// match the index used to raise it; Exit removes the same handlers by the same indices.
		enemyBase.EvCustomEvents = new System.Action[8];
		enemyBase.EvCustomEvents[0] += SpawnSideProjectiles;
		enemyBase.EvCustomEvents[1] += ShowSideMagicCircle;
		enemyBase.EvCustomEvents[2] += OnStartChickenWalk;
		enemyBase.EvCustomEvents[3] += Hadouken;
		enemyBase.EvCustomEvents[4] += StartMakeRainSlantProjectile;
		enemyBase.EvCustomEvents[5] += StartCreatorFunction;
		enemyBase.EvCustomEvents[6] += StartCreatorProtocol;
		enemyBase.EvCustomEvents[7] += StartCreatorBeam;		

		if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
		{
			attackRestCooldown = 0.65f;
			chopCooldown = 1.2f;
			kickCooldown = 0.65f;
			headbuttCooldown = 1.4f;
			smackCooldown = 1.6f;
			diveCooldown = 1.7f;
			chickenWalkCooldown = 2;
			hadoukenCooldown = 1.3f;
			spawnSideProjectilesCooldown = 2.3f;
			spawnSlantProjectilesCooldown = 2.3f;
		}
		else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
		{
			attackRestCooldown = 0.4f;
			chopCooldown = 0.6f;
			kickCooldown = 0.4f;
			headbuttCooldown = 0.8f;
			smackCooldown = 1.0f;
			diveCooldown = 1.25f;
			chickenWalkCooldown = 2;
			hadoukenCooldown = 0.8f;
			spawnSideProjectilesCooldown = 1.8f;
			spawnSlantProjectilesCooldown = 1.8f;
		}




		// Speed is saved before AdjustEnemyStats runs, so later restores put back this
		// pre-adjustment value.
		tempMoveSpeedHolder = enemyBase.moveSpeed;
		enemyBase.AdjustEnemyStats();

		diveEnabled = true;
		hadoukenEnabled = true;
		spawnSlantProjectilesEnabled = true;
		spawnSideProjectilesEnabled = true;
		// Hadouken and side projectiles start ready, so they can be chosen on the first frame with
		// no cooldown wait.
		canHadouken = true;
		canSpawnSideProjectiles = true;

		// A one-shot flag from enemyBase: it is consumed here and makes the boss idle for 2 s on
		// entry.
		if (enemyBase.customBools[0])
		{
			enemyBase.customBools[0] = false;
			waitingTimer = 2;
		}
	}

	public void Execute()
	{
		// While the target is dead nothing runs, so all timers and cooldowns are frozen.
		if (enemyBase.TargetController.isDead)
		{
			return;
		}


		HandleBossMainLogic();
		HandleRemainingHealth();


		// Cooldowns recharge only while the boss is not attacking, not flinching and not chicken
		// walking; the delayed spawns in UnrestrictedTimers tick in every case.
		if (!enemyBase.Attack && !enemyBase.Flinch && !isChickenWalking)
		{
			Timers();
		}

		UnrestrictedTimers();
	}

	private void AttackEntered()
	{
	}

	/// <summary>
	/// Called when an attack ends. A spell rests 2 s; any other attack rests attackRestCooldown. A
	/// chicken walk is closed only after its end animation has set isEndChickenWalk.
	/// </summary>
	private void AttackEnded()
	{
		if (hasCastMagic)
		{
			hasCastMagic = false;
			attackRestTimer = 2;
			attackRest = true;
		}
		else
		{
			Rest();
		}

		if (isEndChickenWalk)
		{
			isEndChickenWalk = false;
			isChickenWalking = false;
			enemyBase.otherAnimators[0].SetBool("IsWalkingHeadbutt", false);
			enemyBase.moveSpeed = tempMoveSpeedHolder;
			enemyBase.DisableAttackColliderObject(4);
		}
	}

	public void Exit()
	{
		enemyBase.EvEndAttack -= AttackEnded;
		enemyBase.EvEnterAttack -= AttackEntered;

		enemyBase.EvCustomEvents[0] -= SpawnSideProjectiles;
		enemyBase.EvCustomEvents[1] -= ShowSideMagicCircle;
		enemyBase.EvCustomEvents[2] -= OnStartChickenWalk;
		enemyBase.EvCustomEvents[3] -= Hadouken;
		enemyBase.EvCustomEvents[4] -= StartMakeRainSlantProjectile;
		enemyBase.EvCustomEvents[5] -= StartCreatorFunction;
		enemyBase.EvCustomEvents[6] -= StartCreatorProtocol;
		enemyBase.EvCustomEvents[7] -= StartCreatorBeam;
	}

	public void OnTriggerEnter(Collider2D other)
	{
		
	}

	/// <summary>
	/// Chooses one action per frame in this order: idle wait, an ongoing chicken walk, spells
	/// (beam, protocol, function, slant rain, hadouken, side rain), starting a chicken walk, then
	/// melee by distance (smack within 6, dive between 7 and 12, headbutt, kick and chop within 5),
	/// and last the rest, approach or stop movement.
	/// </summary>
	private void HandleBossMainLogic()
	{
		float distanceFromTarget = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);


		if (waitingTimer > 0)
		{
			waitingTimer -= Time.deltaTime;
		}
		else if (isChickenWalking)
		{
			// During the walk the boss moves each frame. Coming within 6 units sets a 1.2 s delay;
			// when the delay runs out the counter is raised and the boss turns. Past x of ±15.5 it
			// turns with a 0.3 s delay. Example: three close passes bring the counter from 0 to 3.
			if (chickenWalkCounter < 3)
			{
				if (chargingDelayTimer > 0)
				{
					chargingDelayTimer -= Time.deltaTime;
				}
				else
				{
					if (doOnceChickenWalkDelay)
					{
						doOnceChickenWalkDelay = false;
						chickenWalkCounter++;
						enemyBase.DoFlip();
					}

					if (enemyBase.transform.position.x > 15.5f || enemyBase.transform.position.x < -15.5f)
					{
						enemyBase.DoFlip();
						chargingDelayTimer = 0.3f;
					}

					if (distanceFromTarget < 6)
					{
						chargingDelayTimer = 1.2f;
						doOnceChickenWalkDelay = true;
					}
				}
				enemyBase.MoveHorizontal(true);
			}
			else
			{
				// The end trigger is set only once; speed and animator state are restored later in
				// AttackEnded.
				if (!doChickenWalkEndOnce)
				{
					doChickenWalkEndOnce = true;
					enemyBase.otherAnimators[0].SetTrigger("EndWalkingHeadButt");
					isEndChickenWalk = true;
				}
			}
		}
		else if (canCreatorBeam && HasFinishedAttacking() && creatorBeamEnabled)
		{
			canCreatorBeam = false;
			magicCircleIndex = 4;
			enemyBase.otherAnimators[0].SetTrigger("Magic4");
		}
		else if (canCreatorProtocol && HasFinishedAttacking() && protocolEnabled)
		{
			canCreatorProtocol = false;
			magicCircleIndex = 3;
			enemyBase.otherAnimators[0].SetTrigger("Magic5");
		}
		else if (canCreatorFunction && HasFinishedAttacking() && creatorFunctionEnabled)
		{
			canCreatorFunction = false;
			magicCircleIndex = 2;
			enemyBase.otherAnimators[0].SetTrigger("Magic3");
		}
		else if (canSpawnSlantProjectiles && HasFinishedAttacking() && spawnSlantProjectilesEnabled)
		{
			canSpawnSlantProjectiles = false;
			magicCircleIndex = 0;
			enemyBase.otherAnimators[0].SetTrigger("Magic2");
		}
		else if (canHadouken && HasFinishedAttacking() && hadoukenEnabled)
		{
			canHadouken = false;
			magicCircleIndex = 1;
			enemyBase.otherAnimators[0].SetTrigger("Hadouken");
		}
		else if (canSpawnSideProjectiles && HasFinishedAttacking() && spawnSideProjectilesEnabled)
		{
			canSpawnSideProjectiles = false;
			magicCircleIndex = 0;
			enemyBase.otherAnimators[0].SetTrigger("Magic1");
		}
		else if (canChickenWalk && HasFinishedAttacking() && chickenWalkEnabled)
		{
			canChickenWalk = false;
			chickenWalkCounter = 0;
			doChickenWalkEndOnce = false;
			chargingDelayTimer = 0;
			doOnceChickenWalkDelay = false;
			enemyBase.otherAnimators[0].SetBool("IsWalkingHeadbutt", true);
			enemyBase.otherAnimators[0].SetTrigger("StartWalkingHeadbutt");
			tempMoveSpeedHolder = enemyBase.moveSpeed;
			enemyBase.moveSpeed = 12;
		}
		else if (canSmack && distanceFromTarget <= 6 && HasFinishedAttacking())
		{
			canSmack = false;
			enemyBase.otherAnimators[0].SetTrigger("Smack");
		}
		else if (canDive && distanceFromTarget > 7 && distanceFromTarget < 12 && HasFinishedAttacking() && diveEnabled)
		{
			canDive = false;
			enemyBase.otherAnimators[0].SetTrigger("Dive");
		}
		else if (canHeadbutt && distanceFromTarget <= 5 && HasFinishedAttacking())
		{
			canHeadbutt = false;
			enemyBase.otherAnimators[0].SetTrigger("Headbutt");
		}
		else if (canKick && distanceFromTarget <= 5 && HasFinishedAttacking())
		{
			canKick = false;
			enemyBase.otherAnimators[0].SetTrigger("Kick");
		}
		else if (canChop && distanceFromTarget <= 5 && HasFinishedAttacking())
		{
			canChop = false;
			enemyBase.otherAnimators[0].SetTrigger("Chop");
		}
		else if (!enemyBase.Attack && attackRest)
		{
			if (waitBeforeAvoidTimer > 0)
			{
				waitBeforeAvoidTimer -= Time.deltaTime;
			}
			else if (distanceFromTarget < 7)
			{
				WalkBack();
			}
			else
			{
				StopWalking();
			}
		}
		else if (!enemyBase.Attack && distanceFromTarget > 3)
		{
			if (waitBeforeAvoidTimer > 0)
			{
				waitBeforeAvoidTimer -= Time.deltaTime;
			}
			else
			{
				MoveTowards();
			}
		}
		else
		{
			StopWalking();
		}
	}

	private void HandleRemainingHealth()
	{
		// Works out current health as a percent of max: enemyBase.currentHealth divided by
		// enemyBase.maxHealth, times 100, whatever the locals are called. Example: 0 of 800 gives
		// 0, which starts the phase change.
		if (enemyBase.isDamaged)
		{
			float remainingHealthPercentage = 0;
			float maxHealth = enemyBase.currentHealth;
			float currentHealth = enemyBase.maxHealth;
			remainingHealthPercentage = (maxHealth / currentHealth) * 100;

			// On zero health it stops movement, clears all walk bools and pending attack triggers,
			// plays Flinch, restores speed, turns off attack colliders and tells the music and
			// battle UI to go to phase 2.
			if (remainingHealthPercentage <= 0)
			{
				enemyBase.ZeroVelocity();

				enemyBase.otherAnimators[0].SetBool("IsWalking", false);
				enemyBase.otherAnimators[0].SetBool("IsWalkingBack", false);
				enemyBase.otherAnimators[0].SetBool("IsWalkingHeadbutt", false);

				enemyBase.otherAnimators[0].ResetTrigger("Chop");
				enemyBase.otherAnimators[0].ResetTrigger("Kick");
				enemyBase.otherAnimators[0].ResetTrigger("Headbutt");
				enemyBase.otherAnimators[0].ResetTrigger("Dive");
				enemyBase.otherAnimators[0].ResetTrigger("StartWalkingHeadbutt");
				enemyBase.otherAnimators[0].ResetTrigger("EndWalkingHeadButt");
				enemyBase.otherAnimators[0].ResetTrigger("Hadouken");
				enemyBase.otherAnimators[0].ResetTrigger("Magic1");
				enemyBase.otherAnimators[0].ResetTrigger("Magic2");
				enemyBase.otherAnimators[0].ResetTrigger("Magic3");
				enemyBase.otherAnimators[0].ResetTrigger("Magic4");
				enemyBase.otherAnimators[0].ResetTrigger("Magic5");
				enemyBase.otherAnimators[0].ResetTrigger("Magic6");
				enemyBase.otherAnimators[0].SetTrigger("Flinch");

				enemyBase.otherParticleSystems[0].Stop();
				enemyBase.moveSpeed = tempMoveSpeedHolder;
				enemyBase.DisableAttackColliders();

				enemyBase.PlayRoundRobinAudio(26);


				enemyBase.battleMusicManager.ChangePhase(2);
				enemyBase.TargetController.battleUIHandler.NextPhase();
			}
		}
	}

	private void Timers()
	{
		#region Other
		if (attackRest)
		{
			if (attackRestTimer > 0)
			{
				attackRestTimer -= Time.deltaTime;
			}
			else
			{
				attackRest = false;
				enemyBase.enemyData.attackRest = false;
			}
		}

		// While resting, the cooldowns below stop recharging, unless the idle wait is still
		// running.
		if (attackRest && waitingTimer <= 0)
		{
			return;
		}

		if (!canChop)
		{
			if (chopTimer < chopCooldown)
			{
				chopTimer += Time.deltaTime;
			}
			else
			{
				chopTimer = 0;
				canChop = true;
			}
		}

		if (!canKick)
		{
			if (kickTimer < kickCooldown)
			{
				kickTimer += Time.deltaTime;
			}
			else
			{
				kickTimer = 0;
				canKick = true;
			}
		}

		if (!canHeadbutt)
		{
			if (headbuttTimer < headbuttCooldown)
			{
				headbuttTimer += Time.deltaTime;
			}
			else
			{
				headbuttTimer = 0;
				canHeadbutt = true;
			}
		}

		if (!canDive && diveEnabled)
		{
			if (diveTimer < diveCooldown)
			{
				diveTimer += Time.deltaTime;
			}
			else
			{
				diveTimer = 0;
				canDive = true;
			}
		}

		if (!canSmack)
		{
			if (smackTimer < smackCooldown)
			{
				smackTimer += Time.deltaTime;
			}
			else
			{
				smackTimer = 0;
				canSmack = true;
			}
		}

		if (!canChickenWalk && chickenWalkEnabled)
		{
			if (chickenWalkTimer < chickenWalkCooldown)
			{
				chickenWalkTimer += Time.deltaTime;
			}
			else
			{
				chickenWalkTimer = 0;
				canChickenWalk = true;
			}
		}

		if (!canSpawnSideProjectiles && spawnSideProjectilesEnabled)
		{
			if (spawnSideProjectilesTimer < spawnSideProjectilesCooldown)
			{
				spawnSideProjectilesTimer += Time.deltaTime;
			}
			else
			{
				spawnSideProjectilesTimer = 0;
				canSpawnSideProjectiles = true;
			}
		}

		if (!canHadouken && hadoukenEnabled)
		{
			if (hadoukenTimer < hadoukenCooldown)
			{
				hadoukenTimer += Time.deltaTime;
			}
			else
			{
				hadoukenTimer = 0;
				canHadouken = true;
			}
		}

		if (!canSpawnSlantProjectiles && spawnSlantProjectilesEnabled)
		{
			if (spawnSlantProjectilesTimer < spawnSlantProjectilesCooldown)
			{
				spawnSlantProjectilesTimer += Time.deltaTime;
			}
			else
			{
				spawnSlantProjectilesTimer = 0;
				canSpawnSlantProjectiles = true;
			}
		}

		if (!canCreatorFunction && creatorFunctionEnabled)
		{
			if (creatorFunctionTimer < creatorFunctionCooldown)
			{
				creatorFunctionTimer += Time.deltaTime;
			}
			else
			{
				creatorFunctionTimer = 0;
				canCreatorFunction = true;
			}
		}

		if (!canCreatorProtocol && protocolEnabled)
		{
			if (creatorProtocolTimer < creatorProtocolCooldown)
			{
				creatorProtocolTimer += Time.deltaTime;
			}
			else
			{
				creatorProtocolTimer = 0;
				canCreatorProtocol = true;
			}
		}

		if (!canCreatorBeam && creatorBeamEnabled)
		{
			if (creatorBeamTimer < creatorBeamCooldown)
			{
				creatorBeamTimer += Time.deltaTime;
			}
			else
			{
				creatorBeamTimer = 0;
				canCreatorBeam = true;
			}
		}
		#endregion

	}

	private void UnrestrictedTimers()
	{
		// Spawns the functions one at a time. The first waits spawnFunctionDelay (0.3 s); after
		// each spawn the timer drops to -3, so each later one waits 3.3 s. With functionCount 3
		// they appear near 0.3 s, 3.6 s and 6.9 s, and the next frame resets the state.
		if (spawningFunctions)
		{
			if (functionCounter < functionCount)
			{
				if (spawnFunctionDelayTimer < spawnFunctionDelay)
				{
					spawnFunctionDelayTimer += Time.deltaTime;
				}
				else
				{
					spawnFunctionDelayTimer = -3;
					enemyBase.SpawnProjectile("Creator Function", new Vector3(0, 13, 0));
					functionCounter++;
				}

			}
			else
			{
				functionCounter = 0;
				spawningFunctions = false;
			}
		}

		// Second half of protocol cast 0: after the 1 s delay the same projectile is spawned at
		// protocolPos2.
		if (castingProtocol)
		{
			if (protocolDelayTimer > 0)
			{
				protocolDelayTimer -= Time.deltaTime;
			}
			else
			{
				castingProtocol = false;
			
				enemyBase.SpawnProjectile("Creator Protocol 1", protocolPos2);
			}
		}

		// The beam comes 2 s after its warning effect, at the stored x with y fixed at 20.
		if (castingCreatorBeam)
		{
			if (creatorBeamDelayTimer < 2)
			{
				creatorBeamDelayTimer += Time.deltaTime;
			}
			else
			{
				enemyBase.SpawnDecalAtPosition("Creator Beam", new Vector3(creatorBeamPos.x, 20, 0));
				castingCreatorBeam = false;
			}
		}
	}

	/// <summary>
	/// True only when the boss is neither attacking nor resting; every attack choice except the
	/// ongoing chicken walk needs this.
	/// </summary>
	private bool HasFinishedAttacking()
	{
		if (!enemyBase.Attack && !attackRest)
		{
			return true;
		}
		return false;
	}

	private void MoveTowards()
	{
		enemyBase.MoveHorizontal();
		enemyBase.otherAnimators[0].SetBool("IsWalkingBack", false);
		enemyBase.otherAnimators[0].SetBool("IsWalking", true);
	}

	private void WalkBack()
	{
		enemyBase.AvoidTargetHorizontaly();
		enemyBase.otherAnimators[0].SetBool("IsWalking", false);
		enemyBase.otherAnimators[0].SetBool("IsWalkingBack", true);
	}

	private void StopWalking()
	{
		waitBeforeAvoidTimer = 0.2f;
		enemyBase.otherAnimators[0].SetBool("IsWalking", false);
		enemyBase.otherAnimators[0].SetBool("IsWalkingBack", false);
	}

	private void Rest()
	{
		attackRestTimer = attackRestCooldown;
		attackRest = true;
	}

	/// <summary>
	/// Saves the destination, hides the animator object behind a teleport-out effect and marks the
	/// teleport as in progress. For the Archer it first returns every PlayerProjectile under the
	/// boss to its pool.
	/// </summary>
	private void TeleportToCenter(Vector3 teleportPosition)
	{
		newTeleportPosition = teleportPosition;
		teleportTimer = 0.3f;
		doTeleportOnce = false;

		if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Archer)
		{
			PlayerProjectile[] playerProjectiles = enemyBase.GetComponentsInChildren<PlayerProjectile>(true);
			foreach (PlayerProjectile playerProjectile in playerProjectiles)
			{
				playerProjectile.DestroyPooledObject();
			}
		}

		enemyBase.SpawnDecalAtPosition("Angel Teleport Out", enemyBase.transform.position);
		enemyBase.otherAnimators[0].gameObject.SetActive(false);
		isTeleporting = true;
	}

	/// <summary>
	/// Ends the teleport: clears Attack, moves the boss with a teleport-in effect, shows the
	/// animator again and starts the waitingDuration idle.
	/// </summary>
	private void TeleportOut()
	{
		enemyBase.Attack = false;
		enemyBase.SpawnDecalAtPosition("Angel Teleport In", newTeleportPosition);
		enemyBase.transform.position = newTeleportPosition;
		enemyBase.otherAnimators[0].gameObject.SetActive(true);
		waitingTimer = waitingDuration;
		isTeleporting = false;
	}

	#region CUSTOM EVENTS

	private void SpawnSideProjectiles()
	{
		// Puts the spawner on the side opposite the boss's facing (negative x when facing right,
		// positive otherwise), keeping its distance and height, then starts the random spawn with
		// the settings from enemyData.
		if (enemyBase.IsFacingRight())
		{
			enemyBase.enemyData.makeRainSpawner.transform.position = new Vector3(-Mathf.Abs(enemyBase.enemyData.makeRainSpawner.transform.position.x), enemyBase.enemyData.makeRainSpawner.transform.position.y, 0);
		}
		else
		{
			enemyBase.enemyData.makeRainSpawner.transform.position = new Vector3(Mathf.Abs(enemyBase.enemyData.makeRainSpawner.transform.position.x), enemyBase.enemyData.makeRainSpawner.transform.position.y, 0);
		}
		enemyBase.enemyData.makeRainSpawner.SpawnProjectilesRandomly(enemyBase.enemyData.makeRainDelay, enemyBase.enemyData.makeRainSpawnAmount, enemyBase.enemyData.isHorizontalMakeRain);
	}

	private void ShowSideMagicCircle()
	{
		// Indexes myColors and otherSprites with magicCircleIndex, so both arrays need an entry
		// for each index from 0 to 4 that the triggers set. Resetting the trigger before setting
		// it avoids a stale queued Show.
		enemyBase.otherSpriteRenderers[0].color = enemyBase.myColors[magicCircleIndex];
		enemyBase.otherSpriteRenderers[0].sprite = enemyBase.otherSprites[magicCircleIndex];
		enemyBase.otherAnimators[2].ResetTrigger("Show");
		enemyBase.otherAnimators[2].SetTrigger("Show");
		hasCastMagic = true;
	}

	private void OnStartChickenWalk()
	{
		// Movement starts only when the animation raises this event; until then
		// HandleBossMainLogic does not treat the walk as running.
		isChickenWalking = true;
	}

	private void Hadouken()
	{
		enemyBase.SpawnProjectile("Creator Hadouken Projectile", enemyBase.projectilePositions[0].transform.position);
	}

	private void StartMakeRainSlantProjectile()
	{
		ProjectileSpawner makeRainSpawner = enemyBase.GetMakeRainSpawner("Creator Slant Projectile");
		// Spawn arguments are fixed here, unlike the side rain, which reads them from enemyData.
		makeRainSpawner.SpawnProjectilesRandomly(1, 10, true);
	}

	private void StartCreatorFunction()
	{
		spawningFunctions = true;
		functionCounter = 0;
		spawnFunctionDelayTimer = 0;
	}

	private void StartCreatorProtocol()
	{
		// Casts cycle 0, 1, 2 and back to 0. Cast 0 uses the int Random.Range, whose max is
		// exclusive, so p is 8 to 12. It spawns one projectile now and one at protocolPos2 a
		// second later.
		if (protocolCounter == 0)
		{
			float p = Random.Range(8, 13);
			float p2 = Random.Range(-8, -13);
			protocolPos1 = new Vector3(p, 8, 0);
			protocolPos2 = new Vector3(p2, 8, 0);
			protocolDelayTimer = 1;
			enemyBase.SpawnProjectile("Creator Protocol 1", protocolPos1);
			castingProtocol = true;

			
		}
		else if (protocolCounter == 1)
		{
			enemyBase.SpawnProjectile("Creator Protocol 2", new Vector3(10, -1.3f, 0));
		}
		else if (protocolCounter == 2)
		{
			enemyBase.SpawnProjectile("Creator Protocol 3", new Vector3(8, 8, 0));
		}
	
		protocolCounter++;
		if (protocolCounter > 2)
		{
			protocolCounter = 0;
		}
	}

	private void StartCreatorBeam()
	{
		// Integer x from -13 to 12 (max exclusive); the warning effect appears at floor height
		// -1.86, and UnrestrictedTimers fires the beam at the same x after 2 s.
		int v = Random.Range(-13, 13);
		creatorBeamPos = new Vector3(v, -1.86f, 0);
		enemyBase.SpawnDecalAtPosition("Creator Beam Effect", creatorBeamPos);
		creatorBeamDelayTimer = 0;
		castingCreatorBeam = true;
	}



	#endregion
}

/*
 * Runs one boss attack pattern as an enemy state, choosing at most one action per frame from a
 * priority chain of cooldown flags and distance bands. Enter hooks animation events and tunes
 * cooldowns by difficulty, and Exit unhooks the same handlers. Execute first picks an action, then
 * checks for health depletion, then advances cooldowns only while the boss is neither attacking
 * nor flinching. Lightning strikes and the camera return are advanced every frame regardless.
 * Animation events feed back through AttackEnded, which counts combo hits and steps the
 * multi-teleport cut sequence, and through custom events that lay out lightning positions for the
 * strike scheduler.
 */
using System.Collections.Generic;
using UnityEngine;

public class SamuraiPattern3 : IEnemyState {
	
	EnemyBase enemyBase;

	/// <summary>
	/// Rest and cooldown values are in seconds; Enter lowers them on Heroic and Nightmare.
	/// </summary>
	float attackRestCooldown = 1f;
	bool attackRest = false;
	float attackRestTimer = 0f;

	bool canAttackCombo = false;
	float attackComboCooldown = 1.25f;
	float attackTimer = 0f;
	bool hasAttackCombo = false;
	/// <summary>
	/// Counts attack-end events during a Forward Slash combo; reset to 0 by AttackComboEnd.
	/// </summary>
	int attackComboCounter = 0;
	bool canSpinSlash = false;

	bool canJumpBack = false;
	float jumpBackCooldown = 1.5f;
	float jumpBackTimer = 0f;

	bool canLightningAttack = false;
	float lightningAttackCooldown = 3f;
	float lightningAttackTimer = 0f;
	float lightningAttackDelay = 0.3f;
	float lightningAttackDelayTimer = 0f;
	int lightningStrikeCount = 5;
	int lightningStrikeCounter = 0;
	bool startLightningAttack = false;
	/// <summary>
	/// Filled by LightningAttack or LightningAll and consumed by UnrestrictedTimers, which indexes
	/// it with lightningStrikeCounter.
	/// </summary>
	List<Vector3> lightningLocationsList;
	bool isLightningAll = false;
	bool lightningAttackEnabled = false;

	bool canLightningDive = false;
	float lightningDiveCooldown = 4f;
	float lightningDiveTimer = 0f;
	bool lightningDiveEnabled = false;

	bool canUnlimitedCuts = false;
	float unlimitedCutsCooldown = 6f;
	float unlimitedCutsTimer = 0f;
	/// <summary>
	/// Each attack end during the sequence increments cutCounter: values 1–8 start another teleport
	/// cut, 9 the final downward slash, and 10 ends the sequence.
	/// </summary>
	int numberOfCuts = 9;
	int cutCounter = 0;
	bool isUnlimitedCutting = false;
	int cutIndex = 0;
	/// <summary>
	/// Both start false/0, so the first UnrestrictedTimers call points the camera back at the
	/// target.
	/// </summary>
	bool doOnceZoomOut = false;
	float zoomOutTimer = 0f;
	bool unlimitedCutsEnabled = false;
	bool isInvisible = false;
	/// <summary>
	/// Saved so the 2x animation speed used during the cut sequence can be restored.
	/// </summary>
	float startingAnimSpeed;

	public void Enter (EnemyBase enemyBase)
	{
		this.enemyBase = enemyBase;
		// The index of each EvCustomEvents slot must match the order the animation events fire;
		// Exit removes the same handlers so they don't outlive the state.
		enemyBase.EvEndAttack += AttackEnded;
		enemyBase.EvEnterAttack += AttackEntered;
        enemyBase.EvCustomEvents[0] += LightningAttack;
		enemyBase.EvCustomEvents[1] += LightningAll;
		enemyBase.EvCustomEvents[2] += LightningDiveTeleport;
		enemyBase.EvCustomEvents[3] += TryRemoveArrows;
		enemyBase.EvCustomEvents[4] += DashOnLightningAttack;
		lightningLocationsList = new List<Vector3>();

		// Difficulties other than Heroic and Nightmare keep the field defaults.
		if(GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic) {
			attackRestCooldown = 0.7f;
			attackComboCooldown = 1f;
			jumpBackCooldown = 1.25f;
			lightningAttackCooldown = 2f;
			lightningDiveCooldown = 3f;
		} else if(GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare) {
			attackRestCooldown = 0.3f;
			attackComboCooldown = 0.75f;
			jumpBackCooldown = 1.25f;
			lightningAttackCooldown = 2f;
			lightningAttackDelay = 0.2f;
			lightningDiveCooldown = 1.5f;
		}

		lightningAttackEnabled = true;
		enemyBase.MyAnim.SetBool("Spin Slash Enabled", true);
		canSpinSlash = true;
		lightningDiveEnabled = true;
		// Lightning Dive is ready on entry, while the other abilities start unavailable and wait
		// for their first cooldown in Timers.
		canLightningDive = true;
		startingAnimSpeed = enemyBase.MyAnim.speed;
	}

	public void Execute ()
	{
		// Once the target is dead, every action and timer freezes.
		if(enemyBase.TargetController.isDead) {
			return;
		}
		HandleBossMainLogic ();
		HandleRemainingHealth ();

		// Cooldowns pause during attacks and flinches, so they only count time the boss spends
		// free.
		if(!enemyBase.Attack && !enemyBase.Flinch) {
			Timers ();
		}

		// Runs even mid-animation so queued lightning strikes and the camera return keep going
		// during other attacks.
		UnrestrictedTimers ();
	}

	void AttackEntered() {
		// Inside a spin-slash combo, the boss re-aims at the start of each swing, even though
		// disableLookAt is set.
		if(hasAttackCombo && canSpinSlash) {
			enemyBase.LookAtTarget ();
		}
	}

	void AttackEnded() {

		//#Attack Ended
		if(!hasAttackCombo && !isUnlimitedCutting) {
			Rest();
		}
		
		if(hasAttackCombo) {
			attackComboCounter++;
			
			// Without spin slash the combo ends after two hits; with it, the third hit ends it and
			// clears the animator flag.
			if(attackComboCounter == 2) {
				if(!canSpinSlash) {
					AttackComboEnd();
				}
			} else if(attackComboCounter == 3 && canSpinSlash) {
				enemyBase.MyAnim.SetBool("Spin Slash Enabled", false);
				AttackComboEnd();
			}
		}

		if(isUnlimitedCutting) {
			
			cutCounter++;
			if(cutCounter < numberOfCuts) {
				InitiateCut();
			} else if(cutCounter == numberOfCuts) {
				// Velocity and gravity are cleared so the boss holds its position 9 units high,
				// above the target's x, for the downward slash.
				enemyBase.ZeroVelocity();
				enemyBase.SetGravity(0);
				enemyBase.transform.position = new Vector3(enemyBase.Target.position.x, 9f, enemyBase.transform.position.z);
				enemyBase.MyAnim.SetTrigger("Teleport Slash Down");
			} else {
				cutCounter = 0;
				cutIndex = 0;
				isUnlimitedCutting = false;
				doOnceZoomOut = false;
				// Starts a one-second countdown, matching the FOV change, after which
				// UnrestrictedTimers hands the camera back to the target.
				zoomOutTimer = 1f;
				enemyBase.cameraController.StartChangeFOV(86f, 78f, 1f);
				enemyBase.MyAnim.speed = startingAnimSpeed;
				enemyBase.MyAnim.SetBool("IsInvisible", false);
			}
		}
	}

	public void Exit ()
	{
		enemyBase.EvEndAttack -= AttackEnded;
		enemyBase.EvEnterAttack -= AttackEntered;
        enemyBase.EvCustomEvents[0] -= LightningAttack;
		enemyBase.EvCustomEvents[1] -= LightningAll;
		enemyBase.EvCustomEvents[2] -= LightningDiveTeleport;
		enemyBase.EvCustomEvents[3] -= TryRemoveArrows;
		enemyBase.EvCustomEvents[4] -= DashOnLightningAttack;
	}
	
	public void OnTriggerEnter (Collider2D other)
	{}

	/// <summary>
	/// Branches are checked in priority order and only the first match runs each frame. Distance
	/// bands: jump back at 5 or less, combo at 8 or less, walk back while resting at 6 or less,
	/// approach beyond 6, back off under 3, otherwise stand.
	/// </summary>
	void HandleBossMainLogic() {
		float distance = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);
		
		if(hasAttackCombo || isUnlimitedCutting) {
			return;
		}

		//#Unlimited Cuts
		else if(!isUnlimitedCutting && canUnlimitedCuts && HasFinishedAttacking() && unlimitedCutsEnabled) {
			canUnlimitedCuts = false;
			isUnlimitedCutting = true;
			enemyBase.MyAnim.SetTrigger("Jump Invisible");
			enemyBase.MyAnim.SetBool("IsInvisible", true);
			// During the cut sequence the camera follows the first extra target instead of the
			// player until zoomOutTimer expires.
			enemyBase.cameraController.targetTransofrm = enemyBase.cameraController.otherTargets[0];
			enemyBase.cameraController.StartChangeFOV(78f, 86f, 2f);
			enemyBase.MyAnim.speed = 2f;
		}

		//#Jump Back
		else if(canJumpBack && distance <= 5f && !enemyBase.Attack && !hasAttackCombo) {
			canJumpBack = false;
			enemyBase.MyAnim.SetTrigger("Jump Back");
		}

		//#Lightning Attack Call
		else if(canLightningAttack && HasFinishedAttacking() && lightningAttackEnabled) {
			enemyBase.LookAtTarget();
			canLightningAttack = false;
			enemyBase.MyAnim.SetTrigger("Call Thunder");
		}

		//#Lightning Dive
		else if(canLightningDive && HasFinishedAttacking() && lightningDiveEnabled) {
			canLightningDive = false;
			enemyBase.MyAnim.SetTrigger("Lightning Dive");
		}

		//#Forward Slash / Spin Slash
		else if(canAttackCombo && HasFinishedAttacking() && distance <= 8f) {
			canAttackCombo = false;
			enemyBase.MyAnim.SetTrigger("Forward Slash");

			if(canSpinSlash) {
				enemyBase.MyAnim.SetBool("Spin Slash Enabled", true);
			}

			enemyBase.disableLookAt = true;
			hasAttackCombo = true;
		}

		//#Attack Rest
		else if(attackRest && !enemyBase.Attack) {
			if(distance <= 6f) {
				enemyBase.MyAnim.SetBool ("IsWalkingBack", true);
				enemyBase.MyAnim.SetBool ("IsWalking", false);
				enemyBase.AvoidTarget ();
			} else {
				enemyBase.MyAnim.SetBool ("IsWalkingBack", false);
				enemyBase.MyAnim.SetBool ("IsWalking", false);
			}
		}

		//#Move to Target
		else if(distance > 6f && !enemyBase.Attack) {
			MoveTowards();
		}
		//#Move Away From Target
		else if(distance < 3f && !enemyBase.Attack) {
			enemyBase.AvoidTarget();
			enemyBase.MyAnim.SetBool ("IsWalkingBack", true);
			enemyBase.MyAnim.SetBool ("IsWalking", false);
		}
		else {
			enemyBase.MyAnim.SetBool ("IsWalkingBack", false);
			enemyBase.MyAnim.SetBool ("IsWalking", false);
		}
	}
	
	void HandleRemainingHealth() {
		if(enemyBase.isDamaged) {
			float remainingHealth = 0f;
			float currentHealth = (float)enemyBase.currentHealth;
			float maxHealth = (float)enemyBase.maxHealth;
			// Health as a percentage, e.g. 0 of 500 gives 0%, which triggers the phase change
			// below.
			remainingHealth = (currentHealth / maxHealth) * 100f;
			
			if(remainingHealth <= 0f) {
				// Pending attack triggers are cleared so the flinch isn't followed by a queued
				// attack.
				enemyBase.MyAnim.ResetTrigger("Forward Thrust");
				enemyBase.MyAnim.ResetTrigger("Forward Slash");
				enemyBase.MyAnim.ResetTrigger("Lightning Dive");
				enemyBase.MyAnim.ResetTrigger("Call Thunder");
				enemyBase.MyAnim.ResetTrigger("Jump Back");
				enemyBase.MyAnim.SetBool("IsWalking", false);
				enemyBase.MyAnim.SetBool ("IsWalkingBack", false);
				enemyBase.MyAnim.SetTrigger ("Flinch");
				enemyBase.MyRigidbody2D.velocity = new Vector2(0f, enemyBase.MyRigidbody2D.velocity.y);
				enemyBase.PlayRoundRobinAudio (14);
                enemyBase.battleMusicManager.ChangePhase(3);
                enemyBase.TargetController.battleUIHandler.NextPhase();
			}
		}
	}
	
	void Timers() {
		if(attackRest) {
			if(attackRestTimer > 0f) {
				attackRestTimer -= Time.deltaTime;
			} else {
				attackRest = false;
				enemyBase.enemyData.attackRest = false;
			}
		}

		// While resting, every cooldown below is frozen.
		if(attackRest) {
			return;
		}

		// The combo cooldown does not advance while a combo is still running.
		if(!canAttackCombo && !hasAttackCombo) {
			if(attackTimer < attackComboCooldown) {
				attackTimer += Time.deltaTime;
			} else {
				attackTimer = 0f;
				canAttackCombo = true;
			}
		}

		if(!canJumpBack) {
			if(jumpBackTimer < jumpBackCooldown) {
				jumpBackTimer += Time.deltaTime;
			} else {
				jumpBackTimer = 0f;
				canJumpBack = true;
			}
		}

		if(!canLightningAttack) {
			if(lightningAttackTimer < lightningAttackCooldown) {
				lightningAttackTimer += Time.deltaTime;
			} else {
				lightningAttackTimer = 0f;
				canLightningAttack = true;
			}
		}

		if(!canUnlimitedCuts && !isUnlimitedCutting) {
			if(unlimitedCutsTimer < unlimitedCutsCooldown) {
				unlimitedCutsTimer += Time.deltaTime;
			} else {
				unlimitedCutsTimer = 0f;
				canUnlimitedCuts = true;
			}
		}

		if(!canLightningDive) {
			if(lightningDiveTimer < lightningDiveCooldown) {
				lightningDiveTimer += Time.deltaTime;
			} else {
				lightningDiveTimer = 0f;
				canLightningDive = true;
			}
		}
	}

	void UnrestrictedTimers() {
		// Scheduler for both lightning attacks: it waits lightningAttackDelay between steps and
		// keeps running until the counter reaches lightningStrikeCount.
		if(startLightningAttack) {
			if(lightningStrikeCounter < lightningStrikeCount) {
				if(lightningAttackDelayTimer < lightningAttackDelay) {
					lightningAttackDelayTimer += Time.deltaTime;
				} else if(!isLightningAll) {
					lightningAttackDelayTimer = 0f;
					enemyBase.SpawnProjectile("Lightning Strike", lightningLocationsList[lightningStrikeCounter]);
					lightningStrikeCounter++;
					enemyBase.WeakShake();
				} else {
					lightningAttackDelayTimer = 0f;
					foreach(Vector3 lightningLoc in lightningLocationsList) {
						enemyBase.SpawnProjectile("Lightning Strike", lightningLoc);
					}
					enemyBase.MediumShake();
					startLightningAttack = false;
				}
			} else {
				startLightningAttack = false;
			}
		}

		if(zoomOutTimer > 0f) {
			zoomOutTimer -= Time.deltaTime;
		} else {
			if(!doOnceZoomOut) {
				doOnceZoomOut = true;
				enemyBase.cameraController.targetTransofrm = enemyBase.Target;
			}
		}
	}

	/// <summary>
	/// True only when the boss isn't attacking, resting or inside a combo.
	/// </summary>
	bool HasFinishedAttacking() {
		if(!enemyBase.Attack && !attackRest && !hasAttackCombo) {
			return true;
		} else {
			return false;
		}
	}

	void MoveTowards() {
		enemyBase.MoveHorizontal ();
		enemyBase.MyAnim.SetBool("IsWalkingBack", false);
		enemyBase.MyAnim.SetBool ("IsWalking", true);
	}

	void Rest() {
		attackRestTimer = attackRestCooldown;
		attackRest = true;
	}

	void AttackComboEnd() {
		attackComboCounter = 0;
		hasAttackCombo = false;
		enemyBase.disableLookAt = false;
		// Every combo ends with the normal post-attack rest.
		Rest();
	}

	void LightningAttack() {
		lightningLocationsList.Clear();
		lightningAttackDelay = 0.3f;
		float lightningDist = 5f;
		float pos = enemyBase.transform.position.x;
		float newPos = 0f;
		
		// Lays five strikes 5 units apart in the facing direction; e.g. boss at x=2 facing right
		// gives 7, 12, 17, 22, 27. Strikes spawn at y=16, and markers show at y=7.
		for(int i = 0; i < lightningStrikeCount; i++) {
			if(enemyBase.GetDirection().x > 0) {
				newPos = pos + lightningDist;
			} else {
				newPos = pos - lightningDist;
			}
			
			lightningLocationsList.Add(new Vector3(newPos, 16f, 1f));
			enemyBase.SpawnProjectileMarker(1.1f, new Vector3(newPos, 7f, 1f), false);
			pos = newPos;
		}
		
		isLightningAll = false;
		lightningStrikeCounter = 0;
		startLightningAttack = true;
	}

	void LightningAll() {
		lightningLocationsList.Clear();
		lightningAttackDelay = 0.5f;
		float lightningDist = 7f;
		// Covers fixed x positions from -16 in steps of 7: nine points, -16 through 40,
		// independent of boss or target position.
		float pos = -16f;
		float newPos = 0f;

		lightningLocationsList.Add(new Vector3(pos, 16f, 1f));
		enemyBase.SpawnProjectileMarker(1f, new Vector3(pos, 7f, 1f), false);
		
		for(int i = 0; i < 8; i++) {
			newPos = pos + lightningDist;
			lightningLocationsList.Add(new Vector3(newPos, 16f, 1f));
			enemyBase.SpawnProjectileMarker(1f, new Vector3(newPos, 7f, 1f), false);
			pos = newPos;
		}
		
		isLightningAll = true;
		// Puts the counter just under the limit so the scheduler takes its all-at-once branch
		// exactly once.
		lightningStrikeCounter = lightningStrikeCount - 1;
		startLightningAttack = true;
	}

	void InitiateCut() {
		enemyBase.disableLookAt = false;
		// Velocity and gravity are zeroed so the boss stays where it is placed for the slash.
		enemyBase.ZeroVelocity();
		enemyBase.SetGravity(0);
		enemyBase.LookAtTarget();
		
		// Cycles four spots relative to the target: 10 right and 10 left at height 8.5 with
		// diagonal slashes, then the same at ground level with forward slashes. E.g. target at x=3
		// gives x=13 then x=-7.
		if(cutIndex == 0) {
			enemyBase.transform.position = new Vector3(enemyBase.Target.position.x + 10f, 8.5f, enemyBase.transform.position.z);
			enemyBase.MyAnim.SetTrigger("Teleport Slash Diagonal");
		} else if(cutIndex == 1) {
			enemyBase.transform.position = new Vector3(enemyBase.Target.position.x - 10f, 8.5f, enemyBase.transform.position.z);
			enemyBase.MyAnim.SetTrigger("Teleport Slash Diagonal");
		} else if(cutIndex == 2) {
			enemyBase.transform.position = new Vector3(enemyBase.Target.position.x + 10f, 0f, enemyBase.transform.position.z);
			enemyBase.MyAnim.SetTrigger("Teleport Slash Forward");
		} else if(cutIndex == 3) {
			enemyBase.transform.position = new Vector3(enemyBase.Target.position.x - 10f, 0f, enemyBase.transform.position.z);
			enemyBase.MyAnim.SetTrigger("Teleport Slash Forward");
		}

		cutIndex++;
		
		if(cutIndex > 3) {
			cutIndex = 0;
		}
	}

	void LightningDiveTeleport() {
		enemyBase.transform.position = new Vector3(enemyBase.Target.position.x, 9f, enemyBase.transform.position.z);
	}

	void TryRemoveArrows() {
		if(GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Archer) {
			// The true argument also collects inactive children, so pooled projectiles under the
			// boss are returned too.
			PlayerProjectile[] arrows = enemyBase.GetComponentsInChildren<PlayerProjectile>(true);
			foreach(PlayerProjectile arrow in arrows) {
				arrow.DestroyPooledObject();
			}
		}
	}

	void DashOnLightningAttack() {
		// Novice skips the forward dash that accompanies the lightning attack.
		if(GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Novice) {
			return;
		} else {
			enemyBase.PushForward(2500f);
		}
	}
}

/*
 * Shows a shield made of several sprites that sticks to the player or an enemy, fading in when
 * enabled and fading out after a delay. OnEnable zeroes the alpha and starts two coroutines that
 * run side by side: one fades in, the other waits secondsTillFade and then fades out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RockShield : MonoBehaviour {
	public SpriteRenderer[] spriteRenderers;
	public float secondsTillFade;
	public bool isEnemyRockShield;

	Transform targetTransform;

	void Awake () {
		// An enemy shield follows the ally owning its attack collider; otherwise it follows
		// the first EnemyBase found.
		if (!isEnemyRockShield) {
			targetTransform = FindObjectOfType<PlayerControl> ().transform;
		} else {
			AttackCollider attackCollider = GetComponentInChildren<AttackCollider> (true);
			if (attackCollider) {
				if (attackCollider.isFromPlayerAlly) {
					targetTransform = attackCollider.playerAllyEnemyBase.transform;
				} else {
					targetTransform = FindObjectOfType<EnemyBase> ().transform;
				}
			} else {
				targetTransform = FindObjectOfType<EnemyBase> ().transform;
			}
		}
	}

	void OnEnable () {
		foreach (SpriteRenderer sprite in spriteRenderers) {
			sprite.color = new Color (sprite.color.r, sprite.color.g, sprite.color.b, 0.0f);
		}
		StartCoroutine (FadeInSprites ());
		timer = 0.0f;
		StartCoroutine (StartTimer ());
	}

	void FixedUpdate ()
	{
		// Copied every physics step so the shield stays on the target chosen in Awake.
		transform.position = targetTransform.position;
	}

	IEnumerator FadeInSprites () {
		foreach (SpriteRenderer sprite in spriteRenderers) {
			sprite.gameObject.SetActive (true);
		}

		// Only the first renderer's alpha decides when to stop; at 4 per second the fade-in takes
		// about a quarter of a second.
		while (spriteRenderers [0].color.a < 1.0f) {
			foreach (SpriteRenderer sprite in spriteRenderers) {
				sprite.color = new Color (sprite.color.r, sprite.color.g, sprite.color.b, sprite.color.a + (Time.deltaTime * 4f));
			}
			yield return new WaitForEndOfFrame ();
		}
	}

	/// <summary>
	/// timer is reset on each enable, so every enable waits the full secondsTillFade.
	/// </summary>
	float timer;

	IEnumerator StartTimer () {
		while (timer < secondsTillFade) {
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame ();
		}

		// At 6 per second, fading out from full alpha takes about 0.17 seconds, again judged by
		// the first renderer only.
		while (spriteRenderers [0].color.a > 0.0f) {
			foreach (SpriteRenderer sprite in spriteRenderers) {
				sprite.color = new Color (sprite.color.r, sprite.color.g, sprite.color.b, sprite.color.a - (Time.deltaTime * 6f));
			}
			yield return new WaitForEndOfFrame ();
		}
	}
}

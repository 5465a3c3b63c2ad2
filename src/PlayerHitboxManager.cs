/*
 * Switches hitbox GameObjects on or off by their index in hitboxes, or turns every one off
 * together.
 */
using UnityEngine;

public class PlayerHitboxManager : MonoBehaviour {

	public GameObject[] hitboxes;

	/// <summary>
	/// hitboxIndex must lie within hitboxes' bounds, or the array access throws.
	/// </summary>
	public void EnableHitBox(int hitboxIndex){
		hitboxes[hitboxIndex].SetActive(true);
	}

	public void DisableHitbox(int hitboxIndex){
		hitboxes [hitboxIndex].SetActive (false);
	}

	public void DisableHitboxes(){
		foreach(GameObject hitbox in hitboxes)
			hitbox.SetActive (false);
	}
}

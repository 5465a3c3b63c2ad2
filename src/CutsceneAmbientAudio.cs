/*
 * At start, sets this object's AudioSource volume to the ambient music volume, only when a
 * GameDataManager instance exists.
 */
using UnityEngine;

public class CutsceneAmbientAudio : MonoBehaviour 
{
	// Use this for initialization
	void Start ()
    {
		if (GameDataManager.instance) {
			GetComponent<AudioSource> ().volume = AudioManager.instance.ambientMusicVolume;
		}
	}
}

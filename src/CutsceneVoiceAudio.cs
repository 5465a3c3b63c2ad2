/*
 * At start, sets this object's AudioSource volume to the voice volume from AudioManager, only when
 * a GameDataManager instance exists.
 */
using UnityEngine;

public class CutsceneVoiceAudio : MonoBehaviour 
{
    // Use this for initialization
    void Start()
    {
        if (GameDataManager.instance)
        {
            GetComponent<AudioSource>().volume = AudioManager.instance.voiceVolume;
        }
    }
}

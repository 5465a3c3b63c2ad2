/*
 * A serializable pairing of a name with a set of audio clips.
 */
using UnityEngine;

[System.Serializable]
public class RoundRobinAudio
{
	public string name;
	public AudioClip[] audioClips;
}

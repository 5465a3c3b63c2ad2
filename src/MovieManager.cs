/*
 * Starts or stops a VideoPlayer together with a separate AudioSource, so picture and sound are
 * driven by one call.
 */
using UnityEngine;
using UnityEngine.Video;

public class MovieManager : MonoBehaviour 
{
	public VideoPlayer videoPlayer;
	public AudioSource videoAudioSource;

	public void PlayVideo()
	{
		videoPlayer.Play ();
		videoAudioSource.Play();
	}
	public void StopVideo()
	{
		videoPlayer.Stop ();
		videoAudioSource.Stop();
	}
}

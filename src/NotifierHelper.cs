/*
 * Plays round-robin sound 22 for an achievement, and on EndNotify hides this object after two
 * seconds and tells EventNotifierManager the notice has ended.
 */
using UnityEngine;
using System.Collections;

public class NotifierHelper : MonoBehaviour 
{
	public void PlayAchievementSound()
	{
		AudioManager.instance.PlayRoundRobinSFX (22);
	}

	public void EndNotify()
	{
		// Stopping first makes repeated EndNotify calls restart the two-second wait rather than
		// stack.
		StopAllCoroutines ();
		StartCoroutine (CorDisableObjectAfterDelay (2));
	}

	private IEnumerator CorDisableObjectAfterDelay(float delay)
	{
		yield return new WaitForSeconds (delay);

		gameObject.SetActive (false);

		EventNotifierManager.instance.EndNotify ();
	}
}

/*
 * Runs the startup sequence: it marks InputControlManager as in the preloader, then fades, plays
 * the intro clip and shows the logo, fades again, and in demo builds plays the disclaimer tweens
 * before loading MainMenu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class PreloaderManager : MonoBehaviour {

	public bool isDemo;

	public DOTweenAnimation disclaimerDTA;
	public GameObject disclaimerControls;

    public GameObject logo;

	public AudioSource mimevioIntro;

    private void Awake ()
	{
		InputControlManager.instance.isInPreloader = true;
	}

	private void Start () 
	{
		StartCoroutine(CorShowLogo());
	}

	/// <summary>
	/// Scaled-time waits total 2 + 4 + 3 = 9 s, or 16 s when isDemo adds the disclaimer's 5 s and 2
	/// s.
	/// </summary>
	private IEnumerator CorShowLogo ()
	{
		FadeController.instance.FadeIn();
		yield return new WaitForSeconds(2);
        mimevioIntro.PlayOneShot(mimevioIntro.clip);
		logo.SetActive(true);
		FadeController.instance.FadeOut();
		yield return new WaitForSeconds(4);
		FadeController.instance.FadeIn();
		yield return new WaitForSeconds(3);

		if (isDemo)
		{
			disclaimerDTA.DORestartById("FADEIN");
			yield return new WaitForSeconds(5);
			disclaimerDTA.DORestartById("FADEOUT");
			yield return new WaitForSeconds(2);
		}

		LevelLoader.instance.LoadLevel("MainMenu");
	}
}

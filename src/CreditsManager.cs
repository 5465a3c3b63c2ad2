/*
 * Runs the credits scene. On start it calls FadeOut, starts an ambient track and a music track,
 * and shows the cursor. Holding any key, or the player's AnyKey navigation action, for more than
 * one second plays a sound, runs a long fade over five seconds and loads MainMenu; releasing
 * earlier resets the hold timer. InputControlManager.isInCredits is set in Awake and cleared just
 * before leaving.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using InControl;

public class CreditsManager : MonoBehaviour
{
    
    void Awake() {
        InputControlManager.instance.isInCredits = true;
    }

    void Start()
    {
        FadeController.instance.FadeOut();
        AudioManager.instance.PlayAmbientMusic(0); 
        AudioManager.instance.PlayMusic(15);    
        Cursor.visible = true;
    }

    float holdTimer;
    /// <summary>
    /// Once set, Update ignores all input, so the exit coroutine starts only once.
    /// </summary>
    bool hasExitCredits;

    void Update()
    {
        if (!hasExitCredits)
        {
            if(Input.anyKey || InputControlManager.instance.playerNavigationActions.AnyKey)
            {
                holdTimer += Time.deltaTime;
                if(holdTimer > 1.0f)
                {
                    hasExitCredits = true;
                    StartCoroutine(CorBackToMainMenu());
                    holdTimer = 0;
                    AudioManager.instance.PlayRoundRobinSFX(9);
                }
            }
            else
            {
                holdTimer = 0;
            }
        }
    }

    IEnumerator CorBackToMainMenu()
    {
        FadeController.instance.LongFadeIn();
        AudioManager.instance.FadeoutMusic();
        yield return new WaitForSeconds(5);
        Cursor.visible = false;
        InputControlManager.instance.isInCredits = false;
        LevelLoader.instance.LoadLevel("MainMenu");
    }

}

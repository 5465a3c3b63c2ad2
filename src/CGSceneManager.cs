using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//just a series of methods and variables that's called at the start of cinemachine so the game recognizes it as a menu screen
public class CGSceneManager : MonoBehaviour
{
    public bool playDialogueOnStart;
    public int dialogueIndex;

    private void Start()
    {
        //input control and pause related
        InputControlManager.instance.isInSaveLoadSelect = false;
        InputControlManager.instance.isInTutorial = false;
        InputControlManager.instance.isInMainMenu = false;
        InputControlManager.instance.isLevelSelected = false;
        InputControlManager.instance.isBattleConcluded = false;

        PauseMenuManager.instance.SetPausePopupMenu();

        if (playDialogueOnStart)
        {
            // The dialogue waits five seconds after the scene starts.
            StartCoroutine(CorPlayDialogueAfterDelay(5f));
        }
    }

    IEnumerator CorPlayDialogueAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        // The manager may be gone after the wait, so it is checked first.
        if (DialogueManager.instance)
        {
            DialogueManager.instance.PlayDialogue(dialogueIndex);
        }
    }
}

/*
 * Marks a 2D trigger area that, in story mode only, sets itself as the player's current
 * interactable on entry and shows its prompt text unless dialogue is active. On exit it clears
 * both.
 */
using UnityEngine;
using DG.Tweening;

public class Interactable : MonoBehaviour
{
    public string interactableName;
    public int dialogueToPlayIndex;
    public DOTweenAnimation interactTextObject;


    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag == "Player")
        {
            if (GameDataManager.instance.currentGameMode != GameDataManager.GAMEMODES.STORY) return;

            PlayerControl pc = col.GetComponent<PlayerControl>();
            pc.currentInteractable = this;

            // While dialogue runs, the prompt stays hidden, but the player still receives this as
            // the current interactable.
            if (!DialogueManager.instance.isDialogueActive)
            {
                interactTextObject.gameObject.SetActive(true);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        if (col.tag == "Player")
        {
            if (GameDataManager.instance.currentGameMode != GameDataManager.GAMEMODES.STORY) return;

            PlayerControl pc = col.GetComponent<PlayerControl>();
            pc.currentInteractable = null;

            interactTextObject.gameObject.SetActive(false);
        }
    }
}

/*
 * Starts a dialogue when the player walks into this trigger, then removes itself. Start
 * deactivates the object at load if its enabling global boolean is false, its finished global
 * boolean is already true, or the current character does not match. On contact in game mode 0
 * outside battle, it freezes the player, optionally changes the camera target and field of view,
 * subscribes to the manager's end event and starts dialogueToPlay. When the dialogue ends, it
 * waits 1.5 s, releases the player, unsubscribes and deactivates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DialogueEventObject : MonoBehaviour
{

    public int dialogueToPlay;

    [Space(10.0f)]
    public bool disableIfDialogueIsFinished;
    /// <summary>
    /// Index of a Dialoguer global boolean; when it reads true, the dialogue counts as already
    /// finished.
    /// </summary>
    public int checkGlobalVariableOnCollide;


    [Space(10.0f)]
    public bool enabledByEvent;
    public int eventVariableEnablerIndex;


    [Space(10.0f)]
    public bool changeCameraTarget;
    public Transform newCameraTarget;

    [Space(10.0f)]
    public bool changeFOV;
    public float newFOV;
    public float fovTransitionTime;


    [Space(10.0f)]
    public bool useCharacterIndex;
    public int characterIndex;

    private PlayerControl playerControl;

    private CameraController cameraController;
    private BattleManager battleManager;


    // Start is called before the first frame update
    void Start()
    {

        cameraController = FindObjectOfType<CameraController>();
        battleManager = FindObjectOfType<BattleManager>();
        if (enabledByEvent)
        {
            if (!Dialoguer.GetGlobalBoolean(eventVariableEnablerIndex))
            {
                gameObject.SetActive(false);
            }
        }
        if (disableIfDialogueIsFinished)
        {
            if (Dialoguer.GetGlobalBoolean(checkGlobalVariableOnCollide))
            {
                gameObject.SetActive(false);
            }
        }



        if (useCharacterIndex)
        {

            // Compared with the integer value of the current character, so characterIndex must
            // follow that enum's numbering.
            if(characterIndex != (int)GameDataManager.instance.currentCharacter)
            {
                gameObject.SetActive(false);
                return;
            }
        }

    }



    private void OnDestroy()
    {
        DialogueManager.instance.EvOnEndDialogue -= OnEndDialogue;
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if ((int)GameDataManager.instance.currentGameMode != 0) { return; }
        if (col.tag == "Player")
        {
            if (!battleManager.isInBattle)
            {
                
                // Checked again on contact, since the global can change after Start.
                if (disableIfDialogueIsFinished)
                {
                    if (Dialoguer.GetGlobalBoolean(checkGlobalVariableOnCollide))
                    {
                        return;
                    }
                }

                if (!playerControl)
                {
                    // Cached from the first player collider; later contacts reuse it.
                    playerControl = col.GetComponent<PlayerControl>(); 
                }

                // Ignores contact while the player is on hold, a state this object itself sets
                // below.
                if (playerControl.isOnHold) { return; }

                if (changeCameraTarget)
                {
                    cameraController.targetTransofrm = newCameraTarget;
                }

                if (changeFOV)
                {
                    cameraController.StartChangeFOV(cameraController.gameCamera.fieldOfView, newFOV, fovTransitionTime);
                }

                // Freezes the player: holds it, resets its input, zeroes horizontal velocity while
                // keeping vertical velocity, and stops the walk animation.
                playerControl.isOnHold = true;
                playerControl.MoveOnInput("default");
                playerControl.myRigidbody2D.velocity = new Vector2(0, playerControl.myRigidbody2D.velocity.y);
                playerControl.myAnimator.SetBool("IsWalking", false);
                Debug.Log("Has Collided with Event Object " + col.name);
                // Subscribed just before starting, so the handler runs when this dialogue ends;
                // CorOnEndDialogue removes it again.
                DialogueManager.instance.EvOnEndDialogue += OnEndDialogue;
                DialogueManager.instance.StartDialogue(dialogueToPlay);
            }
        }
    }

    private void OnEndDialogue()
    {
        StartCoroutine(CorOnEndDialogue());
    }

    private IEnumerator CorOnEndDialogue()
    {
        // Keeps the player held for 1.5 s after the dialogue ends before control returns.
        yield return new WaitForSeconds(1.5f);
        playerControl.isOnHold = false;
        DialogueManager.instance.EvOnEndDialogue -= OnEndDialogue;
        gameObject.SetActive(false);
    }
}

/*
 * Controls one speech bubble: its text, its sprite, and DOTween animations played by id for
 * opening, closing, scaling, shaking and moving. Initialize must run before any other method,
 * since it caches the components, the resting position, the DialogueManager and the DialogueActor
 * two levels up the hierarchy. The opening and closing callbacks pass state back: finishing
 * opening flags the manager and starts the actor's mouth for currentTalkTime, starting to close
 * ends it, and finishing closing flags the manager.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DialogueBox : MonoBehaviour
{
    [HideInInspector]
    public DOTweenAnimation doTweenInstance;

    private TextMeshProUGUI dialogueText;
    private Vector3 defaultPosition;

    private DialogueManager dialogueManager;

    private DialogueActor parentActor;
    private Image dialogueBoxImage;

    /// <summary>
    /// Seconds the actor talks per opening. It is 2 until SetTalkTime changes it, and the value
    /// persists across openings.
    /// </summary>
    private float currentTalkTime = 2.0f;

    public bool isInitialized;

    public void Initialize()
    {
        doTweenInstance = GetComponent<DOTweenAnimation>();
        dialogueText = GetComponentInChildren<TextMeshProUGUI>(true);
        defaultPosition = transform.localPosition;
        dialogueManager = FindObjectOfType<DialogueManager>();
        // Requires the box to sit two levels below the DialogueActor it belongs to.
        parentActor = transform.parent.transform.parent.GetComponent<DialogueActor>();
        dialogueBoxImage = GetComponentInChildren<Image>();

        isInitialized = true;
    }
    public void SetText(string newText)
    {
        dialogueText.text = newText;
    }
    public void SetDialogueBoxSprite(Sprite newSprite)
    {
        if (dialogueBoxImage)
        {
            dialogueBoxImage.sprite = newSprite;
        }

    }

    //UI Here
    public void OpenDialogue()
    {
        if (AudioManager.instance){ AudioManager.instance.PlayRoundRobinSFX(17); }

        // Pausing every tween first stops a running CLOSE or FADEOUT from competing with the open.
        doTweenInstance.DOPause();
        doTweenInstance.DORestartById("OPEN");
        doTweenInstance.DORestartById("FADEIN");
    }

    //UI Here
    public void CloseDialogue()
    {
        doTweenInstance.DOPause();
        doTweenInstance.DORestartById("CLOSE");
        doTweenInstance.DORestartById("FADEOUT");
    }

    public void Upscale()
    {
        doTweenInstance.DORestartById("SCALEUP");
    }
    public void DefaultScale()
    {
        doTweenInstance.DORestartById("DEFAULTSCALE");
    }

    public void StartShake()
    {
        doTweenInstance.DORestartById("SHAKE");
    }
    public void StopShake()
    {
        doTweenInstance.DOPauseAllById("SHAKE");
    }

    public void MoveToChoice()
    {
        doTweenInstance.DORestartById("CHOICE");
    }

    public void MoveToDefault()
    {
        transform.localPosition = defaultPosition;
    }

    //ANIMATION SYSTEM TRIGGER
    public void OnFinishOpening()
    {
        dialogueManager.textHasBeenDisplayed = true;
        parentActor.StartTalking(currentTalkTime);


    }

    public void OnFinishClosing()
    {
        dialogueManager.hasFinishedClosing = true;
    }


    public void OnStartClosing()
    {
        parentActor.EndTalking();
    }

    public void SetTalkTime(float newTalkTime)
    {
        currentTalkTime = newTalkTime;
    }
}

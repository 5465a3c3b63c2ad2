using System.Collections;
using UnityEngine;

/// <summary>
/// One popup (options or pause, victory, defeat). Opening shows objectToEnable, the content the
/// popup holds now (the pause menu swaps it between its yes/no, main-menu, battle and normal
/// panels), and fades the window in on unscaled time; closing hides them again. The window may
/// sit on a manager's own object, so it never deactivates its own GameObject.
/// </summary>
public class PopUpWindow : MonoBehaviour
{
    public GameObject objectToEnable;
    /// <summary>
    /// Optional frame or backdrop shown with the content.
    /// </summary>
    public GameObject windowObject;
    /// <summary>
    /// Optional group that fades the window in and takes its input while open.
    /// </summary>
    public CanvasGroup windowCanvasGroup;
    /// <summary>
    /// Alpha per second: 4 opens in a quarter of a second.
    /// </summary>
    public float fadeSpeed = 4f;

    private UITransitionsHandler transitionsHandler = new UITransitionsHandler();
    private Coroutine openFade;
    /// <summary>
    /// The content shown by the last OpenWindow, which CloseWindow also hides if objectToEnable
    /// was changed meanwhile.
    /// </summary>
    private GameObject openedObject;

    public void OpenWindow()
    {
        if (windowObject && windowObject != gameObject)
        {
            windowObject.SetActive(true);
        }

        if (objectToEnable)
        {
            objectToEnable.SetActive(true);
        }
        openedObject = objectToEnable;

        if (windowCanvasGroup)
        {
            windowCanvasGroup.interactable = true;
            windowCanvasGroup.blocksRaycasts = true;

            StopOpenFade();
            if (isActiveAndEnabled)
            {
                windowCanvasGroup.alpha = 0f;
                openFade = StartCoroutine(transitionsHandler.CorDoFadeIn(windowCanvasGroup, fadeSpeed));
            }
            else
            {
                windowCanvasGroup.alpha = 1f;
            }
        }
    }

    public void CloseWindow()
    {
        StopOpenFade();

        if (windowCanvasGroup)
        {
            windowCanvasGroup.alpha = 0f;
            windowCanvasGroup.interactable = false;
            windowCanvasGroup.blocksRaycasts = false;
        }

        if (openedObject && openedObject != gameObject)
        {
            openedObject.SetActive(false);
        }
        openedObject = null;

        // The content is only shown while the window is open.
        if (objectToEnable && objectToEnable != gameObject)
        {
            objectToEnable.SetActive(false);
        }

        if (windowObject && windowObject != gameObject)
        {
            windowObject.SetActive(false);
        }
    }

    void StopOpenFade()
    {
        if (openFade != null)
        {
            StopCoroutine(openFade);
            openFade = null;
        }
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen overlay that covers the scene (fade in) or reveals it (fade out). It lives under
/// the persistent root, so an overlay faded in before a scene load is still opaque when the new
/// scene starts, and that scene's Start fades it out. Fades run on unscaled time through
/// UITransitionsHandler, so they also run while the game is paused or slowed. Starting a fade
/// stops the one in progress; it continues from the current alpha.
/// </summary>
public class FadeController : MonoBehaviour
{
    public static FadeController instance { get; private set; }

    /// <summary>
    /// The overlay: alpha 1 covers the screen, 0 shows it. BattleUIHandler waits for 0.
    /// </summary>
    public CanvasGroup fadeCanvasGroup;
    /// <summary>
    /// The overlay's picture, whose colour ChangeColor sets.
    /// </summary>
    public Image fadeImage;

    // Seconds for a full fade. Callers wait 2 s or more after FadeIn, 1 s after ShortFadeIn and
    // 2 s or more after LongFadeIn before loading the next scene, so each fits inside its wait.
    public float fadeDuration = 1.5f;
    public float shortFadeDuration = 0.5f;
    public float longFadeDuration = 2f;

    private UITransitionsHandler transitionsHandler = new UITransitionsHandler();
    private Coroutine currentFade;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        if (fadeCanvasGroup == null)
        {
            fadeCanvasGroup = GetComponentInChildren<CanvasGroup>(true);
        }

        if (fadeImage == null && fadeCanvasGroup != null)
        {
            fadeImage = fadeCanvasGroup.GetComponentInChildren<Image>(true);
        }
    }

    public void FadeIn()
    {
        StartFade(true, fadeDuration);
    }

    public void FadeOut()
    {
        StartFade(false, fadeDuration);
    }

    public void ShortFadeIn()
    {
        StartFade(true, shortFadeDuration);
    }

    public void ShortFadeOut()
    {
        StartFade(false, shortFadeDuration);
    }

    public void LongFadeIn()
    {
        StartFade(true, longFadeDuration);
    }

    public void LongFadeOut()
    {
        StartFade(false, longFadeDuration);
    }

    /// <summary>
    /// Sets the overlay colour (black, white, or the dialogue's red); the current alpha is kept.
    /// </summary>
    public void ChangeColor(Color color)
    {
        if (fadeImage)
        {
            fadeImage.color = color;
        }
    }

    private void StartFade(bool cover, float duration)
    {
        if (currentFade != null)
        {
            StopCoroutine(currentFade);
            currentFade = null;
        }

        // The handler takes a speed in alpha per second, so 1 / duration makes a full fade last
        // duration seconds.
        float fadeSpeed = 1f / Mathf.Max(0.01f, duration);

        // An inactive controller cannot run coroutines, so it jumps straight to the end.
        if (!isActiveAndEnabled)
        {
            fadeCanvasGroup.alpha = cover ? 1f : 0f;
            return;
        }

        if (cover)
        {
            currentFade = StartCoroutine(transitionsHandler.CorDoFadeIn(fadeCanvasGroup, fadeSpeed));
        }
        else
        {
            currentFade = StartCoroutine(transitionsHandler.CorDoFadeOut(fadeCanvasGroup, fadeSpeed));
        }
    }
}

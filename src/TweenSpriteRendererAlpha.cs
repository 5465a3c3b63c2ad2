using UnityEngine;

// Script to tween the Sprite Renderer alpha of the game object this is attached to.
public class TweenSpriteRendererAlpha : MonoBehaviour
{

    // Fades the sprite in when the object is enabled.
    public bool fadeInOnEnable;

    // Scales the fade speed.
    public float transitionDurationMultiplier;

    // Self explanitory. Used to fade the sprites in and out.
    public bool fadeIn;
    public bool fadeOut;
    public bool finishedFadingOut;

    // If you want the sprite to get a bunch of Sprites in the same object to fade in with the same value -- e.g. a group of icons.
    public bool tweenMultiple;

    // Array to use when tweenMultiple is ticked.
    public SpriteRenderer[] spriterenderers;

    // For Awake() and others in this class. Don't assign this though - it gets it in awake via GetComponent.
    [HideInInspector]
    public SpriteRenderer spriteRenderer;

    /// <summary>
    /// Runs before OnEnable, so the renderer is already cached when fadeInOnEnable starts a fade.
    /// </summary>
    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void OnEnable()
    {
        // Cleared on each enable so a fade-out that finished before the object was hidden is not
        // reported again.
        finishedFadingOut = false;

        if(fadeInOnEnable == true)
        {
            FadeInSprite();
        }
    }

    /// <summary>
    /// Each frame alpha moves by deltaTime times the multiplier, e.g. a multiplier of 2 takes about
    /// 0.5 seconds to go from 0 to 1. At zero the alpha never moves and the fade never ends.
    /// </summary>
    void Update()
    {
        // Fade in.
        if(fadeIn == true)
        {
            // Only the last renderer decides when to stop, so the array needs at least one entry,
            // and all entries should start at the same alpha to stay in step.
            if(tweenMultiple == true)
            {
                // Get the last sprite in the array to see if it's less than 1.
                if(spriterenderers[spriterenderers.Length - 1].color.a < 1)
                {
                    foreach(SpriteRenderer spriterenderer in spriterenderers)
                    {
                        spriterenderer.color = new Color(
                                                    spriterenderer.color.r,
                                                    spriterenderer.color.g,
                                                    spriterenderer.color.b,
                                                    spriterenderer.color.a + (Time.deltaTime * transitionDurationMultiplier));
                    }
                }
                else
                {
                    // Fading in ends without any flag; only fading out reports that it finished.
                    fadeIn = false;
                }
            }
            else
            {
                if(spriteRenderer.color.a < 1)
                {
                    spriteRenderer.color = new Color(
                                                spriteRenderer.color.r,
                                                spriteRenderer.color.g,
                                                spriteRenderer.color.b,
                                                spriteRenderer.color.a + (Time.deltaTime * transitionDurationMultiplier));
                }
                else
                {
                    fadeIn = false;
                }
            }
        }

        // Fade out.
        if(fadeOut == true)
        {
            if(tweenMultiple == true)
            {
                // Get the last sprite in the array to see if it's greater than 0.
                if(spriterenderers[spriterenderers.Length - 1].color.a > 0)
                {
                    foreach(SpriteRenderer spriterenderer in spriterenderers)
                    {
                        spriterenderer.color = new Color(
                                                    spriterenderer.color.r,
                                                    spriterenderer.color.g,
                                                    spriterenderer.color.b,
                                                    spriterenderer.color.a - (Time.deltaTime * transitionDurationMultiplier));
                    }
                }
                else
                {
                    // Stays true until the next FadeOutSprite call or the next enable.
                    finishedFadingOut = true;
                    fadeOut = false;
                }
            }
            else
            {
                if(spriteRenderer.color.a > 0)
                {
                    spriteRenderer.color = new Color(
                                                spriteRenderer.color.r,
                                                spriteRenderer.color.g,
                                                spriteRenderer.color.b,
                                                spriteRenderer.color.a - (Time.deltaTime * transitionDurationMultiplier));
                }
                else
                {
                    finishedFadingOut = true;
                    fadeOut = false;
                }
            }
        }
    }

    // Methods.
    public void FadeInSprite()
    {
        // Update checks both flags in the same frame, so with both set they would cancel each
        // other out.
        fadeIn = true;
        fadeOut = false;
    }

    public void FadeOutSprite()
    {
        finishedFadingOut = false;
        fadeIn = false;
        fadeOut = true;
    }
}

/*
 * Fades a character's Anima2D sprite meshes and plain sprite renderers in or out over time.
 * FadeInSprites and FadeOutSprites only set flags; each Update then steps the alpha of all
 * renderers until the first sprite mesh reaches full or zero alpha, and sets the matching finished
 * flag. SetFadeCharacterAlpha sets one alpha on all renderers at once.
 */
using UnityEngine;
using Anima2D;

public class CharacterFader : MonoBehaviour 
{
    public string ID;
    [SerializeField]
    private bool isUsingEntityRenderer;
    [SerializeField]
    private bool isUsingSpriteMeshInstanceRenderers;
	public SpriteRenderer[] bodyPartSpriteRenderers;
	public SpriteMeshInstance[] spriteMeshInstanceRenderers;

    [SerializeField]
    private bool fadeInSprites;
    [SerializeField]
    private bool fadeOutSprites;
    [SerializeField]
	private bool finishedFadingOutSprites;
    [SerializeField]
	private bool finishedFadingInSprites;

    [SerializeField]
	private float spriteFadeTransitionModifier = 1;

    void Update()
    {
        DoFadeSprites();
    }
	public void FadeInSprites()
	{
		// The sound plays only for the Reaper boss in normal mode; the fade starts in every case.
		if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Reaper && GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.NORMAL) 
		{
			AudioManager.instance.PlayRoundRobinSFX (19);
		}
		finishedFadingInSprites = false;
		fadeInSprites = true;
        // Clearing the opposite flag lets a fade-in started mid fade-out take over, so both
        // directions never step in one frame.
        fadeOutSprites = false;
	}
	public void FadeOutSprites()
	{
		finishedFadingOutSprites = false;
		fadeInSprites = false;
        fadeOutSprites = true;
	}
	/// <summary>
	/// Keeps each renderer's colour and replaces only alpha; fade flags are untouched, so a running
	/// fade carries on from the new alpha next frame.
	/// </summary>
	public void SetFadeCharacterAlpha(float newAlpha)
	{
		foreach (SpriteMeshInstance spriteMeshInstanceRenderer in spriteMeshInstanceRenderers) {
			spriteMeshInstanceRenderer.color = new Color (spriteMeshInstanceRenderer.color.r, spriteMeshInstanceRenderer.color.g, spriteMeshInstanceRenderer.color.b, newAlpha);
		}
		foreach (SpriteRenderer sr in bodyPartSpriteRenderers) {
			sr.color = new Color (sr.color.r, sr.color.g, sr.color.b, newAlpha);
		}
	}
    private void DoFadeSprites()
    {
        if(fadeInSprites)
        {
            // Progress is judged by spriteMeshInstanceRenderers[0] alone, so that array needs at
            // least one entry whenever a fade runs, and every other renderer just follows its
            // step. Example: modifier 1 at 60 fps adds about 0.0167 a frame, so 0 to 1 takes about
            // 60 frames.
            if(spriteMeshInstanceRenderers[0].color.a < 1)
            {
                foreach(SpriteMeshInstance sr in spriteMeshInstanceRenderers)
                {
                    sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, sr.color.a + Time.deltaTime * spriteFadeTransitionModifier);
                }
                foreach (SpriteRenderer sr in bodyPartSpriteRenderers)
                {
                    sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, sr.color.a + Time.deltaTime * spriteFadeTransitionModifier);
                }
            }
            else
            {
                // Once the first mesh reaches 1, each renderer is set to exactly 1, removing
                // overshoot from the last step before fade-in ends.
                foreach (SpriteMeshInstance sr in spriteMeshInstanceRenderers)
                {
                    sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, 1);
                }
                foreach (SpriteRenderer sr in bodyPartSpriteRenderers)
                {
                    sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, 1);
                }
                finishedFadingInSprites = true;
                fadeInSprites = false;
            }
        }

        if (fadeOutSprites)
        {
            // Fade-out keeps stepping while the first mesh alpha is above 0 and then just sets its
            // finished flag.
            if (spriteMeshInstanceRenderers[0].color.a > 0)
            {
                foreach (SpriteMeshInstance sr in spriteMeshInstanceRenderers)
                {
                    sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, sr.color.a - Time.deltaTime * spriteFadeTransitionModifier);
                }

                foreach (SpriteRenderer sr in bodyPartSpriteRenderers)
                {
                    sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, sr.color.a - Time.deltaTime * spriteFadeTransitionModifier);
                }
            }
            else
            {
                finishedFadingOutSprites = true;
                fadeOutSprites = false;
            }
        }
    }
}

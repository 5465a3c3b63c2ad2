using UnityEngine;

/// <summary>
/// A level's wind (the SandWorm's sandstorm). While isWindActive is set the wind effect is shown
/// and scrolls at its scrollSpeed; otherwise it is hidden and still.
/// </summary>
public class WindController : MonoBehaviour
{
    public bool isWindActive;
    /// <summary>
    /// The scrolling tiles that draw the wind.
    /// </summary>
    public ScrollBgObjects windEffectObject;

    void Start()
    {
        ApplyWindState();
    }

    void Update()
    {
        ApplyWindState();
    }

    void ApplyWindState()
    {
        if (!windEffectObject)
        {
            return;
        }

        // On this object itself only the scrolling is switched, so this controller keeps running.
        if (windEffectObject.gameObject != gameObject)
        {
            if (windEffectObject.gameObject.activeSelf != isWindActive)
            {
                windEffectObject.gameObject.SetActive(isWindActive);
            }
        }

        if (windEffectObject.enabled != isWindActive)
        {
            windEffectObject.enabled = isWindActive;
        }
    }
}

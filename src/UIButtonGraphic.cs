using UnityEngine;
using UnityEngine.UI;
using TMPro;
using InControl;

/// <summary>
/// Shows one input binding in the control tips and options: the controller button's sprite, or a
/// keyboard key's name. A controller binding with no sprite listed shows its name instead.
/// </summary>
public class UIButtonGraphic : MonoBehaviour
{
    /// <summary>
    /// The sprite for one controller control, by its binding name (e.g. "Action1", "LeftBumper").
    /// </summary>
    [System.Serializable]
    public class ButtonSprite
    {
        public string bindingName;
        public Sprite sprite;
    }

    public Image buttonImage;
    public TextMeshProUGUI buttonText;
    public ButtonSprite[] buttonSprites;

    /// <summary>
    /// Shows the controller sprite for this binding.
    /// </summary>
    public void SetButtonSprite(BindingSource binding)
    {
        Sprite sprite = null;
        if (buttonSprites != null)
        {
            foreach (ButtonSprite buttonSprite in buttonSprites)
            {
                if (buttonSprite.bindingName == binding.Name)
                {
                    sprite = buttonSprite.sprite;
                    break;
                }
            }
        }

        if (sprite != null)
        {
            ShowSprite(sprite);
        }
        else
        {
            SetText(binding.Name);
        }
    }

    /// <summary>
    /// Shows a key's name, e.g. "Space".
    /// </summary>
    public void SetText(string keyName)
    {
        if (buttonText == null)
        {
            buttonText = GetComponentInChildren<TextMeshProUGUI>(true);
        }

        if (buttonImage != null && buttonText != null && buttonImage.gameObject != buttonText.gameObject)
        {
            SetPartActive(buttonImage.gameObject, false);
        }

        if (buttonText != null)
        {
            SetPartActive(buttonText.gameObject, true);
            buttonText.text = keyName;
        }
    }

    void ShowSprite(Sprite sprite)
    {
        if (buttonImage == null)
        {
            buttonImage = GetComponentInChildren<Image>(true);
        }

        if (buttonText != null && buttonImage != null && buttonText.gameObject != buttonImage.gameObject)
        {
            SetPartActive(buttonText.gameObject, false);
        }

        if (buttonImage != null)
        {
            SetPartActive(buttonImage.gameObject, true);
            buttonImage.sprite = sprite;
        }
    }

    /// <summary>
    /// Shows or hides the image or text part; the graphic's own object is left to its callers.
    /// </summary>
    void SetPartActive(GameObject part, bool isActive)
    {
        if (part != gameObject)
        {
            part.SetActive(isActive);
        }
    }
}

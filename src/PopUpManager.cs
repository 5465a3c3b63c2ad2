/*
 * Opens and closes PopUpWindow components by array index from one scene-wide instance, and records
 * in currentWindow which one was opened last. Indices 0, 1 and 2 map to Options, Victory and
 * Defeat, and closing any index sets Closed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PopUpManager : MonoBehaviour 
{
    public static PopUpManager instance { get; private set; }

    public PopUpWindow[] popupWindows;

	public enum POPUP_WINDOWS
			{ Options, Victory, Defeat, Closed }

    public POPUP_WINDOWS currentWindow;
    
	private void Awake ()
	{
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void OpenPopUp (int index)
    {
        // An index above 2 still opens that array slot but leaves currentWindow unchanged; an
        // index past the array's end throws.
        switch (index)
        {
            case 0: 
                AudioManager.instance.PlayRoundRobinSFX(8);
                
                currentWindow = POPUP_WINDOWS.Options; 
                break;

            case 1: currentWindow = POPUP_WINDOWS.Victory; break;
            case 2: currentWindow = POPUP_WINDOWS.Defeat; break;
        }

        popupWindows[index].OpenWindow();
    }

    public void ClosePopUp (int index)
    {
        currentWindow = POPUP_WINDOWS.Closed;
        popupWindows[index].CloseWindow();
    }

    public void CloseAllPopUps ()
    {
        // Closes every window but leaves currentWindow as it was.
        foreach (PopUpWindow popup in popupWindows)
        {
            popup.CloseWindow();
        }
    }
}

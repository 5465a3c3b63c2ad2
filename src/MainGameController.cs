using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;

/// <summary>
/// Root of the game's persistent objects. It lives in the boot scene, is kept across every scene
/// load, and the global managers (GameDataManager, AudioManager, FadeController, LevelLoader and
/// the rest) sit under it, so they survive with it. It must wake before them: AudioManager
/// parents itself under this transform in its own Awake. It also applies the display settings
/// that are kept outside any one scene.
/// </summary>
public class MainGameController : MonoBehaviour
{
    public static MainGameController instance { get; private set; }

    /// <summary>
    /// Drops boss health and phase thresholds to 1 (read by EnemyBase) for quick testing.
    /// </summary>
    public bool debugMode;

    private bool isPostprocessingEnabled = true;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        // Everything under this root is kept too, so the managers only need to be its children.
        DontDestroyOnLoad(gameObject);
    }

    void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    public void SetFramerate(int fps)
    {
        Application.targetFrameRate = fps;
    }

    public void SetVSync(bool isEnabled)
    {
        QualitySettings.vSyncCount = isEnabled ? 1 : 0;
    }

    /// <summary>
    /// Turns the post-processing of every camera on or off. The choice is kept, and cameras of
    /// scenes loaded later get it too.
    /// </summary>
    public void SetPostprocessing(bool isEnabled)
    {
        isPostprocessingEnabled = isEnabled;
        ApplyPostprocessing();
    }

    /// <summary>
    /// Puts every Dialoguer global variable back to its initial value, as a new game needs.
    /// </summary>
    public void ResetDialoguerVariables()
    {
        DialoguerCore.DialoguerDataManager.Initialize();
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // The new scene's cameras are awake by now.
        ApplyPostprocessing();
    }

    void ApplyPostprocessing()
    {
        foreach (PostProcessingBehaviour postProcessing in FindObjectsOfType<PostProcessingBehaviour>())
        {
            postProcessing.enabled = isPostprocessingEnabled;
        }
    }
}

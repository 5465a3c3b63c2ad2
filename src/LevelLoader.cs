using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Every scene change goes through here. A level load replaces all loaded scenes (the hero scene
/// loaded additively included); the hero scene is added on top of the level that asked for it.
/// When a level load ends, input handling is released again (the pause menu blocks it with
/// InputControlManager.isLoadingLevel before changing scene).
/// </summary>
public class LevelLoader : MonoBehaviour
{
    public static LevelLoader instance { get; private set; }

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
    }

    void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    /// <summary>
    /// Loads a scene by name, replacing every loaded scene, the hero scene added to the level
    /// included. For example "MainMenu", "Level Select" or "Level_3".
    /// </summary>
    public void LoadLevel(string sceneName)
    {
        Debug.Log("Loading level: " + sceneName);
        SceneManager.LoadScene(sceneName, LoadSceneMode.Single);
    }

    /// <summary>
    /// Level scenes are named after their index: 3 loads "Level_3".
    /// </summary>
    public void LoadLevelFromIndex(int levelIndex)
    {
        LoadLevel("Level_" + levelIndex);
    }

    /// <summary>
    /// Adds a scene on top of the loaded ones, such as the chosen hero ("Paladin", "Archer", ...).
    /// Its objects appear once the load ends, a frame later, so callers poll for them.
    /// </summary>
    public void LoadSceneAdditive(string sceneName)
    {
        Debug.Log("Loading additive scene: " + sceneName);
        SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
    }

    /// <summary>
    /// Loads the active scene again (the level, not the additive hero scene), e.g. to retry a
    /// battle.
    /// </summary>
    public void ReloadLevel()
    {
        LoadLevel(SceneManager.GetActiveScene().name);
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (mode != LoadSceneMode.Single)
        {
            return;
        }

        // The pause menu sets this before changing scene; the new scene takes input again.
        if (InputControlManager.instance)
        {
            InputControlManager.instance.isLoadingLevel = false;
        }
    }
}

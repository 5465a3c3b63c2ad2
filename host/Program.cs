using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// The start program: boots the game headless and runs it from commands on standard input.
/// </summary>
public static class Program
{
    public static void Main()
    {
        GameHost.Boot();
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            Command(line.Trim());
        if (Engine.QuitRequested)
            Console.WriteLine("Application quit");
    }

    /// <summary>
    /// One command: a key name, "hold KEY SECONDS", "wait SECONDS" or "show".
    /// </summary>
    public static void Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;
        KeyCode key;
        switch (words[0])
        {
            case "wait":
                Engine.Run(Seconds(words[1]));
                break;
            case "hold":
                if (!Enum.TryParse(words[1], true, out key))
                {
                    Console.WriteLine("Unknown key: " + words[1]);
                    break;
                }
                Input.Hold(key);
                Engine.Run(Seconds(words[2]));
                Input.Release(key);
                Engine.Step();
                break;
            case "show":
                Show();
                break;
            default:
                if (!Enum.TryParse(words[0], true, out key))
                {
                    Console.WriteLine("Unknown command: " + words[0]);
                    break;
                }
                Input.Press(key);
                Engine.Step();
                Engine.Step();
                break;
        }
    }

    static float Seconds(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Prints the loaded scenes, the selected UI object and every active text, each with its place in the hierarchy, then
    /// the main camera's post-processing look and the fighters.
    /// </summary>
    public static void Show()
    {
        for (int i = 0; i < SceneManager.sceneCount; i++)
            Console.WriteLine("Scene: " + SceneManager.GetSceneAt(i).name + (SceneManager.GetSceneAt(i) == SceneManager.GetActiveScene() ? " (active)" : ""));
        if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null)
            Console.WriteLine("Selected: " + PathOf(EventSystem.current.currentSelectedGameObject.transform));
        foreach (var text in Object.FindObjectsOfType<TMPro.TextMeshProUGUI>().Where(t => !string.IsNullOrEmpty(t.text)))
            Console.WriteLine("  " + PathOf(text.transform) + ": " + text.text.Replace("\n", " / "));
        foreach (var text in Object.FindObjectsOfType<UnityEngine.UI.Text>().Where(t => !string.IsNullOrEmpty(t.text)))
            Console.WriteLine("  " + PathOf(text.transform) + ": " + text.text.Replace("\n", " / "));
        // No picture: the main camera's post-processing look and the fighters' places and health stand in for what the
        // screen would show.
        var look = Camera.main != null ? Camera.main.GetComponent<PostProcessingBehaviour>() : null;
        if (look != null)
            Console.WriteLine("Camera look: " + (look.profile != null ? look.profile.name : "none") + (look.enabled ? " (on)" : " (off)"));
        foreach (var hero in Object.FindObjectsOfType<PlayerControl>())
            Console.WriteLine("Hero " + hero.currentClass + " at " + hero.transform.position + ", HP " + hero.currentHealth + "/" + hero.maxHealth);
        foreach (var boss in Object.FindObjectsOfType<EnemyBase>())
            Console.WriteLine("Boss " + boss.name + " at " + boss.transform.position + ", HP " + boss.currentHealth + "/" + boss.maxHealth);
    }

    static string PathOf(Transform transform)
    {
        string path = transform.name;
        for (Transform parent = transform.parent; parent != null; parent = parent.parent)
            path = parent.name + "/" + path;
        return path;
    }
}

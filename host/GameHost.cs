using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Marks a static method (Scene) that builds the objects of the named scenes, as the scene file would hold them.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class SceneBuilderAttribute : Attribute
{
    public readonly string[] sceneNames;

    public SceneBuilderAttribute(params string[] sceneNames)
    {
        this.sceneNames = sceneNames;
    }
}

/// <summary>
/// The engine's part: the build list, the scene builders, and booting into the first scene.
/// </summary>
public static class GameHost
{
    public const string BootSceneName = "Boot";

    static readonly Dictionary<string, Action<Scene>> builders = FindBuilders();

    static Dictionary<string, Action<Scene>> FindBuilders()
    {
        var found = new Dictionary<string, Action<Scene>>();
        foreach (var method in typeof(GameHost).Assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
        {
            var attribute = method.GetCustomAttribute<SceneBuilderAttribute>();
            if (attribute == null)
                continue;
            var build = (Action<Scene>)Delegate.CreateDelegate(typeof(Action<Scene>), method);
            foreach (string name in attribute.sceneNames)
                found[name] = build;
        }
        return found;
    }

    /// <summary>
    /// Empties the world and loads the boot scene, as the engine does at start; returns after its first frame.
    /// </summary>
    public static void Boot()
    {
        Engine.Reset();
        SceneManager.buildScenes = BuildScenes();
        // Once per process, however many times the game boots (tests boot it again and again).
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneLoaded += OnSceneLoaded;
        SceneManager.LoadScene(BootSceneName);
        Engine.Step();
    }

    /// <summary>
    /// The build settings' scene list: the boot scene (index 0) and the main menu (index 1, which the demo's F2 loads),
    /// then every scene the game loads by name.
    /// </summary>
    static List<string> BuildScenes()
    {
        var scenes = new List<string> { BootSceneName, "MainMenu", "Level Select", "Tutorial", "Intro", "Fain_CG_Scene1", "Fritz_CG_Scene1", "Credits", "Level_0_HUB" };
        for (int i = 0; i <= 12; i++)
            scenes.Add("Level_" + i);
        scenes.AddRange(new[] { "Paladin", "Archer", "Mage", "Assassin" });
        return scenes;
    }

    static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        Console.WriteLine("Scene loaded: " + scene.name + (mode == LoadSceneMode.Additive ? " (additive)" : ""));
        Action<Scene> build;
        if (builders.TryGetValue(scene.name, out build))
            build(scene);
        else
            Console.WriteLine("No objects for scene " + scene.name);
    }
}

using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;

/// <summary>
/// The story parts of a level scene (Level_0_HUB and the story levels): the level's opening
/// dialogue, the camera's post-processing looks, and in the hub the dialogue trigger zones, the
/// NPC to talk to, the characters the dialogue camera focuses on and the Mage's tower.
/// </summary>
public static class StoryExtras
{
    /// <summary>
    /// Dialogue ids: a story level's opening is 300 + 20 * hero + level (the hub is level 0).
    /// </summary>
    public const int OpeningDialogueBase = 300;
    public const int HubPathDialogue = 380;
    public const int HubWolfDialogue = 381;
    public const int HubNpcDialogue = 382;
    /// <summary>
    /// Dialoguer global boolean set when the hub path event has played (it then stays off).
    /// </summary>
    public const int HubPathSeenFlag = 216;

    /// <summary>
    /// Called by the level's builder at the end of its build, with the level's root.
    /// </summary>
    public static void Build(Scene scene, Transform levelRoot)
    {
        var levelManager = levelRoot.GetComponentInChildren<LevelManager>(true);
        if (levelManager != null)
            levelManager.dialogueToPlay = OpeningDialogue(GameDataManager.instance.currentCharacter, levelManager.levelIndex);

        AddPostProcessing(levelRoot);

        if (scene.name == "Level_0_HUB" && levelManager != null)
            BuildHub(levelRoot, levelManager);
    }

    public static int OpeningDialogue(GameDataManager.CHARACTERS hero, int levelIndex)
    {
        return OpeningDialogueBase + 20 * (int)hero + levelIndex;
    }

    /// <summary>
    /// The level camera gets the post-processing behaviour and the manager that the dialogue's
    /// CHANGECAMERAFX switches (normal and "malice" profiles), unless it has them already.
    /// </summary>
    static void AddPostProcessing(Transform levelRoot)
    {
        var controller = levelRoot.GetComponentInChildren<CameraController>(true);
        Camera camera = controller != null && controller.gameCamera != null ? controller.gameCamera : levelRoot.GetComponentInChildren<Camera>(true);
        if (camera == null || camera.GetComponent<PostProcessManager>() != null)
            return;
        var behaviour = camera.GetComponent<PostProcessingBehaviour>();
        if (behaviour == null)
            behaviour = camera.gameObject.AddComponent<PostProcessingBehaviour>();
        var manager = camera.gameObject.AddComponent<PostProcessManager>();
        manager.normal = ScriptableObject.CreateInstance<PostProcessingProfile>();
        manager.normal.name = "Normal";
        manager.malice = ScriptableObject.CreateInstance<PostProcessingProfile>();
        manager.malice.name = "Malice";
        behaviour.profile = manager.normal;
    }

    /// <summary>
    /// Along the hub's walk, a few steps apart from the hero's start: the NPC (the interact key
    /// plays its dialogue), the path event (plays once), then the wolf event, whose dialogue starts
    /// the wolf fight. The Mage's tower, at the far end, appears after that fight (VictoryScreenManager).
    /// </summary>
    static void BuildHub(Transform levelRoot, LevelManager levelManager)
    {
        Transform story = Ui.Obj("Story", levelRoot).transform;
        float startX = levelManager.initialPlayerStartLocation != null ? levelManager.initialPlayerStartLocation.position.x : 0f;
        float maxX = Mathf.Max(levelManager.playerLevelMaxClamp.x, startX + 24f);

        var npc = Ui.Add<Interactable>("Guill", story);
        npc.transform.position = new Vector3(startX + 6f, 0f, 0f);
        npc.interactableName = "Guill";
        npc.dialogueToPlayIndex = HubNpcDialogue;
        Zone(npc.gameObject, 3f);
        npc.gameObject.AddComponent<DialogueCharacter>().names = new[] { "Guill" };
        GameObject prompt = Ui.Obj("InteractText", npc.transform, false);
        Ui.Tmp("Label", prompt.transform, "[Up] Talk");
        npc.interactTextObject = Ui.Tween(prompt, "SHOW", DOTweenAnimationType.None, 0.3f);

        DialogueEventObject path = EventZone("PathEvent", story, startX + 12f, HubPathDialogue);
        path.disableIfDialogueIsFinished = true;
        path.checkGlobalVariableOnCollide = HubPathSeenFlag;
        DialogueEventObject wolf = EventZone("WolfEvent", story, startX + 20f, HubWolfDialogue);

        Ui.Add<EventTriggerObjectManager>("EventTriggerObjectManager", story).dialogueEventTriggerObjects =
            new List<DialogueEventObject> { path, wolf };
        Ui.Add<InteractableManager>("InteractableManager", story).interactableObjects = new List<Interactable> { npc };

        GameObject tower = Ui.Obj("FritzTower", story);
        tower.transform.position = new Vector3(maxX - 2f, 0f, 0f);
        tower.AddComponent<CutsceneObject>().objectID = "fritz_tower";
    }

    static DialogueEventObject EventZone(string name, Transform parent, float x, int dialogue)
    {
        var zone = Ui.Add<DialogueEventObject>(name, parent);
        zone.transform.position = new Vector3(x, 0f, 0f);
        zone.dialogueToPlay = dialogue;
        Zone(zone.gameObject, 2f);
        return zone;
    }

    /// <summary>
    /// A tall trigger box, so the hero enters it wherever it walks or jumps.
    /// </summary>
    static void Zone(GameObject go, float width)
    {
        Ui.TriggerBox(go, new Vector2(width, 40f));
    }
}

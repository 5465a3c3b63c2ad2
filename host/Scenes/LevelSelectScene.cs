/*
 * Builds the free-mode level select scene. Build makes the LevelSelectController first, then the
 * camera rig, then calls Tower and Panels, which fill the controller's fields with the objects
 * they create. Every per-level array is sized by Levels, so AreaNames, the stats cards and the
 * sprite lists have to stay the same length. Buttons get their click handlers when they are
 * created and their hover handlers through OnSelect.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// "Level Select" (free mode): the level tower (LevelSelector, one glowing spot and one lock per
/// level, clouds above the highest unlocked level), the camera that follows the cursor, and LevelSelectController's
/// difficulty and hero panels, whose buttons call the controller's hover (on select) and click handlers.
/// </summary>
public static class LevelSelectScene
{
    /// <summary>
    /// Sets the tower height, the length of every per-level array, and the camera's upper bound.
    /// With 13, the levels sit at y 0 to 60.
    /// </summary>
    public const int Levels = 13;

    /// <summary>
    /// Must hold exactly Levels entries, one per tower level in order from the bottom. Panels hands
    /// the controller a copy of this array.
    /// </summary>
    static readonly string[] AreaNames =
    {
        "Frozen Woods", "Slime Caverns", "Labyrinth", "Graveyard", "Ancient Ruins", "Desert", "Goblin Market",
        "Mushroom Forest", "Storm Temple", "Sky Sanctum", "Watcher's Eye", "The Abyss", "The Summit"
    };

    [SceneBuilder("Level Select")]
    static void Build(Scene scene)
    {
        // Created first because Tower and Panels both write into this controller.
        var controller = Ui.Add<LevelSelectController>("LevelSelectController");
        controller.levelTowerMaterial = Ui.Material("Level Tower");

        // Camera following the tower's cursor (LevelSelector sets its target); drag to look around on mobile.
        var cameraController = Ui.Add<CameraController>("CameraController");
        GameObject cameraObject = Ui.Obj("Main Camera");
        cameraObject.tag = "MainCamera";
        // Placing the camera at z -10 puts it in front of the tower sprites, which lie at z 0.
        cameraObject.transform.position = new Vector3(0f, 0f, -10f);
        cameraController.gameCamera = cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<AudioListener>();
        cameraObject.AddComponent<DragCamera>();
        cameraController.isInitialized = true;
        cameraController.startBattle = true;
        cameraController.camSpeed = 2f;
        cameraController.minCamTransformValue = new Vector2(-5f, -5f);
        // The y limit of 5 * Levels gives 65, which covers the top level at 5 * 12 = 60 with a
        // margin of 5.
        cameraController.maxCamTransformValue = new Vector2(5f, 5f * Levels);
        // An empty array is used rather than null, so the camera has no extra targets.
        cameraController.otherTargets = new Transform[0];

        Tower(controller);
        Panels(controller);
    }

    static void Tower(LevelSelectController controller)
    {
        // LevelSelector keeps two parallel arrays, levelSelectionTransforms and lockedObjects,
        // where entry i of each belongs to level i.
        var selector = Ui.Add<LevelSelector>("Level Tower");
        Transform tower = selector.transform;
        selector.levelSelectionTransforms = new Transform[Levels];
        selector.lockedObjects = new GameObject[Levels];
        for (int i = 0; i < Levels; i++)
        {
            Transform level = Ui.Obj("Level " + i, tower).transform;
            // The levels are stacked 5 units apart, so level 3 sits at y 15.
            level.localPosition = new Vector3(0f, 5f * i, 0f);
            level.gameObject.AddComponent<SpriteRenderer>().sprite = Ui.Sprite();
            level.gameObject.AddComponent<SpriteGlow>().enabled = false;
            // A 4-by-4 collider on a 5-unit spacing leaves a 1-unit gap, so the click areas of
            // neighbouring levels never overlap.
            level.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(4f, 4f);
            // The levelIndex matches the array slot, so a click on this spot reports the same i
            // that the selector uses.
            level.gameObject.AddComponent<LevelAreaButton>().levelIndex = i;
            selector.levelSelectionTransforms[i] = level;
            // Each level gets its own Lock child, stored at the same index as its spot.
            selector.lockedObjects[i] = Ui.Obj("Lock", level, false);
        }
        selector.cloudsTransform = Ui.Add<SpriteRenderer>("Clouds", tower).transform;
        // Each cloud height sits 3 units above its level: 3, 8, and so on up to 63 for level 12.
        selector.cloudYValues = Ui.Many(Levels, i => 5f * i + 3f);
        controller.levelSelectControls = Ui.Tmp("LevelSelectControls", Ui.Add<Canvas>("Tower Canvas").transform, "[Up/Down] Choose stage   [Enter] Select").gameObject;
    }

    static void Panels(LevelSelectController controller)
    {
        Transform canvas = Ui.Add<Canvas>("Level Select Canvas").transform;

        // Difficulty panel: the boss's stats for the chosen level, then the difficulty.
        controller.difficultySelectCanvasGroup = Panel("DifficultySelectPanel", canvas);
        Transform difficulty = controller.difficultySelectCanvasGroup.transform;
        // The array is copied, so changes made through controller.areaNames leave the static list
        // untouched.
        controller.areaNames = (string[])AreaNames.Clone();
        // Builds one stats card per level by calling Stats with indices 0 to Levels - 1.
        controller.enemyStatsUI = Ui.Many(Levels, Stats);
        controller.bossPortraitSprites = Ui.Sprites(Levels);
        controller.areaPreviewSprites = Ui.Sprites(Levels);
        controller.areaNameText = Ui.Tmp("AreaName", difficulty);
        controller.areaPreview = Ui.Image("AreaPreview", difficulty);
        controller.bossPortrait = Ui.Image("BossPortrait", difficulty);
        controller.bossName = Ui.Tmp("BossName", difficulty);
        controller.bossStats = Ui.Tmp("BossStats", difficulty);
        Button normal = Ui.Button("NormalButton", difficulty, controller.NormalDifficultyButton, "Normal");
        Button heroic = Ui.Button("HeroicButton", difficulty, controller.HeroicDifficultyButton, "Heroic");
        Button nightmare = Ui.Button("NightmareButton", difficulty, controller.NightmareDifficultyButton, "Nightmare");
        Button difficultyBack = Ui.Button("BackButton", difficulty, controller.BackButton, "Back");
        // The hover handler runs first, then the button is recorded as the current difficulty.
        OnSelect(normal, controller.HoverNormal, () => controller.SetCurrentlySelectedDifficulty(normal));
        OnSelect(heroic, controller.HoverHeroic, () => controller.SetCurrentlySelectedDifficulty(heroic));
        OnSelect(nightmare, controller.HoverNightmare, () => controller.SetCurrentlySelectedDifficulty(nightmare));
        OnSelect(difficultyBack, () => controller.PlayRoundRobinSFX(0));
        // Links the four buttons for arrow-key navigation in the order given, with Back last.
        Ui.Chain(false, normal, heroic, nightmare, difficultyBack);
        controller.initialDifficultySelected = normal;

        // Hero panel: hovering picks the hero, clicking starts the level; the Tutorial key leads to the tutorial.
        controller.characterSelectCanvasGroup = Panel("CharacterSelectPanel", canvas);
        Transform heroes = controller.characterSelectCanvasGroup.transform;
        UnityAction[] hovers = { controller.HoverPaladin, controller.HoverArcher, controller.HoverMage, controller.HoverAssassin };
        string[] names = { "Paladin", "Archer", "Mage", "Assassin" };
        // The array has one slot more than there are heroes, so the Back button can sit last in
        // the navigation chain.
        var heroButtons = new Selectable[names.Length + 1];
        for (int i = 0; i < names.Length; i++)
        {
            // Copies the loop index into a local. Without the copy, every lambda would see the
            // final value of i, which is 4, and call SelectCharacter(4).
            int index = i;
            Button hero = Ui.Button(names[i] + "Button", heroes, () => controller.SelectCharacter(index), names[i]);
            OnSelect(hero, hovers[i], () => controller.SetCurrentlySelectedCharacter(hero));
            heroButtons[i] = hero;
        }
        Button heroesBack = Ui.Button("BackButton", heroes, controller.BackButton, "Back");
        OnSelect(heroesBack, () => controller.PlayRoundRobinSFX(0));
        heroButtons[names.Length] = heroesBack;
        Ui.Chain(false, heroButtons);
        controller.initialCharacterSelected = heroButtons[0];

        controller.controlsLabel = Ui.Tmp("ControlsLabel", canvas, "[Arrows] Move   [Enter] Select   [T] Tutorial").gameObject;
        // The controls label starts hidden, and the controller decides when to show it.
        controller.controlsLabel.SetActive(false);
    }

    static CanvasGroup Panel(string name, Transform parent)
    {
        // Hidden panels start neither interactable nor blocking raycasts, so they take no clicks
        // or pointer events until the controller changes these flags.
        var panel = Ui.Group(name, parent, 0f);
        panel.interactable = false;
        panel.blocksRaycasts = false;
        return panel;
    }

    /// <summary>The boss stats card of level i (EnemyStatsUI asset).</summary>
    static EnemyStatsUI Stats(int level)
    {
        var stats = ScriptableObject.CreateInstance<EnemyStatsUI>();
        // Indexes LevelScene.LevelBosses by level, so that table needs an entry for each level
        // from 0 to Levels - 1.
        stats.enemyName = LevelScene.BossName(LevelScene.LevelBosses[level]);
        // The normal stats grow in steps with integer division. Level 0 gives health 2, damage 1,
        // range 1. Level 5 gives 3, 2, 3. Level 12 gives 6, 4, 1.
        stats.normalHealth = 2 + level / 3;
        stats.normalDamage = 1 + level / 4;
        stats.normalRange = 1 + level % 3;
        stats.normalType = "Melee";
        stats.normalSpecial = "None";
        // Heroic adds 1 to health and damage and keeps the range. Level 12 gives 7, 5, 1.
        stats.heroicHealth = stats.normalHealth + 1;
        stats.heroicDamage = stats.normalDamage + 1;
        stats.heroicRange = stats.normalRange;
        stats.heroicType = stats.normalType;
        stats.heroicSpecial = "Faster attacks";
        // Nightmare adds 2 to health and damage and 1 to range. Level 12 gives 8, 6, 2.
        stats.nightmareHealth = stats.normalHealth + 2;
        stats.nightmareDamage = stats.normalDamage + 2;
        stats.nightmareRange = stats.normalRange + 1;
        stats.nightmareType = stats.normalType;
        stats.nightmareSpecial = "Relentless";
        return stats;
    }

    /// <summary>Calls the handlers when the object is selected (keyboard) or pointed at, as the scene's EventTrigger does.</summary>
    static void OnSelect(Component on, params UnityAction[] actions)
    {
        // Adds a fresh EventTrigger, so each component should go through OnSelect only once.
        var trigger = on.gameObject.AddComponent<EventTrigger>();
        foreach (EventTriggerType type in new[] { EventTriggerType.Select, EventTriggerType.PointerEnter })
        {
            var entry = new EventTrigger.Entry { eventID = type };
            foreach (UnityAction action in actions)
                entry.callback.AddListener(data => action());
            trigger.triggers.Add(entry);
        }
    }
}

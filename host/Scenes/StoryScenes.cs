using System.Collections.Generic;
using System.Reflection;
using Anima2D;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

/// <summary>
/// The story's own scenes: the Intro and the two CG scenes (a camera, a timeline, a movie, the
/// hero's cutscene figure, and CGSceneManager, which starts the scene's dialogue), and the Tutorial.
/// What happens in them is dialogue data (src/Data/dialogues.txt).
/// </summary>
public static class StoryScenes
{
    /// <summary>
    /// The names the dialogue data focuses on for each hero (GameDataManager.CHARACTERS order).
    /// </summary>
    static readonly string[] HeroNames = { "Lionel", "Faindrel", "Fritz", "Dark Echo" };

    /// <summary>
    /// The Intro's dialogue ends by loading the hero's first scene. The data's branches test global
    /// booleans only (the hero is a global float), so the Intro gives CGSceneManager the dialogue of
    /// the chosen hero: 1 to 4 in GameDataManager.CHARACTERS order.
    /// </summary>
    [SceneBuilder("Intro")]
    static void BuildIntro(Scene scene)
    {
        int hero = (int)GameDataManager.instance.currentCharacter;
        BuildCutsceneStage(1 + hero);
        BuildFigure("intro_hero", HeroNames[hero]);
    }

    [SceneBuilder("Fain_CG_Scene1")]
    static void BuildFainScene(Scene scene)
    {
        BuildCutsceneStage(5);
        BuildFigure("fain", "Faindrel");
        Ui.Obj("Bow", null).AddComponent<CutsceneObject>().objectID = "fain_bow";
    }

    [SceneBuilder("Fritz_CG_Scene1")]
    static void BuildFritzScene(Scene scene)
    {
        BuildCutsceneStage(6);
        BuildFigure("fritz", "Fritz");
    }

    /// <summary>
    /// The Tutorial: a floor to practise on, the TutorialManager (the hero's move panel and the
    /// controls legend of 36 binding graphics), the battle HUD in its tutorial form, the camera, the
    /// managers the hero reads (battle manager, music, object pool) and the loading tips. The hero
    /// comes in its own additive scene, loaded by TutorialManager.
    /// </summary>
    [SceneBuilder("Tutorial")]
    static void BuildTutorial(Scene scene)
    {
        LevelScene.Layers.Register();
        Transform root = Ui.Obj("Tutorial").transform;
        LevelScene.Solid("Floor", root, new Vector3(0f, -2.5f, 0f), new Vector2(60f, 5f), "SolidFloor", LevelScene.Layers.Level);
        foreach (float x in new[] { -21f, 21f })
            LevelScene.Solid("Wall", root, new Vector3(x, 10f, 0f), new Vector2(2f, 40f), "Level", LevelScene.Layers.Level);

        CameraController camera = BuildCamera(new Vector3(0f, 3f, -10f));
        camera.otherTargets = new[] { Ui.Obj("Camera Focus", root).transform };
        camera.otherTargets[0].position = new Vector3(0f, 3f, 0f);
        camera.startBattle = false;

        var battleManager = Ui.Add<BattleManager>("BattleManager", root);
        battleManager.playerStart = Ui.Obj("Player Start", battleManager.transform).transform;
        battleManager.playerStart.position = LevelScene.PlayerStart;
        var music = Ui.Add<BattleMusicManager>("BattleMusicManager", root);
        music.musicSource = Ui.Source("Battle Music", music.transform);
        music.battleMusic = new PhasedMusic[0];
        Pool.Build(root);

        Transform canvas = Ui.Add<Canvas>("Tutorial Canvas", root).transform;
        BuildTutorialHud(canvas);
        BuildTutorialManager(root, canvas);
        BuildTips(canvas);
    }

    /// <summary>
    /// BattleUIHandler with isTutorial: the hero's icon and bars; it fades in once the hero is placed.
    /// </summary>
    static void BuildTutorialHud(Transform canvas)
    {
        var hud = Ui.Add<BattleUIHandler>("Battle HUD", canvas);
        hud.isTutorial = true;
        hud.dynamicCanvasGroup = Ui.Group("Dynamic HUD", hud.transform, 0f);
        Transform dynamic = hud.dynamicCanvasGroup.transform;
        hud.playerIcon = Ui.Image("Player Icon", dynamic);
        hud.playerIconSprites = Ui.Sprites(4);
        hud.playerHPBar = Ui.Image("Player HP Bar", dynamic);
        hud.playerEnergyBar = Ui.Image("Player Energy Bar", dynamic);
        hud.playerHPOutline = Ui.Add<UnityEngine.UI.Outline>("Player HP Outline", dynamic);
        hud.playerHPOutline.enabled = false;
        hud.playerStaminaOutline = Ui.Add<UnityEngine.UI.Outline>("Player Stamina Outline", dynamic);
        hud.playerStaminaOutline.enabled = false;
        hud.phaseImages = new UnityEngine.UI.Image[0];
        hud.enemyHPPhaseColors = new Color[0];
    }

    /// <summary>
    /// The four heroes' move panels (hidden until the hero is known) and the controls legend: each
    /// binding graphic shows a key's name or a button's sprite.
    /// </summary>
    static void BuildTutorialManager(Transform root, Transform canvas)
    {
        var tutorial = Ui.Add<TutorialManager>("TutorialManager", root);
        tutorial.playerStartPosition = Ui.Obj("Player Start", tutorial.transform).transform;
        tutorial.playerStartPosition.position = LevelScene.PlayerStart;
        tutorial.paladinActionsPanel = ActionsPanel(canvas, "Paladin");
        tutorial.archerActionsPanel = ActionsPanel(canvas, "Archer");
        tutorial.mageActionsPanel = ActionsPanel(canvas, "Mage");
        tutorial.assassinActionsPanel = ActionsPanel(canvas, "Assassin");

        tutorial.controlsObject = Ui.Obj("Controls", canvas);
        foreach (FieldInfo field in typeof(TutorialManager).GetFields())
        {
            if (field.FieldType != typeof(UIButtonGraphic))
                continue;
            var graphic = Ui.Add<UIButtonGraphic>(field.Name, tutorial.controlsObject.transform);
            graphic.buttonImage = Ui.Image("Button", graphic.transform);
            graphic.buttonText = Ui.Tmp("Key", graphic.transform);
            field.SetValue(tutorial, graphic);
        }
    }

    static GameObject ActionsPanel(Transform canvas, string hero)
    {
        GameObject panel = Ui.Obj(hero + " Actions", canvas, false);
        Ui.Tmp("Title", panel.transform, hero + " moves");
        return panel;
    }

    /// <summary>
    /// The loading tips box: TipsHandler picks the current hero's tips and cross-fades them.
    /// </summary>
    static void BuildTips(Transform canvas)
    {
        var tips = Ui.Add<TipsHandler>("Tips", canvas);
        tips.tipsText = Ui.Tmp("Tip", tips.transform);
        GameObject text = tips.tipsText.gameObject;
        text.AddComponent<CanvasGroup>();
        tips.textSwapAnim = Ui.Tween(text, "FADEOUT", DOTweenAnimationType.Fade, 0.5f);
        Ui.Tween(text, "FADEIN", DOTweenAnimationType.Fade, 0.5f).endValueFloat = 1f;
        tips.tipsCycleTime = 6f;
        tips.tips = new List<string>();
        tips.lionelTips = Tips("Lionel");
        tips.faindrelTips = Tips("Faindrel");
        tips.fritzTips = Tips("Fritz");
        tips.DETips = Tips("Dark Echo");
    }

    static string[] Tips(string hero)
    {
        return Ui.Many(3, i => hero + " tip " + (i + 1));
    }

    /// <summary>
    /// What every cutscene scene holds: the camera with its post-processing and shaker under a
    /// CameraController rig, the timeline, the movie, the ambient and voice audio and the CGSceneManager.
    /// </summary>
    static void BuildCutsceneStage(int dialogueIndex)
    {
        BuildCamera(new Vector3(0f, 0f, -10f));

        var director = Ui.Add<PlayableDirector>("Timeline");
        director.playOnAwake = false;
        director.playableAsset = new PlayableAsset("Cutscene", 30.0);
        Ui.Add<TimelineManager>("TimelineManager").playables = new[] { director };

        var movie = Ui.Add<MovieManager>("MovieManager");
        movie.videoPlayer = movie.gameObject.AddComponent<VideoPlayer>();
        movie.videoPlayer.playOnAwake = false;
        movie.videoPlayer.clip = new VideoClip("Movie", 20.0);
        movie.videoAudioSource = Ui.Source("MovieAudio", movie.transform);
        movie.videoAudioSource.clip = Ui.Clip("Movie audio", 20f);

        // The scene's own ambient and voice sources take their volumes from the options.
        Ui.Source("Ambient Audio", null).gameObject.AddComponent<CutsceneAmbientAudio>();
        Ui.Source("Voice Audio", null).gameObject.AddComponent<CutsceneVoiceAudio>();

        var manager = Ui.Add<CGSceneManager>("CGSceneManager");
        manager.playDialogueOnStart = true;
        manager.dialogueIndex = dialogueIndex;
    }

    /// <summary>
    /// The scene camera: tagged MainCamera, with the post-processing behaviour and its manager
    /// (normal and "malice" profiles) and a CameraShaker, under a CameraController rig that follows
    /// what the dialogue focuses on.
    /// </summary>
    public static CameraController BuildCamera(Vector3 position)
    {
        var controller = Ui.Add<CameraController>("CameraRig");
        var camera = Ui.Add<Camera>("Main Camera", controller.transform);
        camera.gameObject.tag = "MainCamera";
        camera.fieldOfView = 78f;
        camera.transform.position = position;
        var postProcessing = camera.gameObject.AddComponent<PostProcessingBehaviour>();
        var postProcessManager = camera.gameObject.AddComponent<PostProcessManager>();
        postProcessManager.normal = Profile("Normal");
        postProcessManager.malice = Profile("Malice");
        postProcessing.profile = postProcessManager.normal;
        camera.gameObject.AddComponent<CameraShaker>();

        controller.gameCamera = camera;
        controller.camSpeed = 2f;
        controller.isInitialized = true;
        controller.startBattle = true;
        controller.minCamTransformValue = new Vector2(-50f, -10f);
        controller.maxCamTransformValue = new Vector2(50f, 10f);
        controller.otherTargets = new Transform[0];
        return controller;
    }

    static PostProcessingProfile Profile(string name)
    {
        var profile = ScriptableObject.CreateInstance<PostProcessingProfile>();
        profile.name = name;
        return profile;
    }

    /// <summary>
    /// A hero's cutscene figure: a CutsceneObject and DialogueCharacter by that id and name, its
    /// fader and material, and an animated body (tagged CutsceneAnimator) with its helper.
    /// </summary>
    static void BuildFigure(string id, string characterName)
    {
        GameObject figure = Ui.Obj(id);
        figure.transform.position = new Vector3(3f, 0f, 0f);
        figure.AddComponent<CutsceneObject>().objectID = id;
        figure.AddComponent<DialogueCharacter>().names = new[] { characterName };

        GameObject body = Ui.Obj("Body", figure.transform);
        body.tag = "CutsceneAnimator";
        body.AddComponent<Animator>();
        var helper = body.AddComponent<CutsceneCharacterHelper>();
        helper.alwaysGrounded = true;
        var particles = Ui.Add<ParticleSystem>("Dust", body.transform);
        particles.playOnAwake = false;
        helper.otherParticleSystems = new[] { particles };

        var fader = figure.AddComponent<CharacterFader>();
        fader.ID = id;
        var mesh = body.AddComponent<SpriteMeshInstance>();
        mesh.color = new Color(1f, 1f, 1f, 0f);
        fader.spriteMeshInstanceRenderers = new[] { mesh };
        var sprite = Ui.Add<SpriteRenderer>("Shadow", figure.transform);
        sprite.color = new Color(1f, 1f, 1f, 0f);
        fader.bodyPartSpriteRenderers = new[] { sprite };

        var manipulator = figure.AddComponent<MaterialManipulator>();
        manipulator.ID = id + "_glow";
        manipulator.material = Ui.Material(id + " glow");
    }
}

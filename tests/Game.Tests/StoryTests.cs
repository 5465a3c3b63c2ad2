using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Story: dialogue (22), story events and the hub (23), the intro and cutscenes (24), the tutorial
/// (25), screen looks (30) and loading tips (32), then the rules they rest on.
/// </summary>
public class StoryTests : World
{

    // ---- helpers ----

    /// <summary>
    /// Boots to the main menu (which initializes the game data), then starts a story game with that
    /// hero in the given scene, as the menu does.
    /// </summary>
    static void StartStory(GameDataManager.CHARACTERS hero, string scene)
    {
        GameHost.Boot();
        Assert.True(RunUntil(() => SceneIs("MainMenu"), 15f));
        Engine.Step();
        GameDataManager.instance.currentGameMode = GameDataManager.GAMEMODES.STORY;
        GameDataManager.instance.SetCurrentCharacter((int)hero);
        Dialoguer.SetGlobalFloat(0, (int)hero);
        LevelLoader.instance.LoadLevel(scene);
        Assert.True(RunUntil(() => SceneIs(scene), 5f));
    }

    /// <summary>
    /// Dialogue data for one test: the shipped globals, then the given dialogues.
    /// </summary>
    void UseDialogues(string dialogues)
    {
        string shipped = Path.Combine(AppContext.BaseDirectory, "Data", "dialogues.txt");
        string globals = string.Join("\n", File.ReadLines(shipped).TakeWhile(line => !line.StartsWith("dialogue ")));
        string path = Path.Combine(dataPath, "dialogues.txt");
        File.WriteAllText(path, globals + "\n" + dialogues);
        Dialoguer.DataPath = path;
    }

    static bool SceneIs(string name)
    {
        return SceneManager.GetActiveScene().name == name;
    }

    static DialogueManager Dialogue
    {
        get { return DialogueManager.instance; }
    }

    /// <summary>
    /// Waits for the current line to be shown (or for the choices, one of them selected), then presses a key to go on.
    /// </summary>
    static void NextLine()
    {
        Assert.True(RunUntil(() => Dialogue.textHasBeenDisplayed || !Dialogue.isDialogueActive
            || Dialogue.isChoiceOpen && UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject != null, 5f));
        Press(KeyCode.Return);
    }

    static void PlayToEnd()
    {
        for (int i = 0; i < 12 && Dialogue.isDialogueActive; i++)
            NextLine();
        Assert.False(Dialogue.isDialogueActive);
    }

    static float Alpha(Component c)
    {
        return c.GetComponent<CanvasGroup>().alpha;
    }

    static PlayerControl Hero()
    {
        PlayerControl hero = null;
        Assert.True(RunUntil(() => (hero = Object.FindObjectOfType<PlayerControl>()) != null, 5f));
        return hero;
    }

    /// <summary>
    /// Puts the hero on a trigger zone (as walking there would) and lets physics report it.
    /// </summary>
    static void StepInto(PlayerControl hero, Component zone)
    {
        hero.transform.position = new Vector3(zone.transform.position.x, hero.transform.position.y, 0f);
        Engine.Step();
        Engine.Step();
    }

    /// <summary>
    /// The Assassin's story to the level that a post-battle dialogue loads, until that level's opening dialogue is up.
    /// </summary>
    static void AssassinStoryTo(int dialogue, string level)
    {
        StartStory(GameDataManager.CHARACTERS.Assassin, "Tutorial");
        Dialogue.StartDialogue(dialogue);
        PlayToEnd();
        Assert.True(RunUntil(() => SceneIs(level), 5f));
        Hero();
        Assert.True(RunUntil(() => Dialogue.isDialogueActive, 5f));
    }

    /// <summary>
    /// The Assassin's story to the Creator's fight (Level_12, reached by dialogue 189), its opening dialogue played:
    /// returns once the battle has released the boss.
    /// </summary>
    static BattleManager CreatorFight()
    {
        AssassinStoryTo(189, "Level_12");
        PlayToEnd();
        var battle = Object.FindObjectOfType<BattleManager>();
        Assert.True(RunUntil(() => battle.isInBattle && !battle.enemyBase.isOnHold, 10f));
        return battle;
    }

    // ---- one test per job ----

    [Fact]
    public void DialogueShowsSpeakersAndSubtitlesAndBranchesOnTheChosenChoice()
    {
        UseDialogues(@"
dialogue 1
    message ACTORENTER|Lionel,LEFT
    text Lionel|Lionel|||normal|
    text |||false||
    text |||false||
    choice first|
    choice second|
first:
    set bool 3 true
    goto done
second:
    set bool 6 true
done:
    message ACTOREXITALL|
    end");
        StartStory(GameDataManager.CHARACTERS.Paladin, "Intro");
        Assert.True(RunUntil(() => Dialogue.isDialogueActive, 6f));

        // A named line: the speaker's name and bubble, and the camera on the portrait's character.
        Assert.True(RunUntil(() => Dialogue.textHasBeenDisplayed, 3f));
        Assert.Equal("Lionel", Dialogue.leftNameText.text);
        DialogueActor actor = Dialogue.activeActorsList.Single();
        Assert.Equal(1f, Alpha(actor.leftDialogueBox));
        Assert.True(Dialogue.cameraController.isFocusing);
        Assert.Equal("intro_hero", Dialogue.cameraController.targetTransofrm.name);

        // A key goes on to a subtitle (no speaker), which fades in.
        Press(KeyCode.Return);
        Assert.True(RunUntil(() => Dialogue.textHasBeenDisplayed, 3f));
        Assert.Equal(1f, Alpha(Dialogue.subtitleText));

        // Then the choices: two buttons, the first selected; Down and Return take the second.
        Press(KeyCode.Return);
        Assert.True(Dialogue.isChoiceOpen);
        Assert.Equal(new[] { true, true, false }, Dialogue.choicesButtons.Select(b => b.gameObject.activeSelf));
        Assert.True(RunUntil(() => UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == Dialogue.choicesButtons[0].gameObject, 2f));
        Press(KeyCode.DownArrow);
        Press(KeyCode.Return);

        Assert.False(Dialogue.isDialogueActive);
        Assert.False(Dialoguer.GetGlobalBoolean(3));
        Assert.True(Dialoguer.GetGlobalBoolean(6));
        Assert.All(Dialogue.choicesButtons, b => Assert.False(b.gameObject.activeSelf));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void HubNpcAndEventsPlayTheirDialogueAndTheWolfEventStartsTheFight()
    {
        StartStory(GameDataManager.CHARACTERS.Paladin, "Level_0_HUB");
        PlayerControl hero = Hero();
        Assert.True(RunUntil(() => Dialogue.isDialogueActive, 5f));
        Assert.Equal(StoryExtras.OpeningDialogue(GameDataManager.CHARACTERS.Paladin, 0), Dialogue.currentlyPlayingDialogue);
        PlayToEnd();
        Assert.True(RunUntil(() => !hero.isOnHold, 3f));

        // The NPC: the interact key plays its dialogue.
        var npc = Object.FindObjectOfType<Interactable>();
        StepInto(hero, npc);
        Assert.Same(npc, hero.currentInteractable);
        Press(KeyCode.UpArrow);
        Assert.Equal(StoryExtras.HubNpcDialogue, Dialogue.currentlyPlayingDialogue);
        PlayToEnd();
        Assert.True(RunUntil(() => !hero.isOnHold, 3f));

        // The path event plays once: its zone is gone afterwards.
        var path = GameObject.Find("PathEvent").GetComponent<DialogueEventObject>();
        StepInto(hero, path);
        Assert.Equal(StoryExtras.HubPathDialogue, Dialogue.currentlyPlayingDialogue);
        PlayToEnd();
        Assert.True(RunUntil(() => !path.gameObject.activeSelf && !hero.isOnHold, 3f));

        // The wolf event's dialogue starts the hub's wolf fight.
        var wolf = GameObject.Find("WolfEvent").GetComponent<DialogueEventObject>();
        StepInto(hero, wolf);
        Assert.Equal(StoryExtras.HubWolfDialogue, Dialogue.currentlyPlayingDialogue);
        PlayToEnd();
        var levelManager = Object.FindObjectOfType<LevelManager>();
        Assert.True(levelManager.startedWolfBattle);
        Assert.True(RunUntil(() => Object.FindObjectOfType<BattleManager>().isInBattle, 4f));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void NewStoryGameGoesThroughTheIntroToTheTutorial()
    {
        GameHost.Boot();
        Assert.True(RunUntil(() => SceneIs("MainMenu"), 15f));
        // Start → Story → slot 1 → Paladin → Novice.
        for (int i = 0; i < 5; i++)
        {
            RunUntil(() => false, 1f);
            Press(KeyCode.Return);
        }
        Assert.True(RunUntil(() => SceneIs("Intro"), 6f));

        Assert.True(RunUntil(() => Dialogue.isDialogueActive, 6f));
        PlayToEnd();

        Assert.True(RunUntil(() => SceneIs("Tutorial"), 5f));
        Assert.True(GameDataManager.instance.hasPlayedIntro);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TutorialPlacesTheHeroShowsItsMovesAndFollowsRebindingAndThePauseMenuLeavesToTheHub()
    {
        StartStory(GameDataManager.CHARACTERS.Paladin, "Tutorial");
        var tutorial = Object.FindObjectOfType<TutorialManager>();
        PlayerControl hero = Hero();
        Assert.True(RunUntil(() => tutorial.paladinActionsPanel.activeSelf, 3f));
        Assert.Equal(tutorial.playerStartPosition.position, hero.transform.position);
        Assert.False(tutorial.archerActionsPanel.activeSelf);
        Assert.Equal("D", tutorial.moveRightKeyboard1.buttonText.text);

        // Rebinding "move right" (from the keyboard) to F: the legend follows.
        Press(KeyCode.RightArrow);
        OptionsManager.instance.controlsMenuIndex = 1;
        OptionsManager.instance.RebindSelected();
        Press(KeyCode.F);
        Assert.Contains("F", new[] { tutorial.moveRightKeyboard1.buttonText.text, tutorial.moveRightKeyboard2.buttonText.text });

        // Menu → "Exit Tutorial?" → Yes: the hub loads and the tutorial counts as played.
        Press(KeyCode.Escape);
        Assert.True(RunUntil(() => PauseMenuManager.instance.yesNoMenu.activeInHierarchy, 2f));
        Press(KeyCode.Return);
        Assert.True(RunUntil(() => SceneIs("Level_0_HUB"), 12f));
        Assert.True(GameDataManager.instance.charactersData[0].isTutorialPlayed);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// In the tutorial, binding Jump's only key to Attack 1 leaves Jump without a key; the legend
    /// still follows and shows the key under Attack 1.
    /// </summary>
    [Fact]
    public void TutorialLegendFollowsARebindThatLeavesAnActionWithoutAKey()
    {
        StartStory(GameDataManager.CHARACTERS.Paladin, "Tutorial");
        var tutorial = Object.FindObjectOfType<TutorialManager>();
        Hero();
        Assert.True(RunUntil(() => tutorial.paladinActionsPanel.activeSelf, 3f));

        Press(KeyCode.RightArrow);
        OptionsManager.instance.controlsMenuIndex = 4;
        OptionsManager.instance.RebindSelected();
        Press(KeyCode.Space);
        Assert.Empty(InputControlManager.instance.playerControllerActions.JumpPC.Bindings);
        Assert.Contains("Space", new[] { tutorial.Attack1Keyboard1.buttonText.text, tutorial.Attack1Keyboard2.buttonText.text });
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void CameraFxSwitchesTheProfileAndTheOptionTurnsItOff()
    {
        UseDialogues(@"
dialogue 1
    message CHANGECAMERAFX|malice
    text |||false||");
        StartStory(GameDataManager.CHARACTERS.Paladin, "Intro");
        var looks = Object.FindObjectOfType<PostProcessManager>();
        var behaviour = looks.GetComponent<PostProcessingBehaviour>();
        Assert.Same(looks.normal, behaviour.profile);

        Assert.True(RunUntil(() => Dialogue.isDialogueActive, 6f));
        Assert.Equal(PostProcessManager.POSTPROCESS_PROFILES.MALICE, looks.currentProfile);
        Assert.Same(looks.malice, behaviour.profile);

        // Options → video → post-processing off → apply.
        OptionsManager.instance.SetPostProcessing();
        OptionsManager.instance.ApplyVideoSettings();
        Assert.False(behaviour.enabled);
        Assert.False(GameDataManager.instance.postProcessingEnabled);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void LoadingTipsCrossFadeTheHerosTips()
    {
        StartStory(GameDataManager.CHARACTERS.Archer, "Tutorial");
        var tips = Object.FindObjectOfType<TipsHandler>();
        Engine.Step();
        string first = tips.tipsText.text;
        Assert.Contains(first, tips.faindrelTips);
        Assert.Equal(tips.faindrelTips.Length, tips.tips.Count);

        // After the first wait and a cycle the text fades out, changes, and fades back in.
        Assert.True(RunUntil(() => Alpha(tips.tipsText) < 0.5f, 12f));
        Assert.True(RunUntil(() => tips.tipsText.text != first, 2f));
        Assert.Contains(tips.tipsText.text, tips.faindrelTips);
        Assert.True(RunUntil(() => Alpha(tips.tipsText) >= 1f, 2f));
        Assert.Empty(Engine.Errors);
    }

    // ---- the rules they rest on ----

    /// <summary>
    /// The dialogue's metadata commands: music, fades, shakes, camera, save, achievement, enemy, scene.
    /// </summary>
    [Theory]
    [InlineData("PLAYMUSIC", "5")]
    [InlineData("FADEIN", "")]
    [InlineData("CHANGEFADECOLOR", "red")]
    [InlineData("STRONGSHAKE", "")]
    [InlineData("FOCUS", "Lionel")]
    [InlineData("SAVEGAME", "")]
    [InlineData("UNLOCKACHIEVEMENT", "3")]
    [InlineData("CHANGEENEMY", "Golem")]
    [InlineData("ENABLETOBECONTINUED", "")]
    [InlineData("CHANGESCENE", "Credits")]
    public void MessageCommandActs(string message, string metadata)
    {
        UseDialogues("dialogue 1\n    message " + message + "|" + metadata + "\n    text |||false||\n");
        StartStory(GameDataManager.CHARACTERS.Paladin, "Intro");
        Assert.True(RunUntil(() => Dialogue.isDialogueActive, 6f));
        Assert.True(RunUntil(Effect(message), 3f), message + " had no effect");
        Assert.Empty(Engine.Errors);
    }

    static Func<bool> Effect(string message)
    {
        switch (message)
        {
            case "PLAYMUSIC":
                return () => AudioManager.instance.musicSource.clip == AudioManager.instance.musicClips[5] && AudioManager.instance.musicSource.isPlaying;
            case "FADEIN":
                return () => FadeController.instance.fadeCanvasGroup.alpha >= 1f;
            case "CHANGEFADECOLOR":
                return () => FadeController.instance.fadeImage.color == Dialogue.colors[0];
            case "STRONGSHAKE":
                return () => Object.FindObjectOfType<CameraShaker>().isShaking;
            case "FOCUS":
                return () => Dialogue.cameraController.isFocusing && Dialogue.cameraController.targetTransofrm.name == "intro_hero";
            case "SAVEGAME":
                return () => GameDataManager.instance.LoadData(GameDataManager.instance.currentSaveSlot) != null;
            case "UNLOCKACHIEVEMENT":
                return () => GameDataManager.instance.GetAchievementState(3);
            case "CHANGEENEMY":
                return () => GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Golem;
            case "ENABLETOBECONTINUED":
                return () => Dialogue.toBeContinuedImage.activeSelf;
            default:
                return () => SceneIs("Credits");
        }
    }

    /// <summary>
    /// An actor who left (ACTOREXITALL) enters again in the next dialogue and speaks.
    /// </summary>
    [Fact]
    public void AnActorWhoLeftEntersAgainInTheNextDialogue()
    {
        string lines = "    message ACTORENTER|Lionel,LEFT\n    text Lionel||||normal|\n    message ACTOREXITALL|\n";
        UseDialogues("dialogue 1\n" + lines + "dialogue 2\n" + lines);
        StartStory(GameDataManager.CHARACTERS.Paladin, "Intro");
        Assert.True(RunUntil(() => Dialogue.isDialogueActive, 6f));
        PlayToEnd();
        Assert.True(RunUntil(() => Dialogue.activeActorsList.Count == 0, 2f));

        Dialogue.StartDialogue(2);
        Assert.True(RunUntil(() => Dialogue.textHasBeenDisplayed, 3f));
        PlayToEnd();
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void HoldingAKeyFastForwardsTheCutsceneAndReleasingItRestoresTime()
    {
        StartStory(GameDataManager.CHARACTERS.Paladin, "Intro");
        Assert.True(RunUntil(() => Dialogue.isDialogueActive, 6f));
        Input.Hold(KeyCode.J);
        Assert.True(RunUntil(() => Time.timeScale == 3f, 2f));
        Assert.True(RunUntil(() => !Dialogue.isDialogueActive, 10f));
        Input.Release(KeyCode.J);
        Engine.Step();
        Assert.Equal(1f, Time.timeScale);
        Assert.True(RunUntil(() => SceneIs("Tutorial"), 5f));
    }

    /// <summary>
    /// Holding Skip in the Intro on a first play ends it, saves the hero's next scene and loads it.
    /// </summary>
    [Theory]
    [InlineData(GameDataManager.CHARACTERS.Paladin, "Tutorial")]
    [InlineData(GameDataManager.CHARACTERS.Archer, "Fain_CG_Scene1")]
    [InlineData(GameDataManager.CHARACTERS.Mage, "Fritz_CG_Scene1")]
    [InlineData(GameDataManager.CHARACTERS.Assassin, "Tutorial")]
    public void HoldingSkipInTheIntroSavesAndLoadsTheHerosNextScene(GameDataManager.CHARACTERS hero, string next)
    {
        StartStory(hero, "Intro");
        Assert.True(RunUntil(() => Dialogue.isDialogueActive, 6f));
        Input.Hold(KeyCode.K);
        RunUntil(() => false, 1.5f);
        Input.Release(KeyCode.K);

        Assert.False(Dialogue.isDialogueActive);
        Assert.True(RunUntil(() => SceneIs(next), 10f));
        GameData saved = GameDataManager.instance.LoadData(GameDataManager.instance.currentSaveSlot);
        Assert.True(saved.hasPlayedIntro);
        Assert.Equal(next, saved.charactersData[(int)hero].lastLevelLoaded);
    }

    /// <summary>
    /// Fain's CG scene: its dialogue's commands reach the timeline, the cutscene object (listed with
    /// the dialogue manager), the character fader and the material, then the tutorial loads.
    /// </summary>
    [Fact]
    public void CutsceneCommandsActOnTheSceneObjects()
    {
        StartStory(GameDataManager.CHARACTERS.Archer, "Fain_CG_Scene1");
        var director = Object.FindObjectOfType<TimelineManager>().playables[0];
        var bow = Object.FindObjectsOfType<CutsceneObject>().Single(o => o.objectID == "fain_bow");
        var fader = Object.FindObjectOfType<CharacterFader>();
        var glow = Object.FindObjectOfType<MaterialManipulator>();
        Assert.True(RunUntil(() => Dialogue.isDialogueActive, 6f));
        Assert.Contains(bow, Dialogue.cutsceneObjects);

        Assert.Equal(PlayState.Playing, director.state);
        Assert.True(bow.gameObject.activeSelf);
        Assert.True(RunUntil(() => fader.spriteMeshInstanceRenderers[0].color.a >= 1f, 2f));

        NextLine();
        NextLine();
        Assert.Equal(PlayState.Paused, director.state);
        NextLine();
        Assert.True(RunUntil(() => glow.material.GetFloat("_Glow") >= 1f, 2f));
        Assert.True(RunUntil(() => SceneIs("Tutorial"), 5f));
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// Fritz's CG scene: the movie and its audio play and stop on their commands, the figure fades
    /// out, and the figure's animation events (as the animator calls them) shake the camera and play
    /// its particles.
    /// </summary>
    [Fact]
    public void MovieFaderAndFigureEventsActInTheirCutscene()
    {
        StartStory(GameDataManager.CHARACTERS.Mage, "Fritz_CG_Scene1");
        var movie = Object.FindObjectOfType<MovieManager>();
        var fader = Object.FindObjectOfType<CharacterFader>();
        fader.SetFadeCharacterAlpha(1f);
        Assert.True(RunUntil(() => Dialogue.isDialogueActive, 6f));
        Assert.True(movie.videoPlayer.isPlaying);
        Assert.True(movie.videoAudioSource.isPlaying);

        var helper = Object.FindObjectOfType<CutsceneCharacterHelper>();
        helper.StrongShake();
        helper.PlayOtherParticleSystem(0);
        Assert.True(Object.FindObjectOfType<CameraShaker>().isShaking);
        Assert.True(helper.otherParticleSystems[0].isPlaying);

        NextLine();
        NextLine();
        Assert.False(movie.videoPlayer.isPlaying);
        Assert.False(movie.videoAudioSource.isPlaying);
        NextLine();
        Assert.True(RunUntil(() => fader.spriteMeshInstanceRenderers[0].color.a <= 0f, 2f));
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// A story level's opening dialogue, chosen by hero and level, ends by starting the level's battle.
    /// </summary>
    [Theory]
    [InlineData(GameDataManager.CHARACTERS.Paladin, 1)]
    [InlineData(GameDataManager.CHARACTERS.Assassin, 12)]
    public void StoryLevelOpeningStartsTheBattle(GameDataManager.CHARACTERS hero, int level)
    {
        StartStory(hero, "Level_" + level);
        Hero();
        Assert.True(RunUntil(() => Dialogue.isDialogueActive, 5f));
        PlayToEnd();
        Assert.True(RunUntil(() => Object.FindObjectOfType<LevelManager>().startedLevelBattle, 4f));
        Assert.True(Object.FindObjectOfType<BattleManager>().isInBattle);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// The hub NPC's dialogue offers two choices; each leads to its own line (told apart by the speaker's face).
    /// </summary>
    [Theory]
    [InlineData(0, DialogueActor.ACTOREXPRESSIONS.HAPPY)]
    [InlineData(1, DialogueActor.ACTOREXPRESSIONS.FROWN)]
    public void HubNpcOffersTwoChoicesEachLeadingToItsOwnLine(int choice, DialogueActor.ACTOREXPRESSIONS face)
    {
        StartStory(GameDataManager.CHARACTERS.Paladin, "Level_0_HUB");
        PlayerControl hero = Hero();
        Assert.True(RunUntil(() => Dialogue.isDialogueActive, 5f));
        PlayToEnd();
        Assert.True(RunUntil(() => !hero.isOnHold, 3f));
        StepInto(hero, Object.FindObjectOfType<Interactable>());
        Press(KeyCode.UpArrow);
        NextLine();
        NextLine();

        Assert.True(Dialogue.isChoiceOpen);
        Assert.Equal(new[] { true, true, false }, Dialogue.choicesButtons.Select(b => b.gameObject.activeSelf));
        Assert.True(RunUntil(() => UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == Dialogue.choicesButtons[0].gameObject, 2f));
        for (int i = 0; i < choice; i++)
            Press(KeyCode.DownArrow);
        Press(KeyCode.Return);
        Assert.True(RunUntil(() => Dialogue.textHasBeenDisplayed, 3f));
        Assert.Equal(face, Dialogue.activeActorsList.Single().currentExpression);
        PlayToEnd();
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// The Assassin's story: the Darkest Echo's level (reached by dialogue 168) opens with the "malice" look, which
    /// `show` prints; the dialogue after its victory (189) turns it back to normal.
    /// </summary>
    [Fact]
    public void DarkestEchoFightHasTheMaliceLookUntilItsVictoryDialogue()
    {
        AssassinStoryTo(168, "Level_11");
        var looks = Object.FindObjectOfType<PostProcessManager>();
        Assert.Equal(PostProcessManager.POSTPROCESS_PROFILES.MALICE, looks.currentProfile);
        Assert.Contains("Camera look: Malice (on)", Output(Program.Show));
        PlayToEnd();
        Assert.True(RunUntil(() => Object.FindObjectOfType<BattleManager>().isInBattle, 4f));

        Dialogue.StartDialogue(189);
        Assert.Equal(PostProcessManager.POSTPROCESS_PROFILES.NORMAL, looks.currentProfile);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// The Assassin's story: the Creator's level (reached by dialogue 189) is fought with the Paladin, Archer and
    /// Mage beside the hero, released with the battle; the dialogue after its victory (223) ends the allies.
    /// </summary>
    [Fact]
    public void CreatorFightStartsWithTheThreeAlliesUntilItsVictoryDialogue()
    {
        BattleManager battle = CreatorFight();
        EnemyBase[] allies = { battle.enemyBaseAlly1, battle.enemyBaseAlly2, battle.enemyBaseAlly3 };
        Assert.Equal(new[] { EnemyBase.BOSSENEMIES.Paladin, EnemyBase.BOSSENEMIES.Archer, EnemyBase.BOSSENEMIES.Mage }, allies.Select(a => a.BossType));
        Assert.All(allies, ally => Assert.True(ally.gameObject.activeSelf && !ally.isOnHold));
        Assert.All(allies, ally => Assert.Same(battle.enemyBase.transform, ally.Target));

        Dialogue.StartDialogue(223);
        Assert.False(GameDataManager.instance.isWithAllies);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// The allies' bodies do not block the hero: once the Paladin has gone ahead, the hero walks through it.
    /// </summary>
    [Fact]
    public void TheHeroWalksThroughItsAllies()
    {
        EnemyBase paladin = CreatorFight().enemyBaseAlly1;
        PlayerControl hero = Hero();
        Assert.True(RunUntil(() => paladin.transform.position.x > hero.transform.position.x + 5f, 3f));
        Input.Hold(KeyCode.RightArrow);
        Assert.True(RunUntil(() => hero.transform.position.x > paladin.transform.position.x + 1f, 2f));
    }

    /// <summary>
    /// A cutscene scene's ambient and voice sources take the volumes set in the options.
    /// </summary>
    [Fact]
    public void CutsceneAudioTakesTheAmbientAndVoiceVolumes()
    {
        StartStory(GameDataManager.CHARACTERS.Mage, "Tutorial");
        OptionsManager.instance.SetAmbientVolume("-");
        OptionsManager.instance.SetVoiceVolume("-");
        OptionsManager.instance.SetVoiceVolume("-");
        LevelLoader.instance.LoadLevel("Fritz_CG_Scene1");
        Assert.True(RunUntil(() => SceneIs("Fritz_CG_Scene1"), 5f));
        Engine.Step();
        Assert.Equal(0.9f, Object.FindObjectOfType<CutsceneAmbientAudio>().GetComponent<AudioSource>().volume, 3);
        Assert.Equal(0.8f, Object.FindObjectOfType<CutsceneVoiceAudio>().GetComponent<AudioSource>().volume, 3);
    }

    /// <summary>
    /// A post-battle dialogue chooses the next boss and loads the next level, or ends the story.
    /// </summary>
    [Theory]
    [InlineData(10, "Level_1", GameDataManager.BOSSES.SlimeKing)]
    [InlineData(131, "Level_9", GameDataManager.BOSSES.Angel)]
    [InlineData(189, "Level_12", GameDataManager.BOSSES.Creator)]
    [InlineData(60, "Credits", GameDataManager.BOSSES.Wolf)]
    public void PostBattleDialogueLeadsToTheNextLevel(int dialogue, string next, GameDataManager.BOSSES boss)
    {
        StartStory(GameDataManager.CHARACTERS.Mage, "Tutorial");
        Dialogue.StartDialogue(dialogue);
        PlayToEnd();
        Assert.Equal(boss, GameDataManager.instance.currentBoss);
        Assert.True(RunUntil(() => SceneIs(next), 5f));
    }
}

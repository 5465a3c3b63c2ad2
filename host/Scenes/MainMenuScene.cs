/*
 * Builds the MainMenu scene. It creates a MainMenuController and fills its fields with the title
 * screen, mode, save-slot, hero, difficulty and Extras panels and their buttons. Each panel's
 * buttons are linked for arrow-key navigation. Select and deselect events are attached with
 * OnEvent, and each panel's first entry is selected through SelectOnOpen whenever that panel is
 * enabled. Per-item choices such as the mode or difficulty reach the controller only through
 * Select events, because the click handlers take no index. The scene ends with an initial
 * selection on Start Game and the giveaway and demo restarter objects.
 */
using System.Reflection;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// "MainMenu": the title screen and its panels (game mode, save slots, hero, difficulty, Extras), and the link,
/// giveaway and demo-hotkey objects. Every step is a button: arrows move along the links, Return clicks. A panel
/// that opens (whether forward, back, or after the save-deletion prompt) selects its first entry; when a handler
/// refuses (a locked mode, a damaged save) the panel stays shut and the selection stays where it was.
/// </summary>
public static class MainMenuScene
{
    [SceneBuilder("MainMenu")]
    static void Build(Scene scene)
    {
        var menu = Ui.Add<MainMenuController>("MainMenuController");
        // Turns on all four game modes. Whether the boss rush lock shows depends on the
        // controller.
        menu.storyModeEnabled = true;
        menu.freeModeEnabled = true;
        menu.bossRushModeEnabled = true;
        menu.arcadeModeEnabled = true;
        Transform canvas = Ui.Add<Canvas>("Canvas").transform;

        // Title screen.
        menu.titleScreenCanvasGroup = Ui.Group("TitleScreen", canvas);
        Transform title = menu.titleScreenCanvasGroup.transform;
        Ui.Image("Logo", title);
        menu.startButton = Ui.Button("StartButton", title, menu.StartGameButton, "Start Game");
        menu.optionsButton = Ui.Button("OptionsButton", title, menu.OptionsMenuButton, "Options");
        Button extrasButton = Ui.Button("ExtrasButton", title, menu.ExtrasButton, "Extras");
        Button exitButton = Ui.Button("ExitButton", title, menu.ExitGame, "Exit Game");
        // Links the title buttons for arrow-key navigation in top-to-bottom order.
        Ui.Chain(false, menu.startButton, menu.optionsButton, extrasButton, exitButton);
        menu.titleScreenFirstSelected = menu.startButton;

        menu.mainMenuControlsLabel = Ui.Tmp("MainMenuControlsLabel", canvas, "[Arrows] Move   [Enter] Select").gameObject;

        // Game mode panel: selecting a mode describes it, clicking picks it.
        menu.gameModePanel = Ui.Obj("GameModePanel", canvas, false);
        Transform modes = menu.gameModePanel.transform;
        menu.modeDescriptionText = Ui.Tmp("ModeDescription", modes);
        string[] modeNames = { "Story", "Arcade", "Free Mode", "Boss Rush" };
        Button[] modeButtons = new Button[4];
        for (int i = 0; i < modeButtons.Length; i++)
        {
            int mode = i;
            // Removing spaces turns "Free Mode" into "FreeModeButton" and "Boss Rush" into
            // "BossRushButton".
            modeButtons[i] = Ui.Button(modeNames[i].Replace(" ", "") + "Button", modes, menu.SelectGameMode, modeNames[i]);
            // SelectGameMode gets no index, so the mode each button stands for reaches the
            // controller only through this SetGameMode call on select.
            OnEvent(modeButtons[i], EventTriggerType.Select, () => menu.SetGameMode(mode));
        }
        // The Boss Rush button is index 3 and gets its own CanvasGroup and Lock image, which the
        // controller can use to show it as locked.
        menu.bossRushCanvas = modeButtons[3].gameObject.AddComponent<CanvasGroup>();
        menu.bossRushLock = Ui.Image("Lock", modeButtons[3].transform).gameObject;
        Button modesBack = Ui.Button("BackButton", modes, menu.BackFromSelectGameMode, "Back");
        Ui.Chain(false, modeButtons[0], modeButtons[1], modeButtons[2], modeButtons[3], modesBack);
        SelectOnOpen(menu.gameModePanel, modeButtons[0]);

        // Save slots (story only).
        menu.startMenuPanel = Ui.Obj("SaveSlotPanel", canvas, false);
        Transform slots = menu.startMenuPanel.transform;
        menu.controlsLabel = Ui.Tmp("ControlsLabel", slots, "[Arrows] Move   [Enter] Select").gameObject;
        // Must be created before the slots are built, because BuildSaveSlot copies
        // menu.deleteLabel into each slot.
        menu.deleteLabel = Ui.Tmp("DeleteLabel", slots, "[Delete] Delete Save").gameObject;
        SaveSlot[] saveSlots = new SaveSlot[3];
        // Allocated before the loop because BuildSaveSlot writes each slot's highlight into it by
        // index.
        menu.savemenuSelections = new GameObject[saveSlots.Length];
        for (int i = 0; i < saveSlots.Length; i++)
        {
            saveSlots[i] = BuildSaveSlot(menu, slots, i);
        }
        menu.startMenuPanelFirstSelected = saveSlots[0].GetComponent<Button>();
        // Registered only after startMenuPanelFirstSelected is set, so the slot that gets selected
        // on open is slot 1.
        SelectOnOpen(menu.startMenuPanel, menu.startMenuPanelFirstSelected);
        Button slotsBack = Ui.Button("BackButton", slots, menu.BackFromStartGame, "Back");
        Ui.Chain(false, saveSlots[0].GetComponent<Button>(), saveSlots[1].GetComponent<Button>(), saveSlots[2].GetComponent<Button>(), slotsBack);

        // Hero select and difficulty select.
        CanvasGroup heroes = Ui.Group("CharacterSelectPanel", canvas, 1f, false);
        menu.characterSelectPanel = heroes.gameObject;
        menu.characterStoryTip = Ui.Image("StoryTip", heroes.transform, false).gameObject;
        menu.difficultySelectPanel = Ui.Obj("DifficultySelectPanel", canvas, false);
        string[] heroNames = { "Paladin", "Archer", "Mage", "Assassin" };
        menu.characterSelectCharacters = new CharacterSelectCharacter[heroNames.Length];
        Button[] heroButtons = new Button[heroNames.Length];
        for (int i = 0; i < heroNames.Length; i++)
        {
            menu.characterSelectCharacters[i] = BuildCharacter(heroes, menu.difficultySelectPanel, i, heroNames[i]);
            heroButtons[i] = menu.characterSelectCharacters[i].GetComponent<Button>();
        }
        Button heroesBack = Ui.Button("BackButton", heroes.transform, menu.BackFromCharSelect, "Back");
        // Links the heroes in a chain. Link then adds a Down step from each hero to Back.
        Ui.Chain(true, heroButtons);
        SelectOnOpen(menu.characterSelectPanel, heroButtons[0]);
        foreach (Button hero in heroButtons)
            Link(hero, heroesBack);

        Transform difficulties = menu.difficultySelectPanel.transform;
        menu.difficultyDescriptionText = Ui.Tmp("DifficultyDescription", difficulties);
        string[] difficultyNames = { "Novice", "Heroic", "Nightmare" };
        Button[] difficultyButtons = new Button[difficultyNames.Length];
        for (int i = 0; i < difficultyNames.Length; i++)
        {
            int difficulty = i;
            difficultyButtons[i] = Ui.Button(difficultyNames[i] + "Button", difficulties, menu.SelectDifficulty, difficultyNames[i]);
            // As with game modes, the difficulty index (0 Novice, 1 Heroic, 2 Nightmare) reaches
            // the controller only on select. The click calls SelectDifficulty with no argument.
            OnEvent(difficultyButtons[i], EventTriggerType.Select, () => menu.SetDifficulty(difficulty));
        }
        Button difficultyBack = Ui.Button("BackButton", difficulties, menu.BackFromSelectDifficulty, "Back");
        Ui.Chain(false, difficultyButtons[0], difficultyButtons[1], difficultyButtons[2], difficultyBack);
        SelectOnOpen(menu.difficultySelectPanel, difficultyButtons[0]);

        BuildExtras(menu, canvas);

        // The persistent event system (boot scene) starts this scene on Start Game.
        EventSystem.current.SetSelectedGameObject(menu.startButton.gameObject);

        // F5 draws a giveaway winner; F1/F2 reload the boot scene or this one.
        var giveaway = Ui.Add<TwitterGiveaway>("TwitterGiveaway");
        // Fills the giveaway list with eight placeholder handles, @entrant1 to @entrant8.
        giveaway.twitternames = Ui.Many(8, i => "@entrant" + (i + 1));
        giveaway.winnerText = Ui.Tmp("WinnerText", giveaway.transform);
        giveaway.confetti = Ui.Add<ParticleSystem>("Confetti", giveaway.transform);
        // Confetti does not play on load, so it plays only when started by code.
        giveaway.confetti.playOnAwake = false;
        Ui.Add<DemoLevelRestarter>("DemoLevelRestarter");
    }

    static SaveSlot BuildSaveSlot(MainMenuController menu, Transform parent, int index)
    {
        // Builds a two-digit label: index 0 gives "01", so the empty label reads "01" then "EMPTY"
        // on a new line.
        string number = "0" + (index + 1);
        var slot = Ui.Button("SaveSlot" + (index + 1), parent).gameObject.AddComponent<SaveSlot>();
        slot.saveSlotIndex = index;
        slot.emptySaveSlotLabel = Ui.Tmp("EmptyLabel", slot.transform, number + "\nEMPTY");
        slot.saveSlotLabel = Ui.Tmp("SaveLabel", slot.transform);
        slot.charactersIcons = Ui.Many(4, i => Ui.Image("HeroIcon" + i, slot.transform, false).gameObject);
        // Save slots get an empty enemy icon array rather than null.
        slot.enemyIcons = new GameObject[0];
        slot.deleteLabel = menu.deleteLabel;

        GameObject highlight = Ui.Image("Selection", slot.transform, false).gameObject;
        // The highlight is stored by slot index so the controller can reach it. It is also turned
        // on and off by the slot's own select and deselect events.
        menu.savemenuSelections[index] = highlight;
        OnEvent(slot, EventTriggerType.Select, () =>
        {
            highlight.SetActive(true);
            // The highlight is turned on before the slot's own select handler runs.
            slot.OnSelectSaveSlot();
        });
        OnEvent(slot, EventTriggerType.Deselect, () => highlight.SetActive(false));
        slot.GetComponent<Button>().onClick.AddListener(slot.OnClickSaveSlot);
        return slot;
    }

    static CharacterSelectCharacter BuildCharacter(CanvasGroup panel, GameObject difficultyPanel, int index, string name)
    {
        var hero = Ui.Button(name, panel.transform).gameObject.AddComponent<CharacterSelectCharacter>();
        hero.characterIndex = index;
        hero.characterName = name;
        hero.charAnimator = Ui.Add<Animator>("Portrait", hero.transform, false);
        // Starts the portrait animator on its Idle state at build time.
        hero.charAnimator.Play("Idle");
        hero.charImage = Ui.Add<RawImage>("CharImage", hero.transform);
        hero.storyName = Ui.Obj("StoryName", hero.transform);
        hero.charNameText = Ui.Tmp("Name", hero.storyName.transform);
        hero.progressText = Ui.Tmp("Progress", hero.storyName.transform);
        hero.otherName = Ui.Obj("OtherName", hero.transform);
        hero.charNameText2 = Ui.Tmp("Name", hero.otherName.transform);
        hero.lockObject = Ui.Image("Lock", hero.transform, false).gameObject;
        // Each hero keeps a reference to the shared difficulty panel and to its own hero panel
        // group.
        hero.difficultyMenu = difficultyPanel;
        hero.characterSelectCanvasGroup = panel;

        OnEvent(hero, EventTriggerType.Select, hero.OnSelectCharacter);
        OnEvent(hero, EventTriggerType.Deselect, hero.OnDeselectCharacter);
        hero.GetComponent<Button>().onClick.AddListener(hero.OnClickCharacter);
        return hero;
    }

    /// <summary>
    /// Extras: gallery, credits, achievements, leaderboards, the studio link and Back. Each entry lights up and
    /// slides left when selected.
    /// </summary>
    static void BuildExtras(MainMenuController menu, Transform canvas)
    {
        menu.mainMenuSubMenuObject = Ui.Obj("ExtrasMenu", canvas, false);
        Transform extras = menu.mainMenuSubMenuObject.transform;

        GameObject gallery = Ui.Obj("GalleryPanel", canvas, false);
        Ui.Image("Artwork", gallery.transform);
        GameObject leaderboards = Ui.Obj("LeaderboardsPanel", canvas, false);
        leaderboards.AddComponent<ShowLeaderboardsOnEnable>();

        Button galleryButton = Ui.Button("GalleryButton", extras, menu.GalleryButton, "Gallery");
        Button creditsButton = Ui.Button("CreditsButton", extras, menu.CreditsButton, "Credits");
        // The platform's overlay shows the achievements; when it closes the player is back on Extras.
        Button achievementsButton = Ui.Button("AchievementsButton", extras, menu.AchievementsButton, "Achievements");
        // Listeners run in the order they were added: first the achievements handler, then
        // ExtrasButton, then a reselect of this button, so the selection ends on Achievements.
        achievementsButton.onClick.AddListener(menu.ExtrasButton);
        achievementsButton.onClick.AddListener(() => achievementsButton.Select());
        // Has no click handler when created. Its handler is added further down, once the
        // leaderboards Back button exists.
        Button leaderboardsButton = Ui.Button("LeaderboardsButton", extras, null, "Leaderboards");
        var link = Ui.Button("WebsiteButton", extras, null, "Website").gameObject.AddComponent<ClickableURL>();
        // linkURL is a private field, so it is set by reflection. The name has to match the field
        // exactly, or GetField returns null and SetValue fails.
        typeof(ClickableURL).GetField("linkURL", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(link, "https://example.com/");
        link.GetComponent<Button>().onClick.AddListener(link.GoToURL);
        Button back = Ui.Button("BackButton", extras, menu.BackFromSubMainMenu, "Back");
        Button[] items = { galleryButton, creditsButton, achievementsButton, leaderboardsButton, link.GetComponent<Button>(), back };
        Ui.Chain(false, items);
        foreach (Button item in items)
        {
            var highlight = item.gameObject.AddComponent<ChangeUIMaterial>();
            // Expects each button to have a child named "Image". Find returns null otherwise, and
            // GetComponent then fails.
            highlight.image = item.transform.Find("Image").GetComponent<Image>();
            highlight.newMaterial = Ui.Material("Highlight");
            // A relative move of 20 units to the left over 0.2 seconds, tagged "MOVE_LEFT" so the
            // Select handler can restart it by id.
            DOTweenAnimation slide = Ui.Tween(item.gameObject, "MOVE_LEFT", DOTweenAnimationType.LocalMove, 0.2f);
            slide.isRelative = true;
            slide.endValueV3 = new Vector3(-20f, 0f, 0f);
            OnEvent(item, EventTriggerType.Select, () =>
            {
                highlight.ChangeToNewMaterial();
                slide.DORestartById("MOVE_LEFT");
            });
            // Deselect only restores the material. The slide is restarted on each select.
            OnEvent(item, EventTriggerType.Deselect, highlight.ChangeToDefaul);
        }
        menu.mainMenuSubMenuFirstSelected = galleryButton;

        // Gallery Back hides the gallery and goes through ExtrasButton to return to Extras.
        Button galleryBack = Ui.Button("BackButton", gallery.transform, () =>
        {
            gallery.SetActive(false);
            menu.ExtrasButton();
        }, "Back");
        // Added after the controller's GalleryButton handler, so this runs second. It hides
        // Extras, shows the gallery, and selects its Back button.
        galleryButton.onClick.AddListener(() =>
        {
            menu.mainMenuSubMenuObject.SetActive(false);
            gallery.SetActive(true);
            galleryBack.Select();
        });

        // Leaderboards Back reopens Extras directly and reselects the Leaderboards entry, so the
        // player returns to where they left off.
        Button leaderboardsBack = Ui.Button("BackButton", leaderboards.transform, () =>
        {
            leaderboards.SetActive(false);
            menu.mainMenuSubMenuObject.SetActive(true);
            leaderboardsButton.Select();
        }, "Back");
        leaderboardsButton.onClick.AddListener(() =>
        {
            menu.mainMenuSubMenuObject.SetActive(false);
            leaderboards.SetActive(true);
            leaderboardsBack.Select();
        });
    }

    /// <summary>
    /// Adds an EventTrigger entry, as the scene wires select and deselect events to the game's methods.
    /// </summary>
    static void OnEvent(Component on, EventTriggerType type, UnityAction action)
    {
        // Reuses an existing EventTrigger, so several event types on one object share a single
        // component.
        var trigger = on.GetComponent<EventTrigger>();
        if (trigger == null)
            trigger = on.gameObject.AddComponent<EventTrigger>();
        var entry = new EventTrigger.Entry { eventID = type };
        entry.callback.AddListener(data => action());
        trigger.triggers.Add(entry);
    }

    /// <summary>
    /// Each time the panel opens, whoever opened it, its first entry takes the selection.
    /// </summary>
    static void SelectOnOpen(GameObject panel, Selectable first)
    {
        // Listens to the panel's OnEnableEvent, so the selection moves every time the panel is
        // activated, not just the first time.
        panel.AddComponent<OnEnableEvent>().onEnable.AddListener(first.Select);
    }

    /// <summary>
    /// Down from the item leads to the target; up from the target leads back to the first item linked.
    /// </summary>
    static void Link(Selectable item, Selectable below)
    {
        // Navigation is a struct, so it is copied, edited, and written back. Changing the copy
        // alone would leave the selectable unchanged.
        var navigation = item.navigation;
        navigation.mode = Navigation.Mode.Explicit;
        navigation.selectOnDown = below;
        item.navigation = navigation;
        var back = below.navigation;
        // Set only when Up is still empty, so the first item linked keeps the way back up from the
        // target.
        if (back.selectOnUp == null)
        {
            back.mode = Navigation.Mode.Explicit;
            back.selectOnUp = item;
            below.navigation = back;
        }
    }
}

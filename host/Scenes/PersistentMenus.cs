/*
 * Builds the boot scene's menus under root and wires each one to its manager. BuildMenus makes the
 * pop-up manager, then options, pause and assist, then fills the pop-up window array and gives the
 * input manager its control tips overlay. Each menu is a set of panels created inactive.
 * MenuButton and Rows make the buttons: clicking runs a handler, and selecting reports an index to
 * the manager through EventTrigger entries. Ui.Chain links each panel's buttons, and OnShown makes
 * each panel call its highlight method whenever it is switched on. The build order matters because
 * pause reads the options' main panel and assist writes into pause.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The boot scene's menus: pop-ups, options, pause, assist and the control tips overlay.
/// Buttons click their handler (onClick); selecting a row or item tells its manager which one is
/// current (EventTrigger Select), as the scene's event triggers do; each menu panel highlights its
/// current item when it is shown.
/// </summary>
public static partial class Persistent
{
    public static void BuildMenus(Transform root)
    {
        var popUps = Ui.Add<PopUpManager>("PopUpManager", root);
        // No pop-up counts as open at boot, so the first window the game opens starts from the
        // closed state.
        popUps.currentWindow = PopUpManager.POPUP_WINDOWS.Closed;
        // Options must exist before pause, which takes options.optionsMainPanel. Assist must come
        // after pause, because it writes pause.assistMenu.
        OptionsManager options = BuildOptions(root);
        PauseMenuManager pause = BuildPause(root, options);
        BuildAssist(root, pause);

        // 0 Options (the pause menu's own window), 1 Victory, 2 Defeat: the results builder fills
        // the last two with their content (objectToEnable).
        popUps.popupWindows = new[]
        {
            pause.GetComponent<PopUpWindow>(),
            Ui.Add<PopUpWindow>("Victory Window", popUps.transform),
            Ui.Add<PopUpWindow>("Defeat Window", popUps.transform)
        };

        // This looks up the InputControlManager that BuildCore adds, so BuildCore must already
        // have run on this same root. The search includes inactive children, so an inactive
        // manager is still found.
        root.GetComponentInChildren<InputControlManager>(true).gameControlTips = BuildControlTips(root);
    }

    // ------------------------------------------------------------------ options

    static OptionsManager BuildOptions(Transform root)
    {
        var options = Ui.Add<OptionsManager>("OptionsManager", root);
        Transform t = options.transform;

        // Main panel, items indexed as OPTIONS_MENU_ITEMS (Return, Game, Video, Audio, Controls).
        options.optionsMainPanel = Ui.Obj("Options Main Panel", t, false);
        Transform main = options.optionsMainPanel.transform;
        Ui.Tmp("Options Title", main, "Options");
        // Each button reports its OPTIONS_MENU_ITEMS index on select, not its screen position.
        // Game reports 1 even though it is the first button built.
        Button game = MenuButton("Game", main, options.SelectOption, () => options.SetCurrentOptionMenu(1));
        Button video = MenuButton("Video", main, options.SelectOption, () => options.SetCurrentOptionMenu(2));
        Button audio = MenuButton("Audio", main, options.SelectOption, () => options.SetCurrentOptionMenu(3));
        Button controls = MenuButton("Controls", main, options.SelectOption, () => options.SetCurrentOptionMenu(4));
        Button back = MenuButton("Return", main, options.SelectOption, () => options.SetCurrentOptionMenu(0));
        // This array is ordered by item index, with Return at 0. The chain below follows screen
        // order, where Return comes last. So optionSelectables[0] is the bottom button.
        options.optionSelectables = new Selectable[] { back, game, video, audio, controls };
        Ui.Chain(false, game, video, audio, controls, back);
        // Each time the main panel opens, HighlightCurrentOption runs, so the current item is
        // highlighted again after a return from a submenu.
        OnShown(options.optionsMainPanel, options.HighlightCurrentOption);

        // Game: rows 0..5 as SubmenuItem's gameMenuIndex.
        options.gameOptionsPanel = Ui.Obj("Game Options Panel", t, false);
        Transform gamePanel = options.gameOptionsPanel.transform;
        TextMeshProUGUI[] gameValues;
        // The rows get a null click handler, so they only report selection. The out parameter
        // fills gameMenuSelections with each row's highlight object, in the same 0..5 order as the
        // names.
        Button[] gameRows = Rows(gamePanel, new[] { "Language", "Screen Shake", "Battle UI", "Show FPS", "Damage Text", "Controller Vibrations" },
            options.GameSettingsSelected, null, out options.gameMenuSelections, out gameValues);
        options.languageValue = gameValues[0];
        // Only the language value gets a starting text here. The other game values stay as Ui.Tmp
        // created them until the manager writes them.
        options.languageValue.text = "English";
        options.screenShakeValue = gameValues[1];
        options.battleUIValue = gameValues[2];
        options.showFPSValue = gameValues[3];
        options.damageTextValue = gameValues[4];
        options.ControllerVibrationsValue = gameValues[5];
        options.gameMenuFirstSelected = gameRows[0];
        // Then appends Default and Back after the six rows. Navigation therefore runs through the
        // rows first and reaches these two buttons last.
        Ui.Chain(false, Then(gameRows,
            MenuButton("Default", gamePanel, options.SetGameSettingsDefault),
            MenuButton("Back", gamePanel, options.BackFromSubOptions)));
        // The FPS display is parented to the options object, not to the game panel. Closing the
        // panel therefore does not hide it. It starts hidden.
        options.screenFPSDisplay = Ui.Tmp("FPS Display", t);
        options.screenFPSDisplay.gameObject.SetActive(false);

        // Video: rows 0..4 as videoMenuIndex; changes take effect on Apply.
        options.videoOptionsPanel = Ui.Obj("Video Options Panel", t, false);
        Transform videoPanel = options.videoOptionsPanel.transform;
        TextMeshProUGUI[] videoValues;
        // Like the game rows, these rows only report selection. The values and highlights come
        // back in the name order Fullscreen..VSync.
        Button[] videoRows = Rows(videoPanel, new[] { "Fullscreen", "Resolution", "Framerate", "Postprocessing", "VSync" },
            options.VideoSettingSelected, null, out options.videoSelections, out videoValues);
        options.fullscreenValue = videoValues[0];
        options.resolutionValue = videoValues[1];
        options.framerateValue = videoValues[2];
        options.postprocessingValue = videoValues[3];
        options.vsyncValue = videoValues[4];
        options.videoMenuFirstSelected = videoRows[0];
        Ui.Chain(false, Then(videoRows,
            MenuButton("Apply", videoPanel, options.ApplyVideoSettings),
            MenuButton("Default", videoPanel, options.SetVideoDefaults),
            MenuButton("Back", videoPanel, options.BackFromSubOptions)));

        // Audio: rows 0..3 as audioMenuIndex.
        options.audioOptionsPanel = Ui.Obj("Audio Options Panel", t, false);
        Transform audioPanel = options.audioOptionsPanel.transform;
        TextMeshProUGUI[] audioValues;
        Button[] audioRows = Rows(audioPanel, new[] { "Music", "SFX", "Ambient", "Voice" },
            options.AudioSettingSelected, null, out options.audioMenuSelections, out audioValues);
        options.musicVolumeValue = audioValues[0];
        options.sfxVolumeValue = audioValues[1];
        options.ambientVolumeValue = audioValues[2];
        options.voiceVolumeValue = audioValues[3];
        options.audioMenuFirstSelected = audioRows[0];
        Ui.Chain(false, Then(audioRows, MenuButton("Back", audioPanel, options.BackFromSubOptions)));

        // Controls: rows 0..8 in ChangeBinding's order; each row holds two controller and two
        // keyboard slots, where the binding graphics are placed.
        options.controlsOptionsPanel = Ui.Obj("Controls Options Panel", t, false);
        Transform controlsPanel = options.controlsOptionsPanel.transform;
        TextMeshProUGUI[] unused;
        // Unlike the other submenus, the control rows pass RebindSelected as their click handler,
        // so clicking a row starts a rebind. The value texts are still created but not stored.
        Button[] controlRows = Rows(controlsPanel, new[] { "Move Left", "Move Right", "Crouch", "Jump", "Attack 1", "Attack 2", "Attack 3", "Dodge", "Interact" },
            options.ControlSettingSelected, options.RebindSelected, out options.controlsMenuSelections, out unused);
        options.controlsMenuSelectables = controlRows;
        options.controlsFirstSelected = controlRows[0];
        // This is a 9×2 jagged array of slots parented to the rows. For example,
        // controllerSlots[3][1] is "Controller Slot 2" under the Jump row. The keyboard array
        // follows the same layout.
        Transform[][] controllerSlots = Ui.Many(9, i => Ui.Many(2, j => Ui.Obj("Controller Slot " + (j + 1), controlRows[i].transform).transform));
        Transform[][] keyboardSlots = Ui.Many(9, i => Ui.Many(2, j => Ui.Obj("Keyboard Slot " + (j + 1), controlRows[i].transform).transform));
        options.moveLeftControllerPositions = controllerSlots[0];
        options.moveRightControllerPositions = controllerSlots[1];
        options.crouchControllerPositions = controllerSlots[2];
        options.jumpControllerPositions = controllerSlots[3];
        options.attack1ControllerPositions = controllerSlots[4];
        options.attack2ControllerPositions = controllerSlots[5];
        options.attack3ControllerPositions = controllerSlots[6];
        options.dodgeControllerPositions = controllerSlots[7];
        options.interactControllerPositions = controllerSlots[8];
        options.moveLeftPCPositions = keyboardSlots[0];
        options.moveRightPCPositions = keyboardSlots[1];
        options.crouchPCPositions = keyboardSlots[2];
        options.jumpPCPositions = keyboardSlots[3];
        options.attack1PCPositions = keyboardSlots[4];
        options.attack2PCPositions = keyboardSlots[5];
        options.attack3PCPositions = keyboardSlots[6];
        options.dodgePCPositions = keyboardSlots[7];
        options.interactPCPositions = keyboardSlots[8];
        Ui.Chain(false, Then(controlRows,
            MenuButton("Reset", controlsPanel, options.ResetBindings),
            MenuButton("Back", controlsPanel, options.BackFromSubOptions)));
        // The notice stays hidden until a rebind is waiting for input.
        options.keyBindNotifier = Ui.Obj("Key Bind Notifier", controlsPanel, false);
        Ui.Tmp("Notice", options.keyBindNotifier.transform, "Press a key to bind (Escape cancels)");

        // The binding graphics' prefabs, copied into the slots.
        options.buttonGraphic = BindingGraphic("Button Graphic", t, true, false);
        options.keyboardGraphic = BindingGraphic("Keyboard Graphic", t, false, false);
        return options;
    }

    // ------------------------------------------------------------------ pause

    static PauseMenuManager BuildPause(Transform root, OptionsManager options)
    {
        // PopUpWindow goes on the same object as PauseMenuManager. BuildMenus reaches it through
        // pause.GetComponent to make it popup window 0.
        var go = Ui.Obj("PauseMenuManager", root);
        go.AddComponent<PopUpWindow>();
        var pause = go.AddComponent<PauseMenuManager>();
        Transform t = go.transform;

        // From the title, the options window opens straight on the options panel.
        pause.mainMenuPauseMenu = options.optionsMainPanel;

        // Battle: 0 Resume, 1 Retry, 2 Options, 3 Assist, 4 Level Select (free mode) or 5 Main Menu;
        // both of the last report item 4, as SetCurrentPauseMenu reads it.
        pause.battlePauseMenu = Ui.Obj("Battle Pause Menu", t, false);
        Transform battle = pause.battlePauseMenu.transform;
        Ui.Tmp("Pause Title", battle, "Paused");
        string[] battleItems = { "Resume", "Retry", "Options", "Assist", "Level Select", "Main Menu" };
        // Math.Min folds the last index into 4. Level Select (i=4) reports 4, and Main Menu (i=5)
        // reports min(5,4)=4 as well.
        pause.battleMenuSelectables = Ui.Many(battleItems.Length, i =>
            (Selectable)MenuButton(battleItems[i], battle, pause.SelectPauseItem, () => pause.SetCurrentPauseMenu(Math.Min(i, 4))));
        Ui.Chain(false, pause.battleMenuSelectables);
        // The cast holds because MenuButton always returns a Button. Index 3 is Assist in
        // battleItems.
        pause.battleAssistButton = (Button)pause.battleMenuSelectables[3];
        pause.levelSelectBattleButton = pause.battleMenuSelectables[4].gameObject;
        pause.mainMenuStoryButton = pause.battleMenuSelectables[5].gameObject;
        OnShown(pause.battlePauseMenu, pause.HighlightCurrentPauseMenu);

        // Out of battle: 0 Resume, 1 Options, 2 Assist, 3 Main Menu, 4 Exit.
        pause.normalPauseMenu = Ui.Obj("Normal Pause Menu", t, false);
        Transform normal = pause.normalPauseMenu.transform;
        // Only the normal pause menu gets a CanvasGroup, which the manager keeps in
        // normalMainMenuCanvasGroup.
        pause.normalMainMenuCanvasGroup = pause.normalPauseMenu.AddComponent<CanvasGroup>();
        Ui.Tmp("Pause Title", normal, "Paused");
        string[] normalItems = { "Resume", "Options", "Assist", "Main Menu", "Exit" };
        pause.normalMenuSelectables = Ui.Many(normalItems.Length, i =>
            (Selectable)MenuButton(normalItems[i], normal, pause.SelectPauseItem, () => pause.SetCurrentPauseMenu(i)));
        Ui.Chain(false, pause.normalMenuSelectables);
        pause.normalAssistButton = (Button)pause.normalMenuSelectables[2];
        OnShown(pause.normalPauseMenu, pause.HighlightCurrentPauseMenu);

        // Yes/no prompt: 0 Yes, 1 No.
        pause.yesNoMenu = Ui.Obj("Yes No Menu", t, false);
        Transform yesNo = pause.yesNoMenu.transform;
        pause.yesNoPromptText = Ui.Tmp("Prompt", yesNo);
        // Yes reports 0 and No reports 1 on select. HighlightCurrentYesNoPrompt runs each time the
        // prompt opens.
        pause.yesNoPromptSelectables = new Selectable[]
        {
            MenuButton("Yes", yesNo, pause.SelectYesNoPrompt, () => pause.SetCurrentYesNoPrompt(0)),
            MenuButton("No", yesNo, pause.SelectYesNoPrompt, () => pause.SetCurrentYesNoPrompt(1))
        };
        Ui.Chain(true, pause.yesNoPromptSelectables);
        OnShown(pause.yesNoMenu, pause.HighlightCurrentYesNoPrompt);

        // Save/load: choose save or load, then a slot.
        pause.saveLoadSelect = Ui.Obj("Save Load Select", t, false);
        Transform select = pause.saveLoadSelect.transform;
        pause.saveLoadSelectSelectables = new Selectable[]
        {
            MenuButton("Save", select, pause.SelectSaveLoadSelect, () => pause.SetCurrentSaveLoadSelect(0)),
            MenuButton("Load", select, pause.SelectSaveLoadSelect, () => pause.SetCurrentSaveLoadSelect(1))
        };
        // Back joins the navigation chain but is not in saveLoadSelectSelectables and has no
        // select callback, so it reports no index.
        Ui.Chain(false, Then(pause.saveLoadSelectSelectables, MenuButton("Back", select, pause.BackFromSaveLoadSelect)));
        // The delete hint starts hidden inside the save/load select panel.
        pause.deleteLabelGroup = Ui.Obj("Delete Label Group", select, false);
        Ui.Tmp("Delete Label", pause.deleteLabelGroup.transform, "Delete: Delete save");
        OnShown(pause.saveLoadSelect, pause.HighlightSaveLoadSelect);

        pause.saveLoadMenu = Ui.Obj("Save Load Menu", t, false);
        Transform slots = pause.saveLoadMenu.transform;
        pause.saveLoadMenuLabel = Ui.Tmp("Save Load Label", slots);
        // The slots report indices 0..2 on select but are labelled 1..3. saveloadMenuFirstSelected
        // is slot index 0.
        pause.saveLoadMenuSelectables = Ui.Many(3, i =>
            (Selectable)MenuButton("Slot " + (i + 1), slots, pause.SelectSaveLoadMenu, () => pause.SetCurrentSaveLoadMenu(i)));
        pause.saveloadMenuFirstSelected = pause.saveLoadMenuSelectables[0];
        Ui.Chain(false, Then(pause.saveLoadMenuSelectables, MenuButton("Back", slots, pause.BackFromSaveLoadMenu)));

        pause.controlsLabel = Ui.Obj("Controls Label", t, false);
        return pause;
    }

    // ------------------------------------------------------------------ assist

    static AssistManager BuildAssist(Transform root, PauseMenuManager pause)
    {
        var assist = Ui.Add<AssistManager>("AssistManager", root);
        assist.assistMenuPanel = Ui.Obj("Assist Menu Panel", assist.transform, false);
        Transform panel = assist.assistMenuPanel.transform;
        Ui.Tmp("Assist Title", panel, "Assist");

        // Rows 0..5 as AssistMenuItem's assistMenuIndex.
        TextMeshProUGUI[] values;
        // The rows report assistMenuIndex 0..5 on select and do nothing on click. The highlights
        // go into assistMenuSelections.
        Button[] rows = Rows(panel, new[] { "Infinite Stamina", "Player HP", "Player Damage", "Enemy HP", "Enemy Damage", "Game Speed" },
            assist.AssistSettingSelected, null, out assist.assistMenuSelections, out values);
        assist.infiniteStaminaValueText = values[0];
        assist.playerHPMultiplierValueText = values[1];
        assist.playerDmgMultiplierValueText = values[2];
        assist.enemyHPMultiplierValueText = values[3];
        assist.enemyDmgMultiplierValueText = values[4];
        assist.gameTimeValueText = values[5];
        // Stamina shows "Disabled", and the loop from 1 sets the five multiplier texts (indices
        // 1..5) to "100%". These are only display texts; the manager's values are not set here.
        values[0].text = "Disabled";
        for (int i = 1; i < values.Length; i++)
            values[i].text = "100%";
        Ui.Chain(false, Then(rows,
            MenuButton("Reset", panel, assist.ResetAssistValues),
            MenuButton("Back", panel, assist.BackFromAssist)));
        // The index is read when the panel opens, not when it is built, so the last selected row
        // is reselected. assistMenuIndex must lie within 0..5, or the lookup throws.
        OnShown(assist.assistMenuPanel, () => rows[assist.assistMenuIndex].Select());

        // Pause opens assist through this reference, which is why assist is built after pause.
        pause.assistMenu = assist.assistMenuPanel;
        return assist;
    }

    // ------------------------------------------------------------------ control tips

    /// <summary>
    /// The overlay shown with the DisplayControls key: a panel per hero and, per action, two
    /// controller glyphs and two key names.
    /// </summary>
    static GameObject BuildControlTips(Transform root)
    {
        // The overlay is built inactive and stays hidden until it is switched on.
        var tips = Ui.Add<GameControlTips>("Game Control Tips", root, false);
        Transform t = tips.transform;
        // There are four hero panels, each inactive with a title text. The action rows below are
        // shared by every hero.
        tips.paladinActionsPanel = TipsPanel("Paladin Actions", t);
        tips.archerActionsPanel = TipsPanel("Archer Actions", t);
        tips.mageActionsPanel = TipsPanel("Mage Actions", t);
        tips.assassinActionsPanel = TipsPanel("Assassin Actions", t);
        (tips.moveLeftButton1, tips.moveLeftButton2, tips.moveLeftKeyboard1, tips.moveLeftKeyboard2) = TipsRow("Move Left", t);
        (tips.moveRightButton1, tips.moveRightButton2, tips.moveRightKeyboard1, tips.moveRightKeyboard2) = TipsRow("Move Right", t);
        (tips.CrouchButton1, tips.CrouchButton2, tips.CrouchKeyboard1, tips.CrouchKeyboard2) = TipsRow("Crouch", t);
        (tips.jumpButton1, tips.jumpButton2, tips.jumpKeyboard1, tips.jumpKeyboard2) = TipsRow("Jump", t);
        (tips.dodgeButton1, tips.dodgeButton2, tips.dodgeKeyboard1, tips.dodgeKeyboard2) = TipsRow("Dodge", t);
        (tips.InteractButton1, tips.InteractButton2, tips.InteractKeyboard1, tips.InteractKeyboard2) = TipsRow("Interact", t);
        (tips.Attack1Button1, tips.Attack1Button2, tips.Attack1Keyboard1, tips.Attack1Keyboard2) = TipsRow("Attack 1", t);
        (tips.Attack2Button1, tips.Attack2Button2, tips.Attack2Keyboard1, tips.Attack2Keyboard2) = TipsRow("Attack 2", t);
        (tips.Attack3Button1, tips.Attack3Button2, tips.Attack3Keyboard1, tips.Attack3Keyboard2) = TipsRow("Attack 3", t);
        // The GameObject, not the component, is what BuildMenus hands to the input manager.
        return tips.gameObject;
    }

    static GameObject TipsPanel(string name, Transform parent)
    {
        GameObject panel = Ui.Obj(name, parent, false);
        Ui.Tmp("Hero", panel.transform, name);
        return panel;
    }

    /// <summary>
    /// The tuple order is controller 1, controller 2, key 1, key 2, which matches how
    /// BuildControlTips unpacks it into Button1/Button2/Keyboard1/Keyboard2. All four are active
    /// inside the row.
    /// </summary>
    static (UIButtonGraphic, UIButtonGraphic, UIButtonGraphic, UIButtonGraphic) TipsRow(string action, Transform parent)
    {
        Transform row = Ui.Obj(action, parent).transform;
        return (BindingGraphic(action + " Button 1", row, true, true), BindingGraphic(action + " Button 2", row, true, true),
            BindingGraphic(action + " Key 1", row, false, true), BindingGraphic(action + " Key 2", row, false, true));
    }

    // ------------------------------------------------------------------ widgets

    /// <summary>
    /// A binding's graphic: an image (with a blank glyph per controller control) for a controller,
    /// a text for a key. The text is named after the graphic, so listings say which one it is.
    /// </summary>
    static UIButtonGraphic BindingGraphic(string name, Transform parent, bool controller, bool active)
    {
        // Every graphic has a text, named after the graphic. Only controller graphics also get a
        // glyph image and sprite table.
        var graphic = Ui.Add<UIButtonGraphic>(name, parent, active);
        graphic.buttonText = Ui.Tmp(name, graphic.transform);
        if (controller)
        {
            graphic.buttonImage = Ui.Image("Glyph", graphic.transform);
            // There is one entry for each InputControlType value, keyed by the enum member's name,
            // with a blank sprite. The table's length therefore follows the enum.
            var controls = (InControl.InputControlType[])Enum.GetValues(typeof(InControl.InputControlType));
            graphic.buttonSprites = Ui.Many(controls.Length, i =>
                new UIButtonGraphic.ButtonSprite { bindingName = controls[i].ToString(), sprite = Ui.Sprite() });
        }
        return graphic;
    }

    /// <summary>
    /// A menu button; selecting it calls onSelect (the scene's EventTrigger Select entry).
    /// </summary>
    static Button MenuButton(string name, Transform parent, UnityAction onClick, UnityAction onSelect = null)
    {
        // The button's label text is its name.
        Button button = Ui.Button(name, parent, onClick, name);
        // Without onSelect, no EventTrigger is added, so selecting the button reports nothing to
        // any manager.
        if (onSelect != null)
            AddTrigger(button, EventTriggerType.Select, onSelect);
        return button;
    }

    /// <summary>
    /// A submenu's rows: each a button with a value text (named after the row) and a highlight shown
    /// while it is selected; selecting row i calls selected(i), clicking calls onClick.
    /// </summary>
    static Button[] Rows(Transform panel, string[] names, Action<int> selected, UnityAction onClick,
        out GameObject[] highlights, out TextMeshProUGUI[] values)
    {
        var rows = new Button[names.Length];
        highlights = new GameObject[names.Length];
        values = new TextMeshProUGUI[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            // This copies the loop variable for the closures. A C# for-loop variable is shared
            // across iterations, so capturing i directly would make every row report names.Length.
            int index = i;
            Button row = Ui.Button(names[i], panel, onClick);
            GameObject highlight = Ui.Obj("Highlight", row.transform, false);
            values[i] = Ui.Tmp(names[i], row.transform);
            // The row's highlight is shown first and then its index is reported. Deselect hides it
            // again, so only the selected row shows its highlight.
            AddTrigger(row, EventTriggerType.Select, () => { highlight.SetActive(true); selected(index); });
            AddTrigger(row, EventTriggerType.Deselect, () => highlight.SetActive(false));
            highlights[i] = highlight;
            rows[i] = row;
        }
        return rows;
    }

    /// <summary>
    /// An EventTrigger already on the button is reused. This keeps a row's Select and Deselect
    /// entries on one component.
    /// </summary>
    static void AddTrigger(Component target, EventTriggerType type, UnityAction action)
    {
        var trigger = target.GetComponent<EventTrigger>();
        if (trigger == null)
            trigger = target.gameObject.AddComponent<EventTrigger>();
        var entry = new EventTrigger.Entry { eventID = type };
        // The event data is discarded, so actions take no arguments.
        entry.callback.AddListener(data => action());
        trigger.triggers.Add(entry);
    }

    /// <summary>
    /// This concatenates the arrays, items first. For example, six rows plus Default and Back make
    /// an eight-button chain, with Back last.
    /// </summary>
    static Selectable[] Then(Selectable[] items, params Selectable[] more)
    {
        var all = new Selectable[items.Length + more.Length];
        items.CopyTo(all, 0);
        more.CopyTo(all, items.Length);
        return all;
    }

    /// <summary>
    /// Calls the action each time the panel is shown (its highlight-on-open hook).
    /// </summary>
    static void OnShown(GameObject panel, UnityAction action)
    {
        // Every panel passed here is created inactive, so its first OnEnable happens after this
        // listener is attached.
        panel.AddComponent<OnEnableEvent>().onEnable.AddListener(action);
    }
}

/// <summary>
/// Scene glue: invokes its event whenever its object becomes active, as the menu panels use to
/// highlight their current item when they open.
/// </summary>
public class OnEnableEvent : MonoBehaviour
{
    /// <summary>
    /// The field is initialised in code, so AddListener works on components added at runtime.
    /// </summary>
    public UnityEvent onEnable = new UnityEvent();

    /// <summary>
    /// This runs on every activation, not just the first, so a panel highlights its current item
    /// each time it reopens.
    /// </summary>
    void OnEnable()
    {
        onEnable.Invoke();
    }
}

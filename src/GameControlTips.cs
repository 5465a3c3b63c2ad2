/*
 * Builds a controls help screen for the current character. On each enable it shows the one action
 * panel that matches GameDataManager's current character, then fills paired on-screen glyphs with
 * the first two bindings of each player action. Gamepad actions are drawn as sprites through
 * UIButtonGraphic.SetButtonSprite, and keyboard actions are drawn as binding names through
 * SetText. RefreshButtons is public so the glyphs can be redrawn after bindings change without
 * re-enabling the object.
 */
using System.Collections;
using System.Collections.Generic;
using InControl;
using UnityEngine;

public class GameControlTips : MonoBehaviour
{
    /// <summary>
    /// Four mutually exclusive panels; SetCurrentCharacterPanel turns exactly one of them on when
    /// the current character matches one of the four handled values.
    /// </summary>
    public GameObject paladinActionsPanel;
    public GameObject archerActionsPanel;
    public GameObject mageActionsPanel;
    public GameObject assassinActionsPanel;

    /// <summary>
    /// Gamepad glyph pairs: each ...1 slot shows binding 0 of the matching controller action, and
    /// each ...2 slot shows binding 1; a ...2 slot is hidden when the action has fewer than two
    /// bindings.
    /// </summary>
    [Header("ButtonUIGraphics")]
    public UIButtonGraphic moveLeftButton1;
    public UIButtonGraphic moveLeftButton2;
    public UIButtonGraphic moveRightButton1;
    public UIButtonGraphic moveRightButton2;
    public UIButtonGraphic CrouchButton1;
    public UIButtonGraphic CrouchButton2;
    public UIButtonGraphic jumpButton1;
    public UIButtonGraphic jumpButton2;
    public UIButtonGraphic dodgeButton1;
    public UIButtonGraphic dodgeButton2;
    public UIButtonGraphic InteractButton1;
    public UIButtonGraphic InteractButton2;
    public UIButtonGraphic Attack1Button1;
    public UIButtonGraphic Attack1Button2;
    public UIButtonGraphic Attack2Button1;
    public UIButtonGraphic Attack2Button2;
    public UIButtonGraphic Attack3Button1;
    public UIButtonGraphic Attack3Button2;

    [Space(10)]
    [Header("KeyboardUIGraphics")]
    public UIButtonGraphic moveLeftKeyboard1;
    public UIButtonGraphic moveLeftKeyboard2;
    public UIButtonGraphic moveRightKeyboard1;
    public UIButtonGraphic moveRightKeyboard2;
    public UIButtonGraphic CrouchKeyboard1;
    public UIButtonGraphic CrouchKeyboard2;
    public UIButtonGraphic jumpKeyboard1;
    public UIButtonGraphic jumpKeyboard2;
    public UIButtonGraphic dodgeKeyboard1;
    public UIButtonGraphic dodgeKeyboard2;
    public UIButtonGraphic InteractKeyboard1;
    public UIButtonGraphic InteractKeyboard2;
    public UIButtonGraphic Attack1Keyboard1;
    public UIButtonGraphic Attack1Keyboard2;
    public UIButtonGraphic Attack2Keyboard1;
    public UIButtonGraphic Attack2Keyboard2;
    public UIButtonGraphic Attack3Keyboard1;
    public UIButtonGraphic Attack3Keyboard2;

    private void OnEnable()
    {
        // The panel is set before the bindings are drawn. Both steps read singletons, so
        // GameDataManager and InputControlManager instances must exist before this object is
        // enabled.
        SetCurrentCharacterPanel();
        RefreshButtons();
    }

    private void SetCurrentCharacterPanel()
    {
        // If currentCharacter matches none of the four branches, no panel is touched, and whatever
        // active states were left from earlier remain.
        if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Paladin)
        {
            paladinActionsPanel.SetActive(true);
            archerActionsPanel.SetActive(false);
            mageActionsPanel.SetActive(false);
            assassinActionsPanel.SetActive(false);
        }
        else if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Archer)
        {
            paladinActionsPanel.SetActive(false);
            archerActionsPanel.SetActive(true);
            mageActionsPanel.SetActive(false);
            assassinActionsPanel.SetActive(false);
        }
        else if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Mage)
        {
            paladinActionsPanel.SetActive(false);
            archerActionsPanel.SetActive(false);
            mageActionsPanel.SetActive(true);
            assassinActionsPanel.SetActive(false);
        }
        else if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Assassin)
        {
            paladinActionsPanel.SetActive(false);
            archerActionsPanel.SetActive(false);
            mageActionsPanel.SetActive(false);
            assassinActionsPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Waits delay seconds of scaled time before redrawing; it has to be started with
    /// StartCoroutine to run at all.
    /// </summary>
    private IEnumerator CorRefreshOnDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        RefreshButtons();
    }

    /// <summary>
    /// Actions are mapped by position, not by name: UpController and UpPC feed the Interact glyphs,
    /// and DownController and DownPC feed the Crouch glyphs.
    /// </summary>
    public void RefreshButtons()
    {
        SetButtonGraphics(InputControlManager.instance.playerControllerActions.LeftController, moveLeftButton1, moveLeftButton2);
        SetButtonGraphics(InputControlManager.instance.playerControllerActions.RightController, moveRightButton1, moveRightButton2);
        SetButtonGraphics(InputControlManager.instance.playerControllerActions.DownController, CrouchButton1, CrouchButton2);
        SetButtonGraphics(InputControlManager.instance.playerControllerActions.JumpController, jumpButton1, jumpButton2);
        SetButtonGraphics(InputControlManager.instance.playerControllerActions.DodgeController, dodgeButton1, dodgeButton2);
        SetButtonGraphics(InputControlManager.instance.playerControllerActions.UpController, InteractButton1, InteractButton2);
        SetButtonGraphics(InputControlManager.instance.playerControllerActions.Attack1Controller, Attack1Button1, Attack1Button2);
        SetButtonGraphics(InputControlManager.instance.playerControllerActions.Attack2Controller, Attack2Button1, Attack2Button2);
        SetButtonGraphics(InputControlManager.instance.playerControllerActions.Attack3Controller, Attack3Button1, Attack3Button2);

        // The PC actions go through SetKeyboardGraphics, so these slots show binding names rather
        // than sprites.
        SetKeyboardGraphics(InputControlManager.instance.playerControllerActions.LeftPC, moveLeftKeyboard1, moveLeftKeyboard2);
        SetKeyboardGraphics(InputControlManager.instance.playerControllerActions.RightPC, moveRightKeyboard1, moveRightKeyboard2);
        SetKeyboardGraphics(InputControlManager.instance.playerControllerActions.DownPC, CrouchKeyboard1, CrouchKeyboard2);
        SetKeyboardGraphics(InputControlManager.instance.playerControllerActions.JumpPC, jumpKeyboard1, jumpKeyboard2);
        SetKeyboardGraphics(InputControlManager.instance.playerControllerActions.DodgePC, dodgeKeyboard1, dodgeKeyboard2);
        SetKeyboardGraphics(InputControlManager.instance.playerControllerActions.UpPC, InteractKeyboard1, InteractKeyboard2);
        SetKeyboardGraphics(InputControlManager.instance.playerControllerActions.Attack1PC, Attack1Keyboard1, Attack1Keyboard2);
        SetKeyboardGraphics(InputControlManager.instance.playerControllerActions.Attack2PC, Attack2Keyboard1, Attack2Keyboard2);
        SetKeyboardGraphics(InputControlManager.instance.playerControllerActions.Attack3PC, Attack3Keyboard1, Attack3Keyboard2);
    }

    /// <summary>
    /// Shows at most two bindings per action; any beyond the second are not displayed. Binding 0
    /// is read only when it exists.
    /// </summary>
    private void SetButtonGraphics(PlayerAction pAction, UIButtonGraphic button1, UIButtonGraphic button2)
    {
        // Example: with one binding, button2 is hidden and button1 gets Bindings[0]. With zero
        // bindings, button2 is hidden and button1 keeps whatever sprite it showed before.
        if (pAction.Bindings.Count <= 1)
        {
            button2.gameObject.SetActive(false);
            if (pAction.Bindings.Count > 0)
                button1.SetButtonSprite(pAction.Bindings[0]);
        }
        else
        {
            // Re-activated on every refresh, because an earlier refresh may have hidden it while
            // the action had only one binding.
            button2.gameObject.SetActive(true);
            button1.SetButtonSprite(pAction.Bindings[0]);
            button2.SetButtonSprite(pAction.Bindings[1]);
        }
    }

    /// <summary>
    /// Keyboard counterpart of SetButtonGraphics, with the same count rules and at most two
    /// bindings shown, but it writes each binding's Name string through SetText.
    /// </summary>
    private void SetKeyboardGraphics(PlayerAction PCAction, UIButtonGraphic keyboard1, UIButtonGraphic keyboard2)
    {
        if (PCAction.Bindings.Count <= 1)
        {
            keyboard2.gameObject.SetActive(false);
            // With zero bindings, keyboard1's text is left unchanged rather than cleared.
            if (PCAction.Bindings.Count > 0)
                keyboard1.SetText(PCAction.Bindings[0].Name);
        }
        else
        {
            keyboard2.gameObject.SetActive(true);
            keyboard1.SetText(PCAction.Bindings[0].Name);
            keyboard2.SetText(PCAction.Bindings[1].Name);
        }
    }
    
}

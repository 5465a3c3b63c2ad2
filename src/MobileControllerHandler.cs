/*
 * Turns on-screen touch buttons into PlayerControl calls by polling each PointerListener's pressed
 * flag every frame instead of reacting to pointer events. Movement and crouch are sent every
 * frame, including neutral values when released. Jump and attack calls go out only on frames where
 * their button is held. UpdateUI shows or hides the whole overlay through its CanvasGroup alpha,
 * based on OptionsManager.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MobileControllerHandler : MonoBehaviour
{
    public PlayerControl playerControl;
    public PointerListener pl_moveRight, pl_moveLeft, pl_crouch, pl_jump, pl_attack1, pl_attack2;

    private CanvasGroup myCanvasGroup;

    private void Awake()
    {
        myCanvasGroup = GetComponent<CanvasGroup>();
    }

    void Update()
    {

        if (playerControl != null)
        {
            if (!playerControl.disableMobileControls)
            {
                // While dead or taking damage, no calls are made at all, not even the neutral move
                // or the crouch release.
                if (playerControl.isDead || playerControl.isTakingDamage)
                    return;

                // Right takes priority when both direction buttons are held.
                if (pl_moveRight._pressed)
                    playerControl.MoveOnInput("right");
                else if (pl_moveLeft._pressed)
                    playerControl.MoveOnInput("left");
                else
                {
                    playerControl.MoveOnInput("default");
                }

                if (pl_crouch._pressed)
                    playerControl.CrouchOnInput(true);
                else
                    playerControl.CrouchOnInput(false);

                // Holding crouch while pressing jump calls CrouchJumpDownOnInput instead of
                // JumpOnInput.
                if (pl_jump._pressed)
                {
                    if (pl_crouch._pressed)
                    {
                        playerControl.CrouchJumpDownOnInput();
                    }
                    else
                    {
                        playerControl.JumpOnInput();
                    }
                }

                if (pl_attack1._pressed)
                    playerControl.Attack1OnInput();

                if (pl_attack2._pressed)
                    playerControl.Attack2OnInput();
            }
        }
    }
    public void UpdateUI()
    {
        // Alpha only changes visibility; whether the buttons still receive touches depends on the
        // CanvasGroup's other settings.
        if (OptionsManager.instance.isControlsShown)
            myCanvasGroup.alpha = 1;
        else
            myCanvasGroup.alpha = 0;
    }

}

using UnityEngine;

/// <summary>
/// Lets the player pass through a platform. While a "Player"-tagged collider stays in the trigger,
/// every player collider ignores the solid platform collider, and leaving the trigger restores
/// collision.
/// </summary>
public class PassthroughCollider : MonoBehaviour {
    #region PRIVATE
    private PlayerControl playerController;

    [SerializeField]
    private Collider2D[] playerColliders;
    [SerializeField]
    private Collider2D platformCollider;
    [SerializeField]
    private Collider2D triggerCollider;
    #endregion

    /// <summary>
    /// Needs a PlayerControl in the scene at Awake. The serialized player collider list is
    /// overwritten here with every Collider2D under the player, including its own.
    /// </summary>
    private void Awake() {
        //Finds the player controller
        playerController = FindObjectOfType<PlayerControl>();

        //Gets the colliders from the players, plus the player rigidbody collider
        playerColliders = playerController.GetComponentsInChildren<Collider2D>();

        //Ignores the collision between the pass through platform collider and trigger pass through collider
        Physics2D.IgnoreCollision(platformCollider, triggerCollider, true);
    }

    public Collider2D GetPlatformCollider() {
        return platformCollider;
    }

    //If Player touches, ignore collisions with platform collider
    private void OnTriggerStay2D(Collider2D col) {
        if (col.tag == "Player") {
            if (this.gameObject.layer != 9) {
                // The object switches layers while the player is inside the trigger and switches
                // back on exit.
                this.gameObject.layer = 9;
            }

            //Ignore collision between all the player colliders and platform
            for (int playerCollidersIndex = 0; playerCollidersIndex < playerColliders.Length; playerCollidersIndex++) {
                // This runs on every stay frame. Setting the same ignore flag again changes
                // nothing.
                Physics2D.IgnoreCollision(playerColliders[playerCollidersIndex], platformCollider, true);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D col) {
        // The layer is reset when any collider leaves, not only the player.
        if (this.gameObject.layer != 8) {
            this.gameObject.layer = 8;
        }

        //If player is in platform layer, collider with player
        if (col.tag == "Player") {
            //Enable collision between all the player colliders and platform
            for (int playerCollidersIndex = 0; playerCollidersIndex < playerColliders.Length; playerCollidersIndex++) {
                // Collision is restored only for the colliders gathered in Awake.
                Physics2D.IgnoreCollision(playerColliders[playerCollidersIndex], platformCollider, false);
            }
        }
    }
}

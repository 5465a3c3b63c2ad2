/*
 * Each physics step, moves this object onto the player, or with followInXOnly only to the player's
 * x plus xOffset, keeping its own y and z.
 */
using UnityEngine;

public class FollowPlayer : MonoBehaviour {
    private PlayerControl playerControl;

    public bool followInXOnly;
    public float xOffset;

    private void Start() {
        playerControl = FindObjectOfType<PlayerControl>();
    }

    private void FixedUpdate() {
        // Retries the lookup while no player exists; the step that finds one does not move.
        if (!playerControl) {
            playerControl = FindObjectOfType<PlayerControl>();
        } else if (playerControl) {
            if (followInXOnly) {
                transform.position = new Vector3(playerControl.transform.position.x + xOffset, transform.position.y, transform.position.z);
            } else {
                transform.position = playerControl.transform.position;
            }
        }
    }
}

using UnityEngine;

/// <summary>
/// Pans the level-select map camera by dragging with the mouse or a finger. A press that moves
/// more than dragThreshold pixels becomes a drag, and isMoving stays set until the press ends, so
/// a drag that ends over a stage button is not taken as a tap on it.
/// </summary>
public class DragCamera : MonoBehaviour
{
    public bool isMoving { get; private set; }

    /// <summary>
    /// World units moved per pixel dragged.
    /// </summary>
    public float dragSpeed = 0.02f;
    public float dragThreshold = 10f;
    public Vector2 minPosition = new Vector2(-Mathf.Infinity, -Mathf.Infinity);
    public Vector2 maxPosition = new Vector2(Mathf.Infinity, Mathf.Infinity);

    private Vector3 pressPosition;
    private Vector3 lastPointerPosition;
    private bool isPressed;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            isPressed = true;
            isMoving = false;
            pressPosition = Input.mousePosition;
            lastPointerPosition = pressPosition;
        }

        if (isPressed && Input.GetMouseButton(0))
        {
            Vector3 pointerPosition = Input.mousePosition;

            if (!isMoving && Vector3.Distance(pointerPosition, pressPosition) > dragThreshold)
            {
                isMoving = true;
            }

            if (isMoving)
            {
                // The map follows the finger, so the camera moves the other way.
                Vector3 delta = pointerPosition - lastPointerPosition;
                Vector3 newPosition = transform.position - new Vector3(delta.x, delta.y, 0f) * dragSpeed;
                newPosition.x = Mathf.Clamp(newPosition.x, minPosition.x, maxPosition.x);
                newPosition.y = Mathf.Clamp(newPosition.y, minPosition.y, maxPosition.y);
                transform.position = newPosition;
            }

            lastPointerPosition = pointerPosition;
        }
        else if (isPressed)
        {
            // Released: OnMouseUp on the buttons has already seen this frame's isMoving.
            isPressed = false;
            isMoving = false;
        }
    }
}

/*
 * Scrolls a row of background objects sideways at scrollSpeed and recycles each object that passes
 * a threshold, moving it distanceBetween beyond lastObject so the row loops without gaps. Awake
 * derives the threshold from startPos when scrolling left or from endPos when scrolling right, and
 * Update moves every object first and then recycles. lastObject must start as the object at the
 * far end of the row, since the first recycle is placed relative to it.
 */
using UnityEngine;

public class ScrollBgObjects : MonoBehaviour
{
    public Transform[] scrollableObjects;
    public float distanceBetween;
    public float scrollSpeed;
    public bool isScrollLeft;
    public float startPos;
    public float endPos;
    public bool pixelPerfect;

    /// <summary>
    /// Marks the trailing end of the loop; each recycled object becomes the new lastObject so the
    /// next one lines up behind it.
    /// </summary>
    public Transform lastObject;
    float[] initialPositionsX;
    float distanceDiff;
    int scrollableObjectCounter;

    void Awake()
    {
        scrollableObjectCounter = scrollableObjects.Length;
        initialPositionsX = new float[scrollableObjects.Length];

        for (int counter = 0; counter < scrollableObjects.Length; counter++)
        {
            initialPositionsX[counter] = scrollableObjects[counter].transform.position.x;
        }

        if(isScrollLeft)
        {
            // With startPos -10 and distanceBetween 5, an object is recycled once its local x
            // drops below -15.
            distanceDiff = startPos - distanceBetween;
        }
        else
        {
            distanceDiff = endPos + distanceBetween;
        }
    }

    void Update()
    {
        foreach (Transform i in scrollableObjects)
        {
            if(isScrollLeft)
            {
                // Translate moves in the object's own space by default, so a rotated object
                // scrolls along its own axis.
                i.transform.Translate(Vector2.left * scrollSpeed * Time.deltaTime);
            }
            else
            {
                // The negated speed turns the left vector into rightward motion.
                i.transform.Translate(Vector2.left * -scrollSpeed * Time.deltaTime);
            }
        }

        // Recycling runs after all moves so each wrapped object is placed against lastObject's
        // position for this frame.
        foreach (Transform i in scrollableObjects)
        {
            if(isScrollLeft)
            {
                if(i.localPosition.x < distanceDiff)
                {
                    i.localPosition = new Vector3(lastObject.localPosition.x + distanceBetween, i.localPosition.y, i.localPosition.z);
                    lastObject = i;
                }
            }
            else
            {
                if(i.localPosition.x > distanceDiff)
                {
                    i.localPosition = new Vector3(lastObject.localPosition.x - distanceBetween, i.localPosition.y, i.localPosition.z);
                    lastObject = i;
                }
            }
        }
    }
}

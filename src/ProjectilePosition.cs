/*
 * Pins an object's y coordinate, in world or local space, to yValue every frame when
 * fixedYPosition is set. Start fetches this object's Transform and, outside the tutorial, replaces
 * yValue with a fixed height for the Wolf and DarkestEcho bosses; other bosses keep the inspector
 * value.
 */
using UnityEngine;

public class ProjectilePosition : MonoBehaviour
{
    public bool fixedYPosition;
    public float yValue;
    public bool useGlobalPosition;
    public Transform myTransform;
    void Start()
    {
        if(fixedYPosition)
        {
            myTransform = GetComponent<Transform>();
        }

        // These overrides replace the inspector value, so for these two bosses it only applies
        // inside the tutorial.
        if(GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Wolf && InputControlManager.instance.isInTutorial == false)
        {
            yValue = -2.78f;
        }
        else if(GameDataManager.instance.currentBoss == GameDataManager.BOSSES.DarkestEcho && InputControlManager.instance.isInTutorial == false)
        {
            yValue = -2f;
        }
    }

    void Update()
    {
        if(fixedYPosition)
        {
            if(useGlobalPosition)
            {
                // The write is skipped when y already matches; otherwise x and z are copied from
                // the current position so only y changes.
                if(myTransform.position.y != yValue)
                {
                    myTransform.position = new Vector3(myTransform.position.x, yValue, myTransform.position.z);
                }
            }
            else
            {
                if(myTransform.localPosition.y != yValue)
                {
                    myTransform.localPosition = new Vector3(myTransform.localPosition.x, yValue, myTransform.localPosition.z);
                }
            }
        }
    }
}

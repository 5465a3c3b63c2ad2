using UnityEngine;
using System.Collections;

public class MaterialManipulator : MonoBehaviour 
{
    public string ID;

    /// <summary>
    /// This is the shared material asset, so its values can outlive play mode and affect every user
    /// of it.
    /// </summary>
    public Material material;

    public float floatTransitionMultiplier = 1;

    public void SetMaterialFloat(string floatName, float floatValue)
    {
        Debug.Log("ID: " + ID);
        material.SetFloat(floatName, floatValue);
    }

    public void FloatZeroToOne(string floatName)
    {
        // Calls are not cancelled, so starting both directions at once leaves them fighting over
        // the value.
        StartCoroutine(CorFloatZeroToOne(floatName));
    }

    public void FloatOneToZero(string floatName)
    {
        StartCoroutine(CorFloatOneToZero(floatName));
    }

    IEnumerator CorFloatZeroToOne(string floatName)
    {
        // With a multiplier of 1 this climbs from 0 to 1 in about one second; the value is then
        // set to exactly 1.
        while (material.GetFloat(floatName) < 1)
        {
            float destroyerValue = material.GetFloat(floatName);

            destroyerValue += Time.deltaTime * floatTransitionMultiplier;

            material.SetFloat(floatName, destroyerValue);

            yield return new WaitForEndOfFrame();
        }

        material.SetFloat(floatName, 1.0f);
    }

    IEnumerator CorFloatOneToZero(string floatName)
    {
        // The mirror of the climb; the last step's undershoot below 0 is clamped to 0.
        while (material.GetFloat(floatName) > 0)
        {
            float destroyerValue = material.GetFloat(floatName);

            destroyerValue -= Time.deltaTime * floatTransitionMultiplier;

            material.SetFloat(floatName, destroyerValue);

            yield return new WaitForEndOfFrame();
        }

        material.SetFloat(floatName, 0);
    }
}

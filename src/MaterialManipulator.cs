/*
 * Changes named float properties on one Material, either at once or by ramping them between 0 and
 * 1 over frames. Each property name maps to at most one running ramp in floatCoroutines: a new
 * ramp on a name stops the old one first, while ramps on different names run side by side. Ramps
 * step by deltaTime times floatTransitionMultiplier and end by setting the exact end value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MaterialManipulator : MonoBehaviour 
{
    public string ID;

    public Material material;

    public float floatTransitionMultiplier = 1;

    /// <summary>
    /// Keyed by property name; each new ramp replaces the entry and entries are never removed.
    /// </summary>
    private Dictionary<string, Coroutine> floatCoroutines = new Dictionary<string, Coroutine>();

    private void StopFloatCoroutine(string floatName)
    {
        Coroutine running;
        // A name with no entry or a null handle is skipped, so the first ramp on a name just
        // starts.
        if (floatCoroutines.TryGetValue(floatName, out running) && running != null)
        {
            StopCoroutine(running);
        }
    }

    public void SetMaterialFloat(string floatName, float floatValue)
    {
        Debug.Log("ID: " + ID);
        material.SetFloat(floatName, floatValue);
    }

    public void FloatZeroToOne(string floatName)
    {
        // A running transition on the same float is stopped before the new one starts.
        StopFloatCoroutine(floatName);
        floatCoroutines[floatName] = StartCoroutine(CorFloatZeroToOne(floatName));
    }

    public void FloatOneToZero(string floatName)
    {
        StopFloatCoroutine(floatName);
        floatCoroutines[floatName] = StartCoroutine(CorFloatOneToZero(floatName));
    }

    IEnumerator CorFloatZeroToOne(string floatName)
    {
        // Starts from the material's current value, so a ramp begun at 0.4 covers only 0.6; at
        // multiplier 1 a full ramp lasts about one second.
        while (material.GetFloat(floatName) < 1)
        {
            float destroyerValue = material.GetFloat(floatName);

            destroyerValue += Time.deltaTime * floatTransitionMultiplier;

            material.SetFloat(floatName, destroyerValue);

            yield return new WaitForEndOfFrame();
        }

        // Writing exactly 1 removes overshoot from the last step.
        material.SetFloat(floatName, 1.0f);
    }

    IEnumerator CorFloatOneToZero(string floatName)
    {
        while (material.GetFloat(floatName) > 0)
        {
            float destroyerValue = material.GetFloat(floatName);

            destroyerValue -= Time.deltaTime * floatTransitionMultiplier;

            material.SetFloat(floatName, destroyerValue);

            yield return new WaitForEndOfFrame();
        }

        // Writing exactly 0 removes undershoot from the last step.
        material.SetFloat(floatName, 0);
    }
}

/*
 * Records the local scale at Awake and writes it back at each physics step whenever other code has
 * changed it.
 */
using UnityEngine;

public class LocalScaleFix : MonoBehaviour {

    Vector3 initiallocalScale;

    void Awake()
    {
        initiallocalScale = transform.localScale;
    }

	void FixedUpdate () 
    {
        if (transform.localScale != initiallocalScale)
        {
            transform.localScale = initiallocalScale;
        }
	}
}

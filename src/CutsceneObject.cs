/*
 * Registers a cutscene actor with DialogueManager and, when isUsingSpringBones is on, mirrors the
 * stiffness of its child SpringBones to match the way the object faces. Initialize records each
 * bone's original stiffness. Update derives a direction of 1 or -1 from the sign of localScale.x,
 * flipped by isInversed. SetSpringBones then writes the absolute originals for 1 or the negated
 * originals for -1, skipping repeats so the bones are rewritten only when the facing changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityChan;

public class CutsceneObject : MonoBehaviour
{
    public string objectID;
    public bool isUsingSpringBones;
    public bool isInversed;
    /// <summary>
    /// Starts at 99 so the first real direction of 1 or -1 never matches it.
    /// </summary>
    int lastDir = 99;
    private int lastSetSpringBoneValue;

    /// <summary>
    /// While true, SetSpringBones changes nothing and records nothing, so the current direction
    /// applies on the first Update after it is cleared.
    /// </summary>
    public bool disableSetSpringBone { get; set; }

    SpringBone[] springBones;
    float[] defaultSpringBonesStiffnessForces;

    void Start()
    {
        Initialize();
        // Listed with the dialogue manager, so dialogue commands find it by objectID.
        if (DialogueManager.instance)
            DialogueManager.instance.cutsceneObjects.Add(this);
    }

    void Update()
    {
        if (isUsingSpringBones)
        {
            // A localScale.x of exactly zero falls into the else branch and counts as the mirrored
            // side.
            if (transform.localScale.x > 0)
            {
                if (!isInversed)
                {
                    SetSpringBones(1);
                }
                else
                {
                    SetSpringBones(-1);
                }
            }
            else
            {
                if (!isInversed)
                {
                    SetSpringBones(-1);
                }
                else
                {
                    SetSpringBones(1);
                }
            }
        }
    }

    void Initialize()
    {
        if (isUsingSpringBones)
        {
            springBones = GetComponentsInChildren<SpringBone>();
            // Indexes match springBones, so the original stiffness of bone s is stored at slot s.
            defaultSpringBonesStiffnessForces = new float[springBones.Length];
            for (int i = 0; i < springBones.Length; i++)
            {
                defaultSpringBonesStiffnessForces[i] = springBones[i].stiffnessForce;
            }
        }
    }

    /// <summary>
    /// Unregisters so the dialogue manager's list holds no destroyed objects.
    /// </summary>
    void OnDestroy()
    {
        if(DialogueManager.instance)
            DialogueManager.instance.cutsceneObjects.Remove(this);
    }

    void SetSpringBones(int direction)
    {
        if (lastDir == direction && objectID != "DarkestEcho_Cutscene") return;
        if (disableSetSpringBone) return;

        if (lastSetSpringBoneValue == direction)
            return;

        if (springBones.Length <= 0) return;

        if (direction > 0)
        {
            for (int s = 0; s < springBones.Length; s++)
            {
                springBones[s].stiffnessForce = Mathf.Abs(defaultSpringBonesStiffnessForces[s]);
            }
        }
        else
        {
            if(defaultSpringBonesStiffnessForces.Length > 0)
            {
                // Bones are negated only when the first original stiffness is positive. Otherwise
                // they stay as they are, yet the direction below is still recorded, so nothing is
                // retried until the facing changes.
                if (defaultSpringBonesStiffnessForces[0] > 0)
                {
                    for (int s = 0; s < springBones.Length; s++)
                    {
                        springBones[s].stiffnessForce = -defaultSpringBonesStiffnessForces[s];
                    }
                }
            }
        }

        lastSetSpringBoneValue = direction;

        lastDir = direction;
    }
}

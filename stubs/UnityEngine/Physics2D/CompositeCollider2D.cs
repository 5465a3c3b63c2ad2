// Stand-in for UnityEngine's CompositeCollider2D (engine not available here).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// One collider made of the colliders attached to the same Rigidbody2D (or, without one, on the
    /// same GameObject) that have usedByComposite set. Those take no part on their own; the composite
    /// is what contacts, messages and queries report, with its own isTrigger.
    /// </summary>
    public class CompositeCollider2D : Collider2D
    {
        internal override void AddShapes(List<Shape2D> shapes)
        {
            foreach (Collider2D member in Members())
            {
                member.AddShapes(shapes);
            }
        }

        internal List<Collider2D> Members()
        {
            List<Collider2D> members = new List<Collider2D>();
            Rigidbody2D body = attachedRigidbody;
            Collider2D[] candidates = body != null ? body.GetComponentsInChildren<Collider2D>() : GetComponents<Collider2D>();
            foreach (Collider2D c in candidates)
            {
                if (c == null || c is CompositeCollider2D || !c.usedByComposite || !c.enabled || !c.gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (body != null && c.attachedRigidbody != body)
                {
                    continue;
                }
                members.Add(c);
            }
            return members;
        }
    }
}

/*
 * Holds Inspector-assigned PlayableDirectors; it has no behavior of its own.
 */
using UnityEngine;
using UnityEngine.Playables;

public class TimelineManager : MonoBehaviour
{
    public PlayableDirector[] playables;
}

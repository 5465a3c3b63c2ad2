/*
 * Registers the EventSystem on this same GameObject with the InputControlManager singleton once,
 * at Start.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventSystemManager : MonoBehaviour
{
    private EventSystem myEventSystem;

    void Start()
    {
        myEventSystem = GetComponent<EventSystem>();

        InputControlManager.instance.currentEventSystem = myEventSystem;
    }
}

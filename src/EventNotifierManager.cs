/*
 * Shows queued notification messages one at a time through a single shared instance. StartNotify
 * adds a message and wakes Update, which shows the head of the queue in the notifier object.
 * EndNotify then removes that head so Update can show the next one, and Update goes idle once the
 * queue is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class EventNotifierManager : MonoBehaviour
{
    public static EventNotifierManager instance;
    public GameObject notifierObject;
    public TextMeshProUGUI notifierText;
    public List<string> notifyQueue;

    private bool startNotify;
    private bool endNotify = true;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        notifyQueue = new List<string>();
    }

    private void Update()
    {
        if (startNotify)
        {
            if (notifyQueue.Count > 0)
            {
                // endNotify starts true so the first message can show. It stays false until
                // EndNotify is called, so a message on screen is not replaced.
                if (endNotify)
                {
                    endNotify = false;

                    if (!notifierObject.activeInHierarchy)
                    {
                        notifierText.text = notifyQueue[0];
                        notifierObject.SetActive(true);
                    }

                    

                }
            }
            else
            {
                startNotify = false;
            }

        }
    }

    public void StartNotify(string notifyMessage)
    {
        notifyQueue.Add(notifyMessage);
        startNotify = true;
    }

    public void EndNotify()
    {
        if(notifyQueue.Count > 0)
        {
            notifyQueue.RemoveAt(0);
        }
        endNotify = true;
    }
   

}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Named pool of projectiles, effects and texts, so a battle does not create and destroy them all
/// the time. GetObject hands out an inactive copy of the prefab with that name, placed as the
/// prefab is (the caller may place it elsewhere, and activates it), making a new one when every
/// copy is in use; DestroyObject gives one back by deactivating it under the pooler. A copy that
/// deactivates itself is also free again from the next frame on.
/// </summary>
public class ObjectPooler : MonoBehaviour
{
    /// <summary>
    /// Templates; each is looked up by its name, such as "Damage Text" or "Holy Spear". They
    /// should be inactive so they do not run themselves.
    /// </summary>
    public GameObject[] pooledPrefabs;

    private Dictionary<string, GameObject> prefabsByName = new Dictionary<string, GameObject>();
    private Dictionary<string, List<GameObject>> pooledObjects = new Dictionary<string, List<GameObject>>();
    /// <summary>
    /// Frame in which each copy was last handed out. A copy handed out this frame is not given
    /// again even if it is still inactive, since its caller may not have activated it yet.
    /// </summary>
    private Dictionary<GameObject, int> handOutFrames = new Dictionary<GameObject, int>();

    void Awake()
    {
        RegisterPrefabs();
    }

    /// <summary>
    /// An inactive object made from the named prefab, parented under this pooler. Never null for a
    /// known name.
    /// </summary>
    public GameObject GetObject(string objectName)
    {
        // Another object's Awake may ask before this pooler's own Awake has run.
        RegisterPrefabs();

        List<GameObject> pool = GetPool(objectName);

        // Copies destroyed elsewhere (with a scene or by a Destroy) are dropped.
        for (int i = pool.Count - 1; i >= 0; i--)
        {
            if (pool[i] == null)
            {
                handOutFrames.Remove(pool[i]);
                pool.RemoveAt(i);
            }
        }

        GameObject prefab;
        prefabsByName.TryGetValue(objectName, out prefab);
        foreach (GameObject pooledObject in pool)
        {
            if (!pooledObject.activeSelf && !IsHandedOutThisFrame(pooledObject))
            {
                // Placed as a new copy is, where its prefab stands, not where it was last given back.
                pooledObject.transform.localPosition = prefab.transform.localPosition;
                pooledObject.transform.localRotation = prefab.transform.localRotation;
                MarkHandedOut(pooledObject);
                return pooledObject;
            }
        }

        if (prefab == null)
        {
            Debug.LogError("ObjectPooler: no pooled prefab named \"" + objectName + "\"");
            return null;
        }

        GameObject newObject = Instantiate(prefab, transform);
        // Keeps the key: Instantiate appends "(Clone)".
        newObject.name = prefab.name;
        if (newObject.activeSelf)
        {
            newObject.SetActive(false);
        }

        pool.Add(newObject);
        MarkHandedOut(newObject);
        return newObject;
    }

    /// <summary>
    /// Gives an object back: it is deactivated and put under the pooler, ready for GetObject.
    /// </summary>
    public void DestroyObject(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        RegisterPrefabs();

        obj.SetActive(false);
        obj.transform.SetParent(transform);
        handOutFrames.Remove(obj);

        // An object made elsewhere from a known prefab joins that prefab's pool.
        string objectName = obj.name.Replace("(Clone)", string.Empty).Trim();
        if (prefabsByName.ContainsKey(objectName))
        {
            List<GameObject> pool = GetPool(objectName);
            if (!pool.Contains(obj))
            {
                pool.Add(obj);
            }
        }
    }

    private void RegisterPrefabs()
    {
        if (prefabsByName.Count > 0 || pooledPrefabs == null)
        {
            return;
        }

        foreach (GameObject prefab in pooledPrefabs)
        {
            if (prefab && !prefabsByName.ContainsKey(prefab.name))
            {
                prefabsByName.Add(prefab.name, prefab);
            }
        }
    }

    private List<GameObject> GetPool(string objectName)
    {
        List<GameObject> pool;
        if (!pooledObjects.TryGetValue(objectName, out pool))
        {
            pool = new List<GameObject>();
            pooledObjects.Add(objectName, pool);
        }

        return pool;
    }

    private bool IsHandedOutThisFrame(GameObject pooledObject)
    {
        int frame;
        return handOutFrames.TryGetValue(pooledObject, out frame) && frame == Time.frameCount;
    }

    private void MarkHandedOut(GameObject pooledObject)
    {
        handOutFrames[pooledObject] = Time.frameCount;
    }
}

/*
 * A last-in, first-out pool of prefab instances. getObject reuses the most recently returned
 * object or instantiates a new one with a numbered name suffix, and returnObject deactivates
 * objects back into the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectCache {

    private GlobalGameOptions gameOptions;

    private List<GameObject> cache = new List<GameObject>(100);
    public GameObject prefab;

    private int globalIndex = 0;

    public ObjectCache(GameObject prefab) {
        this.prefab = prefab;
    }

    public GameObject getObject() {
        if (cache.Count == 0) {
            GameObject created = (GameObject)GameObject.Instantiate(prefab);
            created.name += "_" + (++globalIndex);

            // New and reused objects both receive OnReuseObject, so one handler can prepare either
            // kind.
            created.SendMessage("OnReuseObject", this, SendMessageOptions.DontRequireReceiver);
            return created;
        }

        GameObject reused = cache[cache.Count - 1];
        cache.RemoveAt(cache.Count - 1);

        reused.SetActive(true);
        reused.SendMessage("OnReuseObject", this, SendMessageOptions.DontRequireReceiver);
        return reused;
    }

    public void returnObject(GameObject obj) {
        // OnReturnObject is sent before SetActive(false), while the object is still active.
        obj.SendMessage("OnReturnObject", this, SendMessageOptions.DontRequireReceiver);
        obj.SetActive(false);

        cache.Add(obj);
    }
}

/*
 * Holds a snapshot of a transform's local position, scale and rotation so they can be written back
 * to the same or another transform. Because the values are local, the result depends on the parent
 * at restore time.
 */
using UnityEngine;

public class StoredTransform
{
    public Vector3 pos;
    public Vector3 scale;
    public Quaternion rot;

    public StoredTransform() {
    }

    public StoredTransform(GameObject o) {
        store(o);
    }
    public StoredTransform(Transform t) {
        store(t);
    }

    public void store(Transform t) {
        pos = t.localPosition;
        scale = t.localScale;
        rot = t.localRotation;
    }

    public void store(GameObject o) {
        store(o.transform);
    }

    public void restore(Transform t) {
        t.localPosition = pos;
        t.localScale = scale;
        t.localRotation = rot;
    }

    public void restore(GameObject o) {
        restore(o.transform);
    }

}

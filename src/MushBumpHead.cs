/*
 * Forwards Valnerel contacts on the head to the MushBump on the parent object, found once in
 * Start; contacts are dropped if there is none.
 */
using UnityEngine;

[RequireComponent(typeof(DetectValnerel))]
public class MushBumpHead : MonoBehaviour
{
    private MushBump parentScript;

    void Start()
    {
        parentScript = base.transform.parent.gameObject.GetComponent<MushBump>();
    }

    #region Collision
    public void collisionWithValnerelObject(GameObject valnerel)
    {
        if (parentScript != null)
        {
            parentScript.collisionWithValnerelObject(valnerel);
        }
    }
    #endregion
}

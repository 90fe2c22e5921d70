/*
 * Makes its SpriteRenderer fully transparent in Start, if it has one, and destroys its whole
 * object at the end of that frame, so it is never visibly drawn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ValnerelGhostPosition : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        StartCoroutine(destroyLater());
        SpriteRenderer rend = GetComponent<SpriteRenderer>();
        if (rend)
        {
            rend.color = new Color(0, 0, 0, 0);
        }
        
    }

    private IEnumerator destroyLater()
    {
        yield return new WaitForEndOfFrame();
        Destroy(this.gameObject);
    }
}

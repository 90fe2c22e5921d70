/*
 * Each physics step sets the Animator's closeness to 0.5, and clicking the object fires its shot
 * trigger.
 */
using UnityEngine;

public class WitchTestScript : MonoBehaviour
{
    private float t;

    // Use this for initialization
    void Start()
    {
    }

    void FixedUpdate()
    {
        var animator = GetComponent<Animator>();
        animator.SetFloat("closeness", 0.5f);
    }

    /// <summary>
    /// Unity calls this only for clicks that hit this object's collider.
    /// </summary>
    void OnMouseDown()
    {
        var animator = GetComponent<Animator>();
        animator.SetTrigger("shot");
    }
}

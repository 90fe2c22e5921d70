using UnityEngine;

/*
* KillOnTouch, kills Valnerel at once or takes one life on each collision
 * Behavior is specified by public members
*/
 
public class KillOnTouch : MonoBehaviour 
{
    public bool killNow = true;

    /// <summary>
    /// No null check: the colliding object must carry a ValnerelController.
    /// </summary>
    private void collisionWithValnerelObject(GameObject valnerel)
    {
        ValnerelController valnerelController = valnerel.GetComponent<ValnerelController>();

        if (this.killNow)
        {
            valnerelController.life = 0;
        }
        else
        {
            // Lives can go below zero if several hits land before the life value is acted on.
            --valnerelController.life;
        }
    }
}

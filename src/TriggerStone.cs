/*
 * When this stone hits an object named VeryBadGround, every MushroomSizer under SimpleKillerGroup
 * gets a suspendTime equal to its horizontal distance divided by 1500, then has its Valnerel
 * collision triggered with null. For example, a mushroom 750 units away gets 0.5.
 */
using UnityEngine;

public class TriggerStone : MonoBehaviour {

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.name == "VeryBadGround")
        {

            GameObject group = GameObject.Find("SimpleKillerGroup");
            var sizers = group.GetComponentsInChildren<MushroomSizer>();
            foreach (var sizer in sizers)
            {
                float distance = Mathf.Abs(this.transform.position.x - sizer.transform.position.x);
                sizer.suspendTime = distance/1500f;
                sizer.collisionWithValnerelObject(null);
            }
        }
    }
}

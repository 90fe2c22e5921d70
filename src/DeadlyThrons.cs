using UnityEngine;

[RequireComponent (typeof (DetectValnerel))]
public class DeadlyThrons : MonoBehaviour
{
	public bool killNow = true;
	/// <summary>
	/// The ValnerelController is assumed to exist on the touching object. killNow sets life to 0, and
	/// otherwise one life is taken per contact.
	/// </summary>
	public void collisionWithValnerelObject( GameObject valnerel ){
		ValnerelController ctrl = valnerel.GetComponent<ValnerelController>();

		if( killNow )
			ctrl.life = 0;
		else
			ctrl.life--;
	}
}

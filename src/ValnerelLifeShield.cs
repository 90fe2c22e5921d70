/*
 * Keeps a shield on the main character at its circle collider's offset, updated every LateUpdate.
 * When the controller's life differs from the value last seen, it fires the Destroy trigger if
 * that earlier value was below 100, then remembers the new value.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class ValnerelLifeShield : MonoBehaviour {
	
	private GameObject valnerel;
	private Vector2 posOffset;
	private ValnerelController valnerelController;
	private float lastLife;
	private Animator animator;
	
	// Use this for initialization
	void Start () 
	{
		valnerel = GlobalGameOptions.getGlobalGameOptions().MainCharacter;
		CircleCollider2D collider = valnerel.GetComponent<CircleCollider2D>();
		posOffset = collider.offset;
		valnerelController = valnerel.GetComponent<ValnerelController>();
		lastLife = valnerelController.life;
		
		animator = GetComponent<Animator>();
	}
	
	void LateUpdate () 
	{
		if(lastLife != valnerelController.life) {
			if(lastLife < 100) {
				animator.SetTrigger("Destroy");
			}
			lastLife = valnerelController.life;
		}
		
		transform.position = valnerel.transform.position + (Vector3)posOffset;
	}
}

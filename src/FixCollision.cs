/*
 * At scene start, gives each non-static collider object that has neither a Rigidbody2D nor a
 * Ferr2DT_PathTerrain a kinematic Rigidbody2D. It then adds a CollisionMagic component to each
 * non-static path terrain that lacks one.
 */
using UnityEngine;

public class FixCollision : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
		Collider2D[] colliders = FindObjectsOfType<Collider2D>();
		
		for(int i=0;i<colliders.Length;i++)
		{
			if(colliders[i].gameObject.GetComponent<Rigidbody2D>() == null)
			{
				if(colliders[i].gameObject.GetComponent<Ferr2DT_PathTerrain>() == null)
				{
					if(!colliders[i].gameObject.isStatic)
					{
						Debug.LogWarning("Add RigidBody2D to \"" + colliders[i].gameObject.name + "\"");
						Rigidbody2D rb = colliders[i].gameObject.AddComponent<Rigidbody2D>();
						// The body is kinematic, so scripts move it and gravity and forces do not.
						rb.isKinematic = true;
					}
				}
			}
		}
		
		Ferr2DT_PathTerrain[] pathTerrains = FindObjectsOfType<Ferr2DT_PathTerrain>();
		foreach(Ferr2DT_PathTerrain terrain in pathTerrains)
		{
			if(terrain.gameObject.isStatic)
				continue;
			
			if(terrain.gameObject.GetComponent<CollisionMagic>() == null)
			{
				// The added CollisionMagic checks in its own Start for a Renderer and a collider
				// and disables itself if either is missing.
				CollisionMagic cm = terrain.gameObject.AddComponent<CollisionMagic>();
				if(cm != null)
				{
					Debug.LogWarning("Add CollisionMagic to \"" + terrain.gameObject.name + "\"");
				}
			}
		}
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

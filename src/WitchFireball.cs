/*
 * Flies in a straight line at shotAngle degrees and shotSpeed units per second, and is destroyed
 * once it leaves the camera view widened by 300 units, unless ignoreScreenRect is set. Hitting an
 * object tagged MagicWay, or a character hit through collisionWithValnerelObject, switches it to
 * Exploding. That stops the particle emission, spawns an explosion aimed along its last movement
 * and applies the effect. After just over two seconds in Exploding, Done destroys the object. The
 * death and level-finish broadcasts take the same path without the explosion.
 */
using UnityEngine;

[RequireComponent (typeof (CircleCollider2D))]
public class WitchFireball : MonoBehaviour {
	
	public GameObject explosionPrefab;
	[Range (0,100)]
	public int damage = 1;
	
	public bool killPath = false;
	public bool ignoreScreenRect = false;
	
	public bool hitValnerel = true;
	public bool hitPath = true;
	
	public float shotAngle = 0.0f;
	public float shotSpeed = 0.0f;
	
	public bool valnerelMagnetXAxis = false;
	
	public GameObject listener { get; set; }
	
	private enum State
	{
		Flying = 0, 
		Exploding,
		Done
	}
	
	CircleCollider2D colliderCmp;
	
	float particleEmissionRate = 0.0f;
	float time = 0.0f;
	float stateTime = 0.0f;
	State state = State.Flying;
	
	Vector2 lastPos = new Vector2();
	Vector2 lastDir = new Vector2();

	void Awake() {
		colliderCmp = GetComponent<CircleCollider2D>();
	}

	// Use this for initialization
	void Start () {
	}
	
	/// <summary>
	/// Done destroys the object on entry.
	/// </summary>
	void setState(State s) {
		if(s == State.Exploding) {
			disableParticles();
		}
		else if(s == State.Done) {
			GameObject.Destroy(gameObject);
		}
	
		state = s;
		stateTime = time;
	}

	// Update is called once per frame
	void Update () {
		float dt = TimeEx.GameDeltaTime;
		
		if(state == State.Flying) {
			
			float x = Mathf.Cos(shotAngle * Mathf.Deg2Rad) * shotSpeed * dt;
			float y = Mathf.Sin(shotAngle * Mathf.Deg2Rad) * shotSpeed * dt;
			
			transform.position = new Vector3(transform.position.x + x, transform.position.y + y, transform.position.z);
			
			Rect r = getCameraWorldRect(300.0f);
			
			if (transform.position.x < r.x || transform.position.y < r.y || transform.position.x > r.x + r.width || transform.position.y > r.y + r.height) {
				if(!ignoreScreenRect) {
					Destroy(gameObject);
				}
			}
			
			// Per-frame displacement; spawnExplosion uses its direction to bias the debris.
			lastDir = (Vector2)transform.position - lastPos;
			lastPos = transform.position;
			
		}
		else if(state == State.Exploding) {
			if(time - stateTime > 2.0f) {
				setState(State.Done);
			}
		}
		
		time += dt;
	}
	
	/// <summary>
	/// The extension is added to the half height, then again after scaling by aspect. Size 300,
	/// aspect 2 and extension 300 give a half height of 600 and a half width of 1500.
	/// </summary>
	Rect getCameraWorldRect(float extend) {
		Camera cam = Camera.main;
		
		float halfHeight = cam.orthographicSize + extend;
		float halfWidth = cam.aspect * halfHeight + extend;
		
		return new Rect(cam.transform.position.x - halfWidth, cam.transform.position.y - halfHeight, halfWidth * 2, halfHeight * 2);
	}
	
	/// <summary>
	/// Only while Flying, so contacts during the explosion do nothing.
	/// </summary>
	void collisionWithValnerelObject(GameObject valnerel) {
		if(state == State.Flying && hitValnerel) {			
			handleHitValnerel(valnerel);
		}
	}
	
	void OnTriggerEnter2D(Collider2D other) {
		if(state == State.Flying && other != null && other.gameObject != null && other.gameObject.CompareTag("MagicWay") && hitPath) {
			 handleHitPath(other.gameObject);
		}
	}

	void OnCollisionEnter2D(Collision2D other) {	
		if(state == State.Flying && other != null && other.gameObject != null && other.gameObject.CompareTag("MagicWay") && hitPath) {
			 handleHitPath(other.gameObject);
		}
	}	

	void OnGlobalValnerelDied() {
		destroyWithoutSideeffects();
	}

	void OnGlobalValnerelFinishedLevel () {
		destroyWithoutSideeffects();
	}
	
	void disableParticles() {
		ParticleSystem[] ps = GetComponentsInChildren<ParticleSystem>();
		
		foreach(ParticleSystem system in ps) {
			system.enableEmission = false;
		}
	}

	/// <summary>
	/// Enters Exploding without an explosion or damage, so it stops emitting and is removed after
	/// two seconds.
	/// </summary>
	void destroyWithoutSideeffects() {
		setState(State.Exploding);
	}
	
	void spawnExplosion() {
		if(!explosionPrefab) {
			return;
		}
		
		GameObject explo = Instantiate(explosionPrefab, transform.position, Quaternion.identity) as GameObject;
		GameObject coreObj = UtilEngine.searchChild(explo, "core");
		
		if(!coreObj) {
			return;
		}
		
		ParticleSystem p = coreObj.GetComponent<ParticleSystem>();
		
		if(!p) {
			return;
		}
		
		// The velocity ranges are shifted along the last direction. A direction of (1,0) gives an
		// x range of -100 to 400 and a y range of -200 to 200. A projectile that never moved has a
		// zero direction and a symmetric spread.
		Vector2 dir = lastDir.normalized;
		
		var velModule = p.velocityOverLifetime;
		velModule.y = new ParticleSystem.MinMaxCurve()
		{
			mode = ParticleSystemCurveMode.TwoConstants,		    
    		constantMin = -200.0f + dir.y * 100,
		    constantMax = 200.0f + dir.y * 200,
		};
		
		velModule.x = new ParticleSystem.MinMaxCurve()
		{
			mode = ParticleSystemCurveMode.TwoConstants,		    
    		constantMin = -200.0f + dir.x * 100,
		    constantMax = 200.0f + dir.x * 200,
		};
	}
	
	void handleHitPath(GameObject path) {
		setState(State.Exploding);
		spawnExplosion();
					
		GameObject wandObj = GameObject.Find("MagicWand");
		
		if(wandObj != null) { 
		
			MagicWand wand = wandObj.GetComponent<MagicWand>();
			
			if(wand != null) {
				wand.onMagicPathHitByProjectile(gameObject);
				
				// The line is destroyed only for projectiles marked killPath; the wand is notified
				// either way.
				if(killPath) {
					wand.destroyLineWithElement(path);
				}
			}
		}
	}
	
	public void handleHitValnerel(GameObject valnerel) {
		setState(State.Exploding);
		spawnExplosion();
		
		// kill Valnerel!
		ValnerelController c = valnerel.GetComponent<ValnerelController>();
		
		// Subtracts damage, which WitchAi sets to 0 when its damage is disabled.
		c.life -= damage;
		if(listener)
		{
			listener.SendMessage("onWitchFireballHitValnerel", SendMessageOptions.DontRequireReceiver );
		}
	}
}

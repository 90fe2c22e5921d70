using UnityEngine;

/// <summary>
/// A fairy that, once hit by a valnerel object, is pushed away and then homes in on the witch until it
/// hits her.
/// </summary>
public class BossFairy : MonoBehaviour
{
	private enum InternState {
		None,
		Collected,
		DirectAttack
	}
	
	private InternState state;

	private float time = 0.0f;
	private float stateTime = 0.0f;
	
	public GameObject prefabCollect;
	public GameObject collectSound;
	public GameObject hitPrefab;
	public GameObject hitSound;
	
	public float initCollectPower = 30.0f;
	
	// Dir Norys collition, curve Down
	private Vector2 collectDirection;
	// Time of valnerelObject collition, curve down
	public float coolDownCollectTime = 1.0f;
	// Current speed
	private float collectPower;
	
	// Time of valnerelObject collition, curve up
	public float attackUpTime = 1.0f;
	// Max speed
	public float finalAttackPower = 10.0f;
	// Time of valnerelObject collition
	private float collectTime;
	// Current speed of Attacking Witch
	private float attackPower;
	
	
	private WitchAi witch;
	
	void Start () {
		witch = GameObject.Find ("Witch").GetComponent<WitchAi>();
		// Registers the fairy with the valnerel wait mechanism.
		gameObject.AddComponent<WaitForValnerelElement>();
	}
	
	void Update () {
		float dt = TimeEx.GameDeltaTime;
		
		if (state == InternState.Collected) {
			// The push fades from initCollectPower to zero over coolDownCollectTime, e.g. 30 at
			// the start and 0 after one second.
			float t = Mathf.Clamp01((time - stateTime) / coolDownCollectTime);
			float coolDown = Interpolate.EaseInCirc(0.0f, 1.0f, t, 1.0f);
			collectPower = initCollectPower * (1.0f - coolDown);
			
			transform.position += (Vector3)(collectDirection * collectPower);
			
			if (t >= 1) {
				SetState(InternState.DirectAttack);
			}
			// Homing runs already during the push, so the fairy curves toward the witch instead of
			// stopping first.
			UpdateAttackMove();
			
		} else if (state == InternState.DirectAttack) {
			UpdateAttackMove();
		}
		
		time += dt;
		
	}
	
	private void UpdateAttackMove() {
		
		Vector2 dir = (witch.transform.position - transform.position);
		float sqrDistance = dir.sqrMagnitude;
		// Hit radius is 20 units, compared squared to avoid a square root.
		if (sqrDistance < 20*20) {
			HitWitch();
			return;
		}
		dir = dir.normalized;
		
		
		// Homing speed ramps from zero at collect time to finalAttackPower after attackUpTime.
		float t = Mathf.Clamp01((time - collectTime) / attackUpTime);
		float speedUp = Interpolate.EaseInCirc(0.0f, 1.0f, t, 1.0f);
		attackPower = finalAttackPower * speedUp;
		
		transform.position += (Vector3)(dir * attackPower);
	}
	
	private void HitWitch() {
		BossWitch bossWitch = witch.GetComponent<BossWitch>();
		bossWitch.OnHitWitch();
		
		if (hitSound) {
			GameObject.Instantiate(hitSound);
		}
		if (hitPrefab) {
			GameObject.Instantiate(hitPrefab, transform.position, Quaternion.identity);
		}
		
		GameObject.Destroy(gameObject);
		
	}
	
	private void SetState(InternState s, bool forceSet = false) {
		// Repeated collisions while already collected do not restart the push or replay effects.
		if (state == s && !forceSet) {
			return;
		}
		
		if (s == InternState.Collected) {
			PathWalker walk = GetComponent<PathWalker>();
			if (walk) {
				walk.enabled = false;
			}
			collectPower = initCollectPower;
			collectTime = time;
			
			if (collectSound) {
				GameObject.Instantiate(collectSound);
			}
			if (prefabCollect) {
				GameObject.Instantiate(prefabCollect, transform.position, Quaternion.identity);
			}
		}
		
		
		state = s;
		stateTime = time;
	}

	public void collisionWithValnerelObject(GameObject valnerel) {

		SetState(InternState.Collected);
		
		// Pushes away from the valnerel's position moved by half its collider offset.
		collectDirection = (Vector2)transform.position - ((Vector2)valnerel.transform.position + valnerel.GetComponent<Collider2D>().offset * 0.5f);
		collectDirection = collectDirection.normalized;
		
		// stop any other collitions
		GetComponent<Collider2D>().enabled = false;
	}
}

using UnityEngine;

public class BasePowerUp : MonoBehaviour
{
	public float activeDuration;
	public float initDuration = 0.0f;
	public float exitDuration = 0.0f;
	
	public GameObject collectSoundEffect;
	public GameObject vaniashSoundEffect;
	public GameObject collectAnimationPrefab;

	public Sprite guiIcon;
	
	/// <summary>
	/// Seconds left in the whole effect; it counts down from fullDuration and is clamped at zero,
	/// so getElapsed never exceeds fullDuration.
	/// </summary>
	float restTime;
	int updateCount = 0;
	float fullDuration;
	
	public void Start()
	{
		// The effect runs three phases back to back: init, active, then exit.
		fullDuration = initDuration + activeDuration + exitDuration;
		
		restTime = fullDuration;
	}
	
	public virtual void performVisit(IPowerUpVisitor visitor)
	{
		Debug.LogError("Missing BasePowerUp-Visitor-Implementation!");
	}
	
	public void updateEffect(float _dt)
	{
		restTime -= _dt;
		if(restTime < 0){
			restTime = 0;
		}
		
		// Counts updateEffect calls, so isFirst stays true only until the second call.
		updateCount++;
	}
	
	public float getProgress()
	{
		return 1f - restTime/fullDuration;
	}
	
	public bool isDone()
	{
		return restTime <= 0;
	}
	
	public bool isFirst()
	{
		return updateCount < 2;
	}
	
	public float getDuration()
	{
		return fullDuration;
	}
	
	public float getElapsed()
	{
		return fullDuration - restTime;
	}
	
	public float getRestTime()
	{
		return restTime;
	}
	
	public enum EffectPhase
	{
		Initing,
		Within,
		Exiting
	}
	
	public struct PhaseData
	{
		public EffectPhase phase;
		public float duration;
		public float elapsed;
	}
	
	public void getPhaseData(out PhaseData pd)
	{
		pd = new PhaseData();
		
		float elapsed = getElapsed();

		// The init test runs first, so Initing wins if the init and exit windows overlap. With
		// init 1, active 3 and exit 2 (6 in all), 5.5 seconds elapsed leaves restTime 0.5, which
		// is under 2, so the phase is Exiting with 1.5 of 2 elapsed.
		if(elapsed < initDuration)
		{
			pd.duration = initDuration;
			pd.elapsed = elapsed;
			pd.phase = EffectPhase.Initing;
		}
		else if(restTime < exitDuration)
		{
			pd.duration = exitDuration;
			pd.elapsed = exitDuration - restTime;
			
			
			pd.phase = EffectPhase.Exiting;
		}
		else
		{
			pd.duration = activeDuration;
			pd.elapsed = elapsed - initDuration;
			
			
			pd.phase = EffectPhase.Within;
		}
	}
	
	public EffectPhase getPhase()
	{
		if(getElapsed() < initDuration)
		{
			return EffectPhase.Initing;
		}
		else if(restTime < exitDuration)
		{
			
			return EffectPhase.Exiting;
		}
		else
		{
			
			return EffectPhase.Within;
		}
	}
	
	
	
	public void collisionWithValnerelObject(GameObject valnerel)
	{		
		collect();
	}

	private void collect()
	{
		// If no controller takes the effect, the pickup stays in the scene with its collider still
		// on.
		if(!applyToValnerel())
		{
			return;
		}
		
		if(collectSoundEffect != null)
		{
			Instantiate(collectSoundEffect);
		}
		if(collectAnimationPrefab != null)
		{
			Instantiate(collectAnimationPrefab, transform.position, Quaternion.identity);
		}

		// With an Animator, the object is not destroyed here; that waits for a later
		// collectAnimationFinished call.
		Animator animator = GetComponent<Animator>();
		if(animator != null)
		{
			animator.SetTrigger("collect");
		}
		else
		{
			collectAnimationFinished();
		}

		// A disabled collider gets no further collision callbacks, so the object can't be
		// collected again while its animation plays.
		BoxCollider2D boxCollider = GetComponent<BoxCollider2D>();
		if(boxCollider != null)
		{
			boxCollider.enabled = false;
		}
	}
	
	
	
	public bool applyToValnerel()
	{
		GameObject mainCharacter = GlobalGameOptions.getGlobalGameOptions().MainCharacter;
		ValnerelController valnerelToCollectWith = mainCharacter.GetComponent<ValnerelController>();
		
		if(valnerelToCollectWith != null)
		{
			valnerelToCollectWith.addEffect(this);
			return true;
		}
		
		return false;
	}
	
	public void collectAnimationFinished()
	{
		Destroy(this.gameObject);
	}
}

/*
 * Base for a tutorial section that keeps its TutorialControl, start time and state; init sets it
 * Active, subclasses override the empty event hooks, and finish sets it Done.
 */
using UnityEngine;

abstract class TutorialSection {

	public readonly TutorialControl context;
    
	public TutorialSectionState state{get;set;}
	public float startTime;

	public TutorialSection(TutorialControl context) {
		this.context = context;
	}
	
	public void init(float time)
	{
		startTime = time;
		state = TutorialSectionState.Active;	
	}
	
	public virtual void start() {}
	public virtual void update(float time) {}
	public virtual void finish() { state = TutorialSectionState.Done; }
	public virtual void onMagicEnd(MagicLine line) {}
	public virtual void onMagicPathHitByProjectile(GameObject projectile) {}
	public virtual void onTutorialElementStateChange(TutorialElement element) {}
	public virtual void onWitchFireballHitValnerel() {}
	public virtual void onFireballShot() {}
	public virtual void onTryOvertakeValnerel() {}
	/// <summary>
	/// Aborting falls through to finish, so an aborted section also ends Done unless a subclass
	/// overrides either method.
	/// </summary>
	public virtual void abort() { finish(); }
}

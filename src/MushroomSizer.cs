/*
 * Grows or shrinks a mushroom's trunk along y to endSize when a Valnerel object touches it or a
 * TriggerActivate event arrives, keeping the child head attached to the trunk top. It runs once
 * through Init, an optional SuspendBeforeResize, Resizing and Finished. Eased progress is measured
 * on fixed time, while the suspend delay uses its own game-time clock. A trigger sound can play
 * after a delay, and the editor gizmo previews the final size.
 */
using UnityEngine;

public class MushroomSizer : MonoBehaviour
{
	#region Fields
	public enum ResizeState
	{
		Init,
		SuspendBeforeResize,
		Resizing,
		Finished
	}
	#endregion

    // start
    public enum StartSize
    {
        Big,
        Small
    }
    public StartSize startType = StartSize.Big;

    //animation
	[RangeAttribute(0.01f, 50.0f)]
	public float resizeDuration = 0.1f;
	[RangeAttribute(0.0f, 10.0f)]
	public float endSize = 1.0f;
	public Interpolate.EaseType easeFunction = Interpolate.EaseType.EaseInOutElastic;

	public GameObject triggerSound;
    public float triggerSoundWait = 0;
    public float triggerSoundPitch = 1.0f;
	/// <summary>
	/// Trunk y scale at the start of the resize; SetSizeScale may set it beforehand, and
	/// startResizing reads it back from the trunk.
	/// </summary>
	private float startYScale = 1.0f;

	// suspend
	public float suspendTime = 0.0f;
	ResizeState state = ResizeState.Init;
	float stateTime = 0.0f;
	float time = 0.0f;

	#region Variables
	private float transformStart = 0.0f;
	private GameObject head;
	private GameObject trunk;
	/// <summary>
	/// Offset from the trunk top to the head's position, kept constant while the trunk scales.
	/// </summary>
	private Vector2 trunkToHeadDist;
	private Interpolate.Function easeFunctionPtr;
	#endregion

	void Start(){
		trunk = UtilEngine.findChild(this.gameObject,"trunk");
        head = UtilEngine.findChild(this.gameObject, "head");

		// Without a trunk the object is deactivated, so Update never runs with missing children.
		if (trunk == null){
			gameObject.SetActive(false);
		}
		else{
			startYScale = trunk.transform.localScale.y;
			easeFunctionPtr = Interpolate.Ease(easeFunction);
		}
	}

    public float GetSizeScale()
    {
        return startYScale;
    }

	#region PreInit
	/// <summary>
	/// Records the head offset from the trunk top, which SetSizeScale needs; trunk and head must
	/// already have been found in Start.
	/// </summary>
	public void PreInit()
	{
        Vector2 trunkTop = getPositionOnSprite(trunk, new Vector2(0.5f, 1.0f));
        Vector2 headBottom = head.transform.position;
        trunkToHeadDist = trunkTop - headBottom;
    }
	#endregion

    public void SetSizeScale(float scaleY)
    {
        // Size can only be preset before resizing begins; later calls are ignored.
        if (state == ResizeState.Resizing || state == ResizeState.Finished)
        {
            return;
        }

        startYScale = scaleY;
        trunk.transform.localScale = new Vector3(trunk.transform.localScale.x, scaleY, trunk.transform.localScale.z);
        Vector2 trunkTop = getPositionOnSprite(trunk, new Vector2(0.5f, 1.0f));
        head.transform.position = trunkTop - trunkToHeadDist;
    }


    #region Update & State

    void Update()
    {
        float dt = TimeEx.GameDeltaTime;

        if (state == ResizeState.Resizing){
			updateResizing();
		}
		else if (state == ResizeState.SuspendBeforeResize && (time - stateTime) > suspendTime )
		{
			startResizing ();
		}

		time += dt;
	}

	private void startResizing()
	{
		// A first call with a positive suspendTime only arms the delay; Update calls back here
		// once more than suspendTime seconds of game time have passed.
		if (state == ResizeState.Init && suspendTime > 0.0f) {
			state = ResizeState.SuspendBeforeResize;
			stateTime = time;
		} else if (state == ResizeState.SuspendBeforeResize ||
			(state == ResizeState.Init && suspendTime == 0.0f)) {
			state = ResizeState.Resizing;			
			transformStart = Time.fixedTime;

			// Re-reads scale and head offset at this moment, so any preset size becomes the
			// starting point.
			startYScale = trunk.transform.localScale.y;
	
			Vector2 trunkTop = getPositionOnSprite(trunk, new Vector2(0.5f, 1.0f));
			Vector2 headBottom = head.transform.position;
			trunkToHeadDist = trunkTop - headBottom;

            if (triggerSound != null)
            {
                StartCoroutine(playSoundDeferred());
            }
        }
	}

    System.Collections.IEnumerator playSoundDeferred()
    {
        yield return new WaitForSeconds(triggerSoundWait);
        GameObject sfx = Instantiate(triggerSound);
        AudioSource sfxShot = sfx.GetComponent<AudioSource>();
        sfxShot.pitch = triggerSoundPitch;
        // Clearing the prefab makes the sound play at most once.
        triggerSound = null;
    }

    private void updateResizing()
	{
		float elapsed = Time.fixedTime - transformStart;
		float progress = Mathf.Clamp01(elapsed/resizeDuration);

        float scaleY = 1.0f;
        // The eased value is scaled by the gap in either direction; for example start 0.5, end 1.5
        // and an eased value of 0.5 give 1.0.
        if (endSize > startYScale)
        {
            float delta = endSize - startYScale;
            scaleY = startYScale + easeFunctionPtr(0.0f, 1.0f, progress, 1.0f) * delta;
        } else
        {
            float delta = startYScale - endSize;
            scaleY = startYScale - easeFunctionPtr(0.0f, 1.0f, progress, 1.0f) * delta;
        }

        trunk.transform.localScale = new Vector3(trunk.transform.localScale.x,scaleY, trunk.transform.localScale.z);

        Vector2 trunkTop = getPositionOnSprite(trunk, new Vector2(0.5f, 1.0f));
        head.transform.position = trunkTop - trunkToHeadDist;
        
        // Finished is terminal, so no later contact or trigger restarts the resize.
        if ( progress >= 1.0f )
        {
            endResizing();
        }
    }
	#endregion
	#region Conceptual Draw
	public void OnDrawGizmosSelected() 
	{
 		GameObject cTrunk = UtilEngine.findChild(this.gameObject, "trunk");
		if(cTrunk == null)
			return;
        GameObject cHead = UtilEngine.findChild(this.gameObject, "head");
		if(cHead == null)
			return;
        
        // The gizmo temporarily sets the trunk to endSize and moves the head to match for drawing,
        // then restores both transforms so the scene is unchanged.
        StoredTransform storedTrunkTransform = new StoredTransform(cTrunk); 
		StoredTransform storedHeadTransform = new StoredTransform(cHead); 

		Vector2 trunkTop = getPositionOnSprite(cTrunk, new Vector2(0.5f, 1.0f));
		Vector2 headBottom = cHead.transform.position;

		Color cc = Color.red;
		cc.a = 0.5f;

		cTrunk.transform.localScale = new Vector3(cTrunk.transform.localScale.x,endSize, cTrunk.transform.localScale.z);
		Vector2 trunkTop2 = getPositionOnSprite(cTrunk, new Vector2(0.5f, 1.0f));

		UtilDraw.gizmosDrawSpriteTextureBounds(cTrunk, cc);
		cHead.transform.position = trunkTop2 - (trunkTop-headBottom);
        UtilDraw.gizmosDrawSpriteTextureBounds(cHead, cc);

		storedTrunkTransform.restore (cTrunk);
		storedHeadTransform.restore (cHead);
    }
	
	/// <summary>
	/// Maps a sprite-relative reference point through UtilEngine into local space, then into world
	/// space with the object's local-to-world matrix.
	/// </summary>
	Vector2 getPositionOnSprite( GameObject sprGo, Vector2 refPos ) {

		// static calc
		Vector2 position = new Vector2(0,0);
		SpriteRenderer spr = sprGo.GetComponent<SpriteRenderer>();
		if( spr.sprite.packed == true ) {
			Vector2 localPosition = UtilEngine.getPositionOnSpriteLocal( spr, refPos);
			position = spr.gameObject.transform.localToWorldMatrix.MultiplyPoint((Vector3)localPosition);
		} else {
            Vector2 localPosition = UtilEngine.getPositionOnSpriteLocal(spr, refPos);
            position = spr.gameObject.transform.localToWorldMatrix.MultiplyPoint((Vector3)localPosition);
        }
		return position;
        
	}	
	#endregion

    #region Collision
    private void endResizing()
	{
		state = ResizeState.Finished;
	}


    public void collisionWithValnerelObject(GameObject valnerel)
    {
		internCollisionWithValnerel (valnerel);
    }

    public void internCollisionWithValnerel(GameObject valnerel)
    {
		// Only the first contact in Init starts anything; contacts during suspend, during the
		// resize or after it are ignored.
		if (state == ResizeState.Init) {
			startResizing ();
		}
    }

	public void onGameTriggerEvent( GameTriggerEvent trigger ) {
		if(trigger.type == GameTriggerEvent.GameTrigger.TriggerActivate && state == ResizeState.Init)
			startResizing();
	}
    #endregion
}

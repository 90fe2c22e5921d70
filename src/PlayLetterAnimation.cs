/*
 * Loads a recorded animation from a file and plays it on this object. Load passes this object to
 * AnimationRecorder.Load as the resolver, so generateElement binds each recorded name to a target
 * here. FixedUpdate holds the recording at time 0 while suspendTime lasts. It then advances the
 * recording by the fixed step until Duration and can destroy the object afterwards.
 */
using UnityEngine;
using AnimRecorder;
using AnimRecorder.Elements;
using AnimRecorder.IO;

public class PlayLetterAnimation : MonoBehaviour, ResolveStructure
{
    public string path = "Assets/Resources/jump30.anim.binary";
    public Vector3 offset = new Vector3();
    public float suspendTime = 0.0f;

    public bool removeAfterAnimation = false;

    private AnimationRecorder animManager;
    private float time = 0;
    private ObserveTransform rootPotition;

	// Use this for initialization
	public void Start()
    {
        // The object's starting local position becomes the offset, which is handed to the root
        // element as OffsetPosition on every step.
        this.offset = this.gameObject.transform.localPosition;

        this.Load();
	}

	void Load()
	{
		if (this.gameObject == null) Debug.LogError("Nothing to Apply to!");

		using (FileLoader fileLoader = new FileLoader(this.path))
		{
			AnimationRecorder loaded = new AnimationRecorder();
			// Load calls generateElement for each recorded name, which also sets rootPotition; a refused
			// file throws, leaving animManager unset.
			loaded.Load(fileLoader, this);
			this.animManager = loaded;
		}
	}

	public void FixedUpdate()
	{
		if (this.animManager == null) return;

		// Set on every step, so changing offset at runtime moves the playback.
		this.rootPotition.OffsetPosition = this.offset;
		if (this.suspendTime > Time.fixedDeltaTime)
		{
			this.suspendTime -= Time.fixedDeltaTime;
			
			this.animManager.Apply(0);
		}
		else
		{
			// Time stops at Duration, so the last pose keeps being applied unless the object is
			// removed.
			if (this.time < this.animManager.Duration)
			{
				this.time += Time.fixedDeltaTime;
			}
			else if (this.removeAfterAnimation)
			{
                GameObject.Destroy(this.gameObject);
			}
			
			this.animManager.Apply (this.time);
		}
	}

	public IAnimateableElement generateElement (string name)
    {
        switch (name)
        {
            case "root":
                this.rootPotition = new ObserveTransform(this.gameObject.transform);
                this.rootPotition.ZeroPosition = true;

                return this.rootPotition;
			case "child_color":
				return new ObserveColor(new SpriteColorObserer(this.gameObject.GetComponentInChildren<SpriteRenderer>()));
		}

		// Unknown names get no element.
		return null;
	}
}

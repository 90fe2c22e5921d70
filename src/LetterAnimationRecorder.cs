/*
 * Records the transform and child sprite color of a source object into an animation file. Start
 * schedules the recording for the end of the first frame, when observers for "root" and
 * "child_color" are created. FixedUpdate then stores a frame whenever at least 1/fps seconds have
 * built up. Only the second StopRecord call saves the file and destroys this object.
 */
using UnityEngine;
using System.Collections;
using AnimRecorder;
using AnimRecorder.Elements;
using AnimRecorder.IO;

public class LetterAnimationRecorder : MonoBehaviour
{
    public string recordToPath = "Assets/Resources/test.anim.binary";
	public GameObject source;
	public int fps = 10;
    public bool recordingEnabled = true;

	/// <summary>
	/// Counts down on each StopRecord. At zero the file is written, and StartRecord refuses to
	/// start again.
	/// </summary>
	int stopsUntilSave = 2;
	AnimationRecorder animManager;
	bool recordingActive = false;
	float time = 0;
	float frameTime = 0;

	public void Start ()
	{
		StartRecord ();
	}

	void Init ()
	{
		this.animManager = new AnimationRecorder ();

		this.animManager.AddObserver ("root", new ObserveTransform (source.transform));
		
		this.animManager.AddObserver ("child_color", new ObserveColor (new SpriteColorObserer (source.GetComponentInChildren<SpriteRenderer> ())));
	}

	public void FixedUpdate()
	{
		if (this.recordingActive)
		{
			// An empty recorder first gets a frame at time 0, which gives the clip its starting
			// pose.
			if (this.animManager.IsEmpty)
				this.animManager.Record(0);
			
			if (this.frameTime >= (1.0f / fps))
			{
				// Example: at fps 10 with a 0.02 s fixed step, a frame with about 0.1 s elapsed is
				// stored roughly every fifth step.
				this.animManager.Record(this.frameTime);
				this.frameTime = 0;
			}
			
			this.time += Time.fixedDeltaTime;
			this.frameTime += Time.fixedDeltaTime;
		}
	}

    public void StartRecord()
    {
        if (!this.recordingEnabled) return;

		if (stopsUntilSave == 0)
			return;

        this.StartCoroutine(this.StartRecordAfterFirstFrame());
	}

	IEnumerator StartRecordAfterFirstFrame()
	{
		yield return new WaitForEndOfFrame();

		Init();

		this.frameTime = 0;
		this.recordingActive = true;
	}

	public void StopRecord ()
	{
        if (!this.recordingEnabled) return;

		this.recordingActive = false;
		--stopsUntilSave;

		if (stopsUntilSave == 0)
		{
			using (FileStorer fileStorer = new FileStorer(this.recordToPath))
			{
				this.animManager.Save(fileStorer);

				Debug.LogFormat("Stored in {0}", this.recordToPath);

                GameObject.Destroy(this.gameObject);
			}
		}
	}
}

/*
 * Drives the welding particle effects that trail a fairy while a magic line is drawn. MagicStart
 * stores the new line and raises a flag. The next Update spawns the head and tail particle objects
 * and hands the tail to that line. After that, each frame the head is snapped to the fairy, while
 * points fetched from the wand are queued and replayed one per frame to move the tail emitter
 * along the drawn path. Start writes the global flow speed into the tail prefab itself, so tail
 * instances spawned later carry that speed.
 */
using UnityEngine;
using System.Collections.Generic;

public class FairyAnim : MonoBehaviour
{
	public GameObject weldingParticlePrefab;
	public GameObject weldingTailParticlePrefab;
	
	public GameObject[] weldingSounds;
	
	private Animator anim;
	private GameObject animWeldingParticles;
	private GameObject animWeldingTailParticles;
	
	//status
	private bool started;
	private int lastSoundIndex;
	
	private MagicLine lastMagicLine;
	/// <summary>
	/// Set by MagicStart and consumed by the next Update, so the particle objects are spawned once
	/// per started line.
	/// </summary>
	private bool createNew;
	private int lastFollowdMagicLinepointIndex;
	
	private MagicWand wand;
	private List<Vector2> pendingTailParticlePoints = new List<Vector2>(100);

	// Use this for initialization
	void Start () {
		anim = GetComponent<Animator>();
		wand = FindObjectOfType<MagicWand>();
		
		GlobalGameOptions ggOptions = GlobalGameOptions.getGlobalGameOptions();

		ParticleSystem[] tailSystems = weldingTailParticlePrefab.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem ps in tailSystems)
		{
			initParticleFlowSpeed(ps, ggOptions.options.MagicFlowSpeed);
		}
	}

	
	private void initParticleFlowSpeed(ParticleSystem ps, float speed)
	{
		ParticleSystem.VelocityOverLifetimeModule vol = ps.velocityOverLifetime;
		// With TwoConstants and equal min and max, every particle gets exactly speed on x, with no
		// random spread.
		vol.x = new ParticleSystem.MinMaxCurve {
			mode = ParticleSystemCurveMode.TwoConstants,
			constantMin = speed,
			constantMax = speed
		};
	}


	// Update is called once per frame
	void Update ()
	{
		if (createNew)
		{
			animWeldingTailParticles = (GameObject)Instantiate(weldingTailParticlePrefab, transform.position, Quaternion.identity);
			animWeldingParticles = (GameObject)Instantiate(weldingParticlePrefab, transform.position, Quaternion.identity);
		
			// The magic line keeps its own reference to this tail object.
			lastMagicLine.weldingTailParticles = animWeldingTailParticles;
			createNew = false;
		}

		if (animWeldingTailParticles)
		{
			List<Vector2> points = wand.transferRecentPoints();
			pendingTailParticlePoints.AddRange(points);
		}

		if (animWeldingParticles) {
			CSTransform.SetValues(animWeldingParticles.transform, transform.position.x, transform.position.y);	
		}

		drawPendingParticles();
	}
	
	private void drawPendingParticles()
	{
		if (animWeldingTailParticles != null && pendingTailParticlePoints.Count > 0)
		{
			Vector2 point = pendingTailParticlePoints[0];
			// Only one queued point is consumed per frame, so if the wand delivers 3 points a
			// frame the backlog grows by 2 each frame and the tail lags behind.
			pendingTailParticlePoints.RemoveAt(0);
			CSTransform.SetValues(animWeldingTailParticles.transform, point.x, point.y);
			
		//draw red crosses for debug at particle insert positions:
			UtilDraw.drawCross(point, new Color(1,0,0), 3f,3f);
		}
	}
	
	void MagicStart(MagicLine newMagicLine)
	{
		if (anim) anim.SetTrigger("fade");
		
		lastMagicLine = newMagicLine;
		lastFollowdMagicLinepointIndex = 0;
		if (weldingParticlePrefab && weldingTailParticlePrefab && lastMagicLine)
		{
			createNew = true;
		}
	}

	void MagicStartWithDirection(Vector2 dir)
	{
		// Needs at least two sounds: index 1 is played when dir.y is above zero, index 0
		// otherwise, including a flat direction.
		if (weldingSounds != null && weldingSounds.Length > 1) {
			int i = 0;
			if (dir.y > 0) {
				i = 1;
			}
			Instantiate(weldingSounds[i]);
		}
	}

	void MagicEnd()
	{
		if (!animWeldingTailParticles)
		{
			return;
		}
		ParticleSystem ps = animWeldingParticles.GetComponent<ParticleSystem>();
		ps.Stop();
	}
}

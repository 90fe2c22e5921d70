/*
 * Darkens the scene as the character crosses a world x range. When its x reaches worldXBorder, the
 * overlay quad turns on, the music and background objects are swapped, and globalDarker appears.
 * Between the borders, the overlay material's alpha rises linearly while globalDarker shrinks. At
 * worldXBorderEnd, the overlay becomes opaque and globalDarker is hidden. The state moves once
 * from WaitForActivation through Darkening to Done.
 */
using UnityEngine;

public class CaveMainLightSwitch : MonoBehaviour {

	enum InternState {WaitForActivation, Darkening, Done}

	public GameObject darkPortalGroup;
	public Renderer lightOverlayRenderer;
	public CameraQuad lightOverlayQuad;
	
	public float worldXBorder;
	public float worldXBorderEnd;
	
	public GameObject globalDarker;
	public AudioClip newMusic;
	
	public GameObject[] swapBGOff;
	public GameObject[] swapBGOn;
	
	InternState internState = InternState.WaitForActivation;
	float startTime;
	float time;
	GlobalGameOptions gameOptions;
	
	
	// Use this for initialization
	void Start () {
		gameOptions = GlobalGameOptions.getGlobalGameOptions();
		
		// The scale is read before the object is deactivated, so Darkening can shrink it from its
		// authored size.
		startGlobalDarkerScale = globalDarker.transform.localScale.x;
		
		globalDarker.SetActive(false);
	}
	
	void setState(InternState s) {
		if(s == InternState.Darkening) {
			lightOverlayQuad.enabled = true;
			// Changing sharedMaterial affects every renderer that uses the same material, not just
			// this one.
			lightOverlayRenderer.sharedMaterial.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, 0.0f));
			globalDarker.SetActive(true);
			
			switchMusic();
			
			foreach(GameObject o in swapBGOff) {
				o.SetActive(false);
			}
			
			foreach(GameObject o in swapBGOn) {
				o.SetActive(true);
			}
		}
		else if(s == InternState.Done) {
			lightOverlayRenderer.sharedMaterial.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f));
			globalDarker.SetActive(false);

		}
		startTime = time;
		internState = s;
		
	}
	
	float startGlobalDarkerScale;
	
	// Update is called once per frame
	void Update () {
		float dt = TimeEx.GameDeltaTime;
		
		float valnerelX = CSTransform.GetX(gameOptions.MainCharacter.transform);
		
		if(internState == InternState.WaitForActivation) {
			if(valnerelX >= worldXBorder) {
				setState(InternState.Darkening);
			}
		}
		else if(internState == InternState.Darkening) {
			// If the character reaches the end border, the state moves to Done, which sets the
			// final opaque colour and hides globalDarker.
			if(valnerelX >= worldXBorderEnd) {
				setState(InternState.Done);
			}
			else {
				float width = (worldXBorderEnd-worldXBorder);
				// With borders at 1000 and 1500 and the character at 1250, intensity is 0.5: the
				// overlay is half opaque and globalDarker is at half its start scale.
				float intensity = Mathf.Clamp01((valnerelX-worldXBorder)/width);
				lightOverlayRenderer.sharedMaterial.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, intensity));
				
				CSTransform.SetScaleXY(globalDarker.transform, startGlobalDarkerScale*(1.0f-intensity));
			}
		}
		
		
		
		time += dt;
	}
	
	public void OnDrawGizmos() {
		// The gizmo is drawn only for a valid range. It is a red translucent strip from
		// worldXBorder to worldXBorderEnd.
		if(worldXBorderEnd > worldXBorder) {
			UtilDraw.gizmosDrawBoxFilled(worldXBorder, -10000, worldXBorderEnd-worldXBorder, 20000f, new Color(1.0f, 0.0f, 0.0f, 0.5f));
		}
	}
	
	
	
	void switchMusic() {
		// Nothing happens without a clip or without a MusicManager in the scene.
		if(!newMusic) {
			return;
		}
		MusicManager manager = GameObject.FindObjectOfType<MusicManager>();
		if(manager) {
			manager.setSwitchClip(newMusic, 2.0f);	
		}
	}
	
}

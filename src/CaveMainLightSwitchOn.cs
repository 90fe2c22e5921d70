/*
 * Undoes the cave darkening across a world x range. When the character's x reaches worldXBorder,
 * globalDarker appears and the background objects are swapped. Between the borders, the overlay
 * alpha falls from 1 to 0 while globalDarker grows back with an elastic ease. At worldXBorderEnd,
 * the overlay quad is disabled and globalDarker is hidden. The state moves once from
 * WaitForActivation through Lighting to Done.
 */
using UnityEngine;

public class CaveMainLightSwitchOn : MonoBehaviour {

	
	enum InternState {WaitForActivation, Lighting, Done}

	public GameObject darkPortalGroup;
	public Renderer lightOverlayRenderer;
	public CameraQuad lightOverlayQuad;
	
	public float worldXBorder;
	public float worldXBorderEnd;

	public GameObject globalDarker;
	
	public GameObject[] swapBGOff;
	public GameObject[] swapBGOn;
	
	InternState internState = InternState.WaitForActivation;
	float startTime;
	float time;
	GlobalGameOptions gameOptions;
	float startGlobalDarkerScale;

	// Use this for initialization
	void Start () {
		gameOptions = GlobalGameOptions.getGlobalGameOptions();
		
		// globalDarker keeps its active state at Start; Lighting is what activates it.
		startGlobalDarkerScale = globalDarker.transform.localScale.x;
	}
	
	void setState(InternState s) {
		if(s == InternState.Lighting) {
			globalDarker.SetActive(true);

			foreach(GameObject o in swapBGOff) {
				o.SetActive(false);
			}
			
			foreach(GameObject o in swapBGOn) {
				o.SetActive(true);
			}
		}
		else if(s == InternState.Done) {
			// Disabling the quad ends the overlay. Its material colour is left at the last alpha
			// set during Lighting.
			lightOverlayQuad.enabled = false;
			globalDarker.SetActive(false);
		}
		startTime = time;
		internState = s;
		
	}
	
	// Update is called once per frame
	void Update () {
		float dt = TimeEx.GameDeltaTime;
		
		float valnerelX = CSTransform.GetX(gameOptions.MainCharacter.transform);
		
		if(internState == InternState.WaitForActivation) {
			if(valnerelX >= worldXBorder) {
				setState(InternState.Lighting);
			}
		}
		else if(internState == InternState.Lighting) {
			if(valnerelX >= worldXBorderEnd) {
				setState(InternState.Done);
			}
			else {
				float width = (worldXBorderEnd-worldXBorder);
				// With borders at 1000 and 1500 and the character at 1125, intensity is 0.75. The
				// overlay alpha is then 0.75, and the darker is eased at 0.25 of the way toward
				// its start scale.
				float intensity = 1.0f-Mathf.Clamp01((valnerelX-worldXBorder)/width);
				lightOverlayRenderer.sharedMaterial.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, intensity));				
				
				// The darker grows back from 0 at the first border to its start scale at the end.
				CSTransform.SetScaleXY(globalDarker.transform, Interpolate2.ElasticEaseOut(0.0f, startGlobalDarkerScale, 1.0f-intensity));
			}
		}
		
		
		
		time += dt;
	}
	
	public void OnDrawGizmos() {
		if(worldXBorderEnd > worldXBorder) {
			UtilDraw.gizmosDrawBoxFilled(worldXBorder, -10000, worldXBorderEnd-worldXBorder, 20000f, new Color(1.0f, 0.0f, 0.0f, 0.5f));
		}
	}
	

	
}

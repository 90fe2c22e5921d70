/*
 * Renders the overlay camera into a half-resolution temporary texture that is shown on
 * overlayRenderer. The object is kept 2000 units above the main camera, and the overlay is removed
 * when its state machine reaches the Done state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CaveCamera : MonoBehaviour, IXMachineObject {
	
	public GameObject mainCamera;
	public Camera overlayCamera;
	public MeshRenderer overlayRenderer;
	
	private RenderTexture renderToTexture;
	
	// Show Cave
	private XStateMachine machine;
	private XMachinePlayer player;
	private XState stateShowLevelName = new XState("ShowLevel");
	private XState stateTransformToShowLevel = new XState("TransformToShowLevel");
	private XState stateEverythingShown = new XState("Done");
	
	void Awake() {
		
	}
	
	void Start() {
		
		if (renderToTexture == null) {

			// The texture is half the main camera's pixel width with matching aspect, e.g. 1920
			// wide at 16:9 gives 960 by 540.
			int width = (int)(Camera.main.pixelWidth * 0.5f);
			int height = (int)(width * (1.0f/Camera.main.aspect));
			renderToTexture = RenderTexture.GetTemporary(width, height, 0);
			
		}
		overlayCamera.targetTexture = renderToTexture;
		
		overlayRenderer.material.SetTexture("_MainTex", renderToTexture);
		StartCoroutine(lateCameraFix());
	}
	
	private IEnumerator lateCameraFix() {
		// The orthographic size is copied at the end of the first frame rather than in Start.
		yield return new WaitForEndOfFrame();
		overlayCamera.orthographicSize = Camera.main.orthographicSize;
	}
	
	void FixedUpdate ()
	{
		if (mainCamera != null) {
			CSTransform.SetValues(transform, mainCamera.transform.position.x, mainCamera.transform.position.y + 2000.0f);
		}
	}
	
	private void removeOverlayEffect() {
		
		RenderTexture.ReleaseTemporary(renderToTexture);
		gameObject.SetActive(false);
		
	}
	
	public void onNewState(XState oldState, XState newState, float timeInOldState) {
		// Reaching Done releases the temporary texture and deactivates this object, which also
		// stops FixedUpdate.
		if (newState == stateEverythingShown) {
			removeOverlayEffect();
		} else if (newState == stateShowLevelName) {
		}
	}
	
	
	public GameObject getGameObject() {
		return gameObject;
	}
}

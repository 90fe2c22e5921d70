/*
 * Pins this object to the bottom-left corner of the main orthographic camera and scrolls its
 * material's main texture sideways as the camera moves.
 */
using UnityEngine;

public class TextureScroller : MonoBehaviour {
    public float scrollToSpeed = 0.5f;

    private Vector2 savedOffset;
	
    void Start () {        
		savedOffset = GetComponent<Renderer>().sharedMaterial.GetTextureOffset ("_MainTex");
    }

    void FixedUpdate () {
        Camera cam = Camera.main;
        float height = cam.orthographicSize;
        float width = cam.aspect * height;
        float camOffsetX = cam.transform.position.x - width;

        // Example: orthographicSize 5, aspect 1.6 and camera x 20 give a left edge of 12. At speed
        // 0.5, this adds 12 * 0.001 * 0.5 = 0.006 to the saved x.
        Vector2 offset = new Vector2(savedOffset.x + camOffsetX * .001f * scrollToSpeed, savedOffset.y);
        
        GetComponent<Renderer>().sharedMaterial.SetTextureOffset("_MainTex", offset);
    }

    
    void LateUpdate()
    {
		Camera cam = Camera.main;
		float height = cam.orthographicSize;
		float width = cam.aspect * height;

		transform.position = new Vector3(cam.transform.position.x - width,
		                                 cam.transform.position.y - height,
		                                 transform.position.z);
    }
    
    /// <summary>
    /// Takes the full camera width and height, so it halves them to match the half sizes used in
    /// LateUpdate.
    /// </summary>
    public void forcedUpdate(float camW, float camH) {

		Camera cam = Camera.main;
        float height = camH * .5f;
        float width = camW * .5f;

        transform.position = new Vector3(cam.transform.position.x - width,
                                         cam.transform.position.y - height,
                                         transform.position.z);
    }
    
    /// <summary>
    /// The offset is written to the shared material, so disabling restores the value read in Start.
    /// </summary>
    void OnDisable(){
		GetComponent<Renderer>().sharedMaterial.SetTextureOffset("_MainTex", savedOffset);
    }
}

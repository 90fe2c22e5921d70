/*
 * Renders overlayCamera into a temporary texture half the main camera's pixel width and shows it
 * as _MainTex on overlayRenderer's material. Fixed updates keep this object 2000 units above
 * mainCamera, and a coroutine copies the main camera's orthographic size after the first frame.
 */
using UnityEngine;
using System.Collections;

public class IntroOverlayCamera : MonoBehaviour
{
    public GameObject mainCamera;

    public Camera overlayCamera;

    public MeshRenderer overlayRenderer;

    private RenderTexture renderToTexture;

    // Use this for initialization
    void Start()
    {
        // need a temporary texture to render the game into
        if (renderToTexture == null)
        {
            int iRenderWidth = (int)(Camera.main.pixelWidth * 0.5f);
            // The height keeps the main camera's aspect. Example: 1920x1080 gives 960 wide and 960
            // / (16/9) = 540 high.
            int iRenderHeight = (int)(iRenderWidth * (1.0f / Camera.main.aspect));
            renderToTexture = RenderTexture.GetTemporary(iRenderWidth, iRenderHeight, 0);
        }

        overlayCamera.targetTexture = renderToTexture;

        overlayRenderer.material.SetTexture("_MainTex", renderToTexture);

       

        StartCoroutine(lateCameraFix());
    }

    IEnumerator lateCameraFix()
    {
        // Waiting for the end of the frame lets the main camera's size settle before it is copied.
        yield return new WaitForEndOfFrame();
        overlayCamera.orthographicSize = Camera.main.orthographicSize;
    }

    void FixedUpdate()
    {
        if (mainCamera != null)
        {
            CSTransform.SetValues(transform, mainCamera.transform.position.x, mainCamera.transform.position.y + 2000);
        }
    }

    void removeOverlayEffect()
    {
        // Returns the texture to Unity's temporary pool and deactivates this object.
        RenderTexture.ReleaseTemporary(renderToTexture);
        gameObject.SetActive(false);
    }
}

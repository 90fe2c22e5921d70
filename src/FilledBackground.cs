using UnityEngine;

/// <summary>
/// Sprite sized to the camera height, following the camera sideways in whole sprite widths and
/// refitting when the zoom changes.
/// </summary>
public class FilledBackground : MonoBehaviour {

    SpriteRenderer spriteRenderer;
    float scale = 1;

    /// <summary>
    /// Orthographic size at the last fit, or -1 before the first fit.
    /// </summary>
    float updatedOrhtoSize = -1;


    // Use this for initialization
    void Start ()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        matchScaleWithCamera();
    }
	
    void matchScaleWithCamera()
    {
        if (spriteRenderer == null)
            return;
        // Needs at least one enabled camera, and always uses the first one.
        Camera activeCamera = Camera.allCameras[0];

       updatedOrhtoSize = activeCamera.orthographicSize;
        float camHalfHeightInWU = activeCamera.orthographicSize;   //This is not pixels, but world units
        float camHalfWidthInWU = activeCamera.aspect * camHalfHeightInWU;
       
        //Match y - -----------------------------------------
        //Images is 1 WU high scale with to match height of camera (by ortho view, so it is twice as height as radius of camera
        scale = camHalfHeightInWU * 2 / spriteRenderer.sprite.bounds.size.y;

        // Example: orthographic size 5 and a 1-unit-tall sprite give scale 10, spanning the
        // 10-unit view height.
        transform.localScale = new Vector3(scale, scale, 1);


        //Match x - -----------------------------------------
        //Set the position of the sprite x coordinate such that it's std position  is equal to a left of camera in WU
        //from camera point of view.

        //Camera X coordinate is words coordinates, we shint this and we left with how far is it in the left
        float leftCameraInWU = activeCamera.transform.position.x - camHalfWidthInWU;
        transform.position = new Vector2(leftCameraInWU, 0);

    }

    void LateUpdate()
    {
        if (spriteRenderer == null)
            return;

        //Initiate values for simplier names
        float spriteWU = spriteRenderer.sprite.bounds.size.x;      //how many world units is sprite wide
        Camera activeCamera = Camera.allCameras[0];
        float camHalfHeightInWU = activeCamera.orthographicSize;
        float camHalfWidthInWU = activeCamera.aspect * camHalfHeightInWU;
     
        
        //Within [-ValueA, ValueB] range where ValueB if a absolute value and ValueA is more that value B, loop does't work. Ugly :[

        float scaleHorizontal = 1f;
        // The int cast truncates toward zero, so the step count rounds toward zero on both sides
        // of the origin.
        float newPosition = (int)(((activeCamera.transform.position.x - camHalfWidthInWU) * scaleHorizontal - spriteWU) / spriteWU) * spriteWU ;

        float newWUY = activeCamera.transform.position.y;


        

        transform.position = new Vector2(newPosition, newWUY);

        // The tolerance ignores float noise, and refitting stores the new size, so this runs once
        // per zoom change.
        if (Mathf.Abs(updatedOrhtoSize - activeCamera.orthographicSize)> 0.0001f)
        {
            matchScaleWithCamera();
            Debug.Log("Camera rescale!");

            
        }

     
    }
}

/*
 * Pressing i captures one PNG per entry in screenshotRes, rendering the main camera into an
 * offscreen texture at that size and saving it under a numbered name, with the matching prefix as
 * postfix. Update starts the captures one at a time through the inProgress flag, counting
 * pendingCount down from the last entry, and slows game time to 0.1 until the last capture is
 * started. Each capture forces MainCamera, CameraQuad and TextureScroller objects to the target
 * size, resizes scale-with-screen canvases, reads back the pixels, then restores the screen size.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class TakeScreenshotScaled : MonoBehaviour
{
    /// <summary>
    /// prefix is indexed in step with screenshotRes, so it needs an entry for each resolution.
    /// </summary>
    public Vector2[] screenshotRes;
    public String[] prefix;
    RenderTexture renderTexture;
    int pendingCount = 0;
    bool inProgress = false;

    private float referenceHeight;
    void Update()
    {
        if (Input.GetKeyDown("i") && pendingCount == 0 && !inProgress)
        {
			CanvasScaler cs = GameObject.FindObjectOfType<CanvasScaler>();
			// Reference height of a CanvasScaler, used later to size canvases for the target
			// aspect ratio.
			referenceHeight = cs.referenceResolution.y;
		
            pendingCount = screenshotRes.Length;
            TimeEx.gameScale = 0.1f;
        }
        if (pendingCount > 0)
        {
            if (!inProgress)
            {
                int index = --pendingCount;
                int width = (int)(screenshotRes[index].x);
                int height = (int)(screenshotRes[index].y);
                inProgress = true;
                StartCoroutine(ScreenshotEncode(width, height, prefix[index]));

                // Game speed returns to normal once index 0 is started, while that last capture
                // may still be running.
                if (index <= 0)
                {
                    TimeEx.gameScale = 1.0f;
                }
            }
        }
    }
    string getScreenShotName(string postfix)
    {
        int count = 0;
        string path = string.Empty;
        do
        {
            count++;
            string s = string.Empty + count;
            // Numbers are zero-padded to three digits, and the first number without an existing
            // file is used; for example postfix _hd gives screenshot-003_hd.png when 001 and 002
            // exist.
            if (count < 10) s = "00" + s;
            else if (count < 100) s = "0" + s;
            else if (count < 1000) s = string.Empty + s;

            path = Application.dataPath + "/../screenshots/screenshot-" + s + postfix + ".png";
        } while (System.IO.File.Exists(path));
        return path;
    }

    IEnumerator ScreenshotEncode(int width, int height, String postfix)
    {
        if (renderTexture)
        {
            yield break;
        }

        // Linear read-write render target; the camera draws into it instead of the screen until
        // the target is cleared.
        renderTexture = new RenderTexture(width, height, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);
        Camera.main.targetTexture = renderTexture;

		Canvas[] allCanvases = GameObject.FindObjectsOfType<Canvas>();

		CameraQuad[] allCameraQuads = GameObject.FindObjectsOfType<CameraQuad>();
        TextureScroller[] allTextureScrollers = GameObject.FindObjectsOfType<TextureScroller>();

        MainCamera mainCamera = GameObject.FindObjectOfType<MainCamera>();
        mainCamera.ForceScreen(width, height);
        foreach (var quad in allCameraQuads)
        {
            quad.forcedUpdate(width, height);
        }

        foreach (var scroller in allTextureScrollers)
        {
            scroller.forcedUpdate(width, height);
        }

        // wait for graphics to render
        yield return new WaitForEndOfFrame();
        // Two end-of-frame waits give the forced sizes a full frame to apply before the capture.
        yield return new WaitForEndOfFrame();

        foreach(var canvas in allCanvases) {
            RectTransform rectTransf = canvas.gameObject.GetComponent<RectTransform>();
            CanvasScaler canvasScale = canvas.gameObject.GetComponent<CanvasScaler>();

            if (canvasScale != null && canvasScale.uiScaleMode == CanvasScaler.ScaleMode.ScaleWithScreenSize) {
                Vector2 canvasSize = rectTransf.rect.size;
                Vector2 sizeGrow = ((new Vector2(width, height)) - canvasSize);
                // The canvas is grown to the target aspect at reference height, split by pivot
                // between the min and max offsets; for example 1920x1080 with reference height
                // 1080 gives a 1920x1080 size.
                sizeGrow = new Vector2(width / (float)height * referenceHeight, referenceHeight) - canvasSize;
                rectTransf.offsetMin = rectTransf.offsetMin - new Vector2(sizeGrow.x * rectTransf.pivot.x, sizeGrow.y * rectTransf.pivot.y);
                rectTransf.offsetMax = rectTransf.offsetMax + new Vector2(sizeGrow.x * (1f - rectTransf.pivot.x), sizeGrow.y * (1f - rectTransf.pivot.y));

                Debug.Log("DELTA: " + sizeGrow);

                rectTransf.SetScaleXY(rectTransf.localScale.x * (height / (float)Screen.height), rectTransf.localScale.y * (height / (float)Screen.height));
            }
        }

        Canvas.ForceUpdateCanvases();
        Camera.main.Render();
        // The camera target is cleared right after the manual render so normal frames draw to the
        // screen again.
        Camera.main.targetTexture = null;
        Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, false);

        RenderTexture.active = renderTexture;
        texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        texture.Apply();
        RenderTexture.active = null;

        // split the process up--ReadPixels() and the GetPixels() call inside of the encoder are both pretty heavy
        yield return 0;

        byte[] bytes = texture.EncodeToPNG();

        var path = getScreenShotName(postfix);
        System.IO.File.WriteAllBytes(path, bytes);
        DestroyObject(texture);
        Debug.Log(path);


        renderTexture.Release();
        DestroyObject(renderTexture);
        renderTexture = null;

        mainCamera.DisableForceScreen();
        foreach(var quad in allCameraQuads)
        {
            quad.forcedUpdate(Screen.width, Screen.height);
        }

        foreach (var scroller in allTextureScrollers)
        {
            scroller.forcedUpdate(Screen.width, Screen.height);
        }

        inProgress = false;
    }
}

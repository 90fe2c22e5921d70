using UnityEngine;
using System.Collections;

public class TakeScreenshot : MonoBehaviour
{
    void Update()
    {
        if (Input.GetKeyDown("k"))
        {
            StartCoroutine(ScreenshotEncode());
        }
    }
    /// <summary>
    /// Picks the first unused numbered file name, starting at 001. Numbers are zero-padded to three
    /// digits, so 7 gives "screenshot-007.png"; from 1000 on the number is used as is.
    /// </summary>
    string getScreenShotName()
    {
        int count = 0;
        string path = string.Empty;
        // Probes the disk once per number, so the search grows linearly with the count of
        // screenshots already saved.
        do {
            count++;
            string s = string.Empty + count;
            if (count < 10) s = "00" + s;
            else if (count < 100) s = "0" + s;
            else if (count < 1000) s = string.Empty + s;

            path = Application.dataPath + "/../screenshots/screenshot-" + s + ".png";
        } while (System.IO.File.Exists(path));
        return path;
    }
    IEnumerator ScreenshotEncode()
    {
        // wait for graphics to render
		yield return new WaitForEndOfFrame();

        // create a texture to pass to encoding
        Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);

        // put buffer into texture
        texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        texture.Apply();

        // split the process up--ReadPixels() and the GetPixels() call inside of the encoder are both pretty heavy
        yield return 0;

        // Encoding happens one frame after the read, so the two heavy calls do not land in the
        // same frame.
        byte[] bytes = texture.EncodeToPNG();

        var path = getScreenShotName();
        System.IO.File.WriteAllBytes(path, bytes);
        DestroyObject(texture);
        Debug.Log(path);
    }
}

/*
 * Renders the main camera into a temporary render texture on request and notifies a listener by
 * SendMessage before the capture, at the end of the frame and after it. createScreenshot makes a
 * new object for each tool. takeScreenshot starts the capture coroutine and ignores calls while
 * one is running. The buffer is reused across captures until OnDestroy releases it.
 */
using UnityEngine;
using System.Collections;

public class GameScreenshotTool : MonoBehaviour
{
  /// <summary>
  /// Shared by all tools, it gives each created object a distinct numbered name.
  /// </summary>
  private static int index = 1;
  [HideInInspector]
  public RenderTexture screenshotBuffer;
  [HideInInspector]
  public GameObject listener;
  bool screenshotInProgress;
  bool keepGui;
  System.Collections.Generic.Dictionary<GameObject, bool> wasActive = new System.Collections.Generic.Dictionary<GameObject, bool>();

  public static GameScreenshotTool createScreenshot(GameObject listener, bool keepGui=false)
  {
    GameObject toolObject                   = new GameObject("GameScreenshotTool" + index++);
    GameScreenshotTool tool         = toolObject.AddComponent<GameScreenshotTool>();
    tool.listener                   = listener;
    tool.keepGui                    = keepGui;
    return tool;
  }

  void OnDestroy()
  {
    if (screenshotBuffer != null)
    {
      RenderTexture.ReleaseTemporary(screenshotBuffer);
      screenshotBuffer = null;
    }
  }

  public void takeScreenshot()
  {
    if (screenshotInProgress)
    {
      return;
    }
    screenshotInProgress = true;
    StartCoroutine(internTakeScreenshot());
  }

  IEnumerator internTakeScreenshot()
  {
    if (screenshotBuffer == null)
    {
      screenshotBuffer = RenderTexture.GetTemporary(Screen.width, Screen.height, 0);
    }
    if (listener)
    {
      listener.SendMessage("OnScreenshotBeforeTaken", SendMessageOptions.DontRequireReceiver);
    }
    // The capture happens at the end of the current frame, after the listener has had that frame
    // to react to the first message.
    yield return new WaitForEndOfFrame();
    if (listener)
    {
      listener.SendMessage("OnScreenshotCloseBeforeTaken", SendMessageOptions.DontRequireReceiver);
    }
    RenderTexture.active     = screenshotBuffer;
    Camera.main.targetTexture = screenshotBuffer;
    // Unless keepGui is set, the Canvas children are hidden only for the single Render call and
    // restored right after it.
    if (!keepGui)
    {
      setGuiActive(false);
    }
    Camera.main.Render();
    if (!keepGui)
    {
      setGuiActive(true);
    }
    Camera.main.targetTexture = null;
    RenderTexture.active     = null;
    screenshotInProgress        = false;
    if (listener)
    {
      listener.SendMessage("OnScreenshotAfterTaken", SendMessageOptions.DontRequireReceiver);
    }
  }

  private void setGuiActive(bool show)
  {
    if (show)
    {
      foreach (GameObject child in wasActive.Keys)
      {
        child.SetActive(true);
      }
      wasActive.Clear();
    }
    else
    {
      // The canvas is found by its name. Only children that are active now are recorded, so
      // children that were already hidden stay hidden when the recorded set is restored.
      GameObject canvas = GameObject.Find("Canvas");
      for (int i = 0; i < canvas.transform.childCount; i++)
      {
        if (canvas.transform.GetChild(i).gameObject.activeSelf)
        {
          wasActive.Add(canvas.transform.GetChild(i).gameObject, true);
          canvas.transform.GetChild(i).gameObject.SetActive(false);
        }
      }
    }
  }
}

/*
 * Drives a debug start menu. Start keeps the object across scene loads, clears three of the flags
 * and fills a label with the distinct screen sizes, marking those whose aspect ratio matches the
 * current screen. It also appends the size that Play would switch to onto the toggle label. Play
 * runs once. When LowScreen is set and a match is found, it switches to the widest resolution with
 * the same ratio that is at most MAX_RESOLUTION wide, then loads Menu3D; otherwise it loads Menu3D
 * straight away. Both resolution searches share the same 0.01 ratio test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DebugMenuData : MonoBehaviour {
    /// <summary>
    /// Width cap in pixels. A screen that is already at or below this width is never switched.
    /// </summary>
    public const int MAX_RESOLUTION = 1400;

    public DebugMenuData() {
    }

    public bool LowScreen {
        get;
        set;
    }

    public bool DisableColorShades {
        get;
        set;
    }

    public bool DisableFog {
        get;
        set;
    }

    public bool DisableFairies {
        get;
        set;
    }

    public bool DisableSpine {
        get;
        set;
    }

    // Use this for initialization
    void Start() {
        // The object has to outlive the Menu3D load that Play triggers, because ChangeResolution
        // is still running as a coroutine on it.
        DontDestroyOnLoad(this);

        // Only these three flags are reset here; DisableFairies and DisableSpine keep whatever
        // value they had.
        LowScreen = false;
        DisableColorShades = false;
        DisableFog = false;

        string output = "Resolutions:";
        float nativeRatio = GenerateRatioValue(Screen.width, Screen.height);
        output += "\nScreen: " + Screen.width + "x" + Screen.height + " (" + nativeRatio + ")";
        // Screen.resolutions can list one size several times, once per refresh rate. This set
        // makes each width x height appear once in the label.
        var listedSizes = new HashSet<string>();

        foreach (var resolution in Screen.resolutions) {

            string size = resolution.width + "x" + resolution.height;
            if (listedSizes.Contains(size)) {
                continue;
            } else {
                listedSizes.Add(size);
            }
            // Ratios within 0.01 count as the same. For example, 1920x1080 and 1280x720 are both
            // 1.778 and match, while 1280x800 is 1.6 and does not.
            bool same = Mathf.Abs(nativeRatio - GenerateRatioValue(resolution.width, resolution.height)) < 0.01f;
            output += "\n" + resolution.width + "x" + resolution.height +" "+(same?"SAME":string.Empty);
        }
        // GameObject.Find returns null when no active object has this name, and the call then
        // throws. So the scene must contain ResolutionLabel and ResolutionToggle.
        GameObject.Find("ResolutionLabel").GetComponentInChildren<Text>().text = output;
        Resolution bestRes;
        // This is only a preview on the toggle label. Play appends the size again, this time with
        // the refresh rate, when it actually switches.
        if (FindBestResolition(out bestRes)) {
            var uiText = GameObject.Find("ResolutionToggle").GetComponentInChildren<Text>();
            string oldRes = uiText.text;
            uiText.text = oldRes + " (" + bestRes.width + "x" + bestRes.height + ")";
        }

        Debug.Log("LAMBADA YAY, START BITCHES");
	}

    private float GenerateRatioValue(int w,int h) {
        return (float)w / h;
    }

    /// <summary>
    /// Once set, this makes later Play calls return at once, so repeated presses start only one
    /// scene load.
    /// </summary>
    bool started = false;

    public void Play() {
        if (started) {
            return;
        }
        started = true;
        // When the screen is at or below MAX_RESOLUTION wide, or no resolution matches, Menu3D
        // loads at the current resolution.
        if (LowScreen) {
            Resolution bestRes;

            if (FindBestResolition(out bestRes)) {
                var uiText = GameObject.Find("ResolutionToggle").GetComponentInChildren<Text>();
                string oldRes = uiText.text;
                uiText.text = oldRes + " (" + bestRes.width + "x" + bestRes.height+"@"+bestRes.refreshRate+")";
                StartCoroutine(ChangeResolution(bestRes.width,bestRes.height));
                return;
            } else {
                SceneManager.LoadScene("Menu3D");
            }

        } else {
            SceneManager.LoadScene("Menu3D");
        }
    }

    /// <summary>
    /// Scans every listed resolution and keeps the widest one that has the screen's ratio and is at
    /// most MAX_RESOLUTION wide. For example, on a 2560x1440 screen (1.7778), 1920x1080 is too
    /// wide, and 1366x768 (1.7786) beats 1280x720. Widths must be strictly greater to replace the
    /// current pick, so among entries of equal width the first one listed wins. On false, better is
    /// a default Resolution.
    /// </summary>
    private bool FindBestResolition(out Resolution better) {
        if (Screen.width <= MAX_RESOLUTION) {
            better = new Resolution();
            return false;
        }
        float nativeRatio = GenerateRatioValue(Screen.width, Screen.height);

        Resolution best = new Resolution();
        best.width = 0;
        foreach (var resolution in Screen.resolutions) {
            bool same = Mathf.Abs(nativeRatio - GenerateRatioValue(resolution.width, resolution.height)) < 0.01f;
            if (!same) {
                //different ratio
                continue;
            }
            if (resolution.width <= MAX_RESOLUTION) {
                if (resolution.width > best.width) {
                    best = resolution;
                }
            }
        }
        if (best.width > 0) {
            better = best;
            return true;
        }
        better = new Resolution();
        return false;
    }

    /// <summary>
    /// Uses the same selection as FindBestResolition, but the cap is half the current width using
    /// integer division (2560 gives 1280), and there is no early exit for small screens.
    /// </summary>
    private bool FindHalfResolition(out Resolution better) {
        float nativeRatio = GenerateRatioValue(Screen.width, Screen.height);

        Resolution best = new Resolution();
        best.width = 0;
        foreach (var resolution in Screen.resolutions) {
            bool same = Mathf.Abs(nativeRatio - GenerateRatioValue(resolution.width, resolution.height)) < 0.01f;
            if (!same) {
                //different ratio
                continue;
            }
            if (resolution.width <= (Screen.width/2)) {
                if (resolution.width > best.width) {
                    best = resolution;
                }
            }
        }
        if (best.width > 0) {
            better = best;
            return true;
        }
        better = new Resolution();
        return false;
    }

    /// <summary>
    /// SetResolution takes effect at the end of the current frame. The frame end after it lets the
    /// switch happen before Menu3D loads, and the last argument requests fullscreen.
    /// </summary>
    private IEnumerator ChangeResolution(int w,int h) {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        Screen.SetResolution(w, h, true);
        yield return new WaitForEndOfFrame();
        SceneManager.LoadScene("Menu3D");
    }
}

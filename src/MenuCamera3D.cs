/*
 * Places the main camera for a menu scene from three normalized axis values, using position limits
 * chosen by screen aspect ratio. Start registers the presets and picks the one whose aspect is
 * closest to the screen. FixedUpdate picks again when the pixel count changes, then maps xAxis,
 * yAxis and zAxis into world coordinates on every tick. Other components can write the axis
 * values, and the next fixed tick applies them. The chosen preset's name and x value go to a debug
 * text.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Position limits for one aspect ratio, with the ratio kept as integer width and height for
/// matching.
/// </summary>
class CameraBounds
{
    public float yAxisMin, yAxisMax, zAxisMin, zAxisMax, xRange;
    public float yBottomBorder;
    public float zToXRatio;

    //debug cam matrix
    public string name;
    public int ratioWidth, ratioHeight;
    public CameraBounds(float yAxisMin, float yAxisMax, float yBottomBorder, float zAxisMin, float zAxisMax, string name, int ratioWidth, int ratioHeight, float xHalfRange) {
        this.yAxisMin = yAxisMin;
        this.yAxisMax = yAxisMax;
        this.yBottomBorder = yBottomBorder;
        this.zAxisMin = zAxisMin;
        this.zAxisMax = zAxisMax;
        // Stored as the full width, so the half range passed in is doubled.
        this.xRange = xHalfRange * 2;
        this.name = name;
        this.ratioWidth = ratioWidth;
        this.ratioHeight = ratioHeight;
    }

    //should not be used for lookup
    public bool matchesResolution(int widthPixel, int heightPixel) {
        // Ratios count as equal within 0.001, so 1920x1080 matches 16:9 and 1280x800 matches 8:5.
        double screenRatio = ((double)widthPixel / heightPixel);
        double presetRatio = (double)ratioWidth / ratioHeight;
        return Math.Abs(screenRatio - presetRatio) < 0.001f;
    }

    /// <summary>
    /// Absolute ratio difference, where lower means closer; 1280x720 against the 4:3 preset gives
    /// 1.7778 - 1.3333 = 0.4444.
    /// </summary>
    public double getSimilarityValue(int widthPixel, int heightPixel) {
        double screenRatio = ((double)widthPixel / heightPixel);
        double presetRatio = (double)ratioWidth / ratioHeight;
        return Math.Abs(screenRatio - presetRatio);
    }
}

public class MenuCamera3D : MonoBehaviour
{
    public Text debugLine;
    //Starting and end positions
    private int lastRoughAspect;
    private List<CameraBounds> predefinedBounds = new List<CameraBounds>(5);
    private CameraBounds currentBounds;
    [Range(0.0f, 1.0f)]
    public float xAxis = 0.5f;
    [Range(0.0f, 1.0f)]
    public float yAxis = 0.5f;
    [Range(0.0f, 1.0f)]
    public float zAxis = 0.5f;

    // Use this for initialization
    public void Start()
    {
        initDefaultBounds();
        updateCameraBounds();
    }

    #region main_game_loop
    public void FixedUpdate()
    {
        //this is enough for most display resolutions
        if (this.currentAspect() != this.lastRoughAspect)
        {
            updateCameraBounds();
            Debug.Log("Resolution change detected. Adjusting camera.");
        }
        recalculateCameraPosition();
    }
    #endregion

    #region update_camera
    int currentAspect()
    {
        // Width times height, not a ratio, so swapping width and height does not count as a
        // change.
        return Screen.width*Screen.height;
    }
    void updateCameraBounds()
    {
        this.lastRoughAspect = this.currentAspect();
        currentBounds = determineMatchingCameraBounds();
        debugLine.text = ""+currentBounds.name;
        recalculateCameraPosition();
    }

    void initDefaultBounds() {
		// Arguments are the ratio, the y minimum and maximum, the z minimum and maximum, the x
		// half range and the y bottom border.
		addNewBound(16, 9, 124, 1785, -3111, -2000, 500, 200);
		addNewBound(4, 3, 357, 1590, -3856, -2680, 400, 200);
        addNewBound(8, 5, 124, 1785, -3111, -2000, 400, 200);
		addNewBound(5, 3, 124, 1785, -3111, -2000, 400, 200);

        //landscape
        addNewBound(3, 2, 189, 1730, -3323, -2000, 500, 200);

        addNewBound(17, 9, 124, 1785, -2800, -2000, 300, 200);
        addNewBound(18, 9, 0, 1785, -2500, -2000, 300, 0);
        addNewBound(19, 9, 0, 1785, -2500, -2000, 300, 0);

    }
    #endregion

    #region calc
    CameraBounds determineMatchingCameraBounds()
    {
        CameraBounds best = null;
        // Starting at 10 means only presets whose aspect differs by less than 10 can match;
        // otherwise best stays null.
        double smallestSimilarity = 10.0f;
        foreach (CameraBounds bounds in predefinedBounds)
        {
            double currentValue = bounds.getSimilarityValue(Screen.width, Screen.height);
            
            if (currentValue < smallestSimilarity)
            {
                best = bounds;
                smallestSimilarity = currentValue;
            }
        }
        return best;
    }

    void recalculateCameraPosition() {
        float yAxisRange = currentBounds.yAxisMax - currentBounds.yAxisMin;
        float zAxisRange = currentBounds.zAxisMax - currentBounds.zAxisMin;
        // Each axis value interpolates between its preset limits; for 16:9 with yAxis 0.5, y is
        // 124 + 1661 * 0.5 = 954.5 before the border term.
        float yAfterRange = currentBounds.yAxisMin + yAxisRange * yAxis;
        float zAfterRange = currentBounds.zAxisMin + zAxisRange * zAxis;
        float xRange = currentBounds.xRange;
        // x is centred on 0 and scaled by zAxis, so its spread grows with zAxis; for 16:9 (xRange
        // 1000) with xAxis 1 and zAxis 0.5, x = 0.5 * 0.5 * 1000 = 250.
        float xValue = -(0.5f - xAxis) * zAxis * xRange;
		debugLine.text = ""+currentBounds.name +" | "+currentBounds.xRange+" => "+xValue;
        CSTransform.SetX(Camera.main.transform, xValue);
        // The bottom border is subtracted in proportion to zAxis; for 16:9 with yAxis and zAxis at
        // 0.5, y = 954.5 - 100 = 854.5.
        CSTransform.SetY(Camera.main.transform, yAfterRange - zAxis*currentBounds.yBottomBorder);
        CSTransform.SetZ(Camera.main.transform, zAfterRange);
    }
    #endregion

    #region utility
    void addNewBound(int ratioWidth, int ratioHeight, float yAxisMin, float yAxisMax, float zAxisMin, float zAxisMax, float xHalfRange, float yBottomBorder) {
        string name = ratioWidth + ":" + ratioHeight;
        predefinedBounds.Add(new CameraBounds(yAxisMin, yAxisMax, yBottomBorder, zAxisMin, zAxisMax, name, ratioWidth, ratioHeight, xHalfRange));
    }
    #endregion
}

/*
 * Places, counts and removes tutorial mushrooms ahead of Valnerel. update samples Valnerel's x on
 * each call to keep the moving average that isValnerelSlow checks. onUpdateContinuesMushrooms
 * counts passed mushrooms, discards those far left of the camera, and tops the count back up with
 * new mushrooms to the right of the view, each dropped onto the ground by a raycast. For removal,
 * prepareCleanup stamps each mushroom with start data and disables its collider.
 * onUpdateMushroomRemoval then animates them upward on repeated calls and destroys them all once
 * the last one has finished.
 */
using System.Collections.Generic;
using UnityEngine;

internal class TutorialMushroomManager
{
    public int passedMushrooms { get; set; }

    private readonly TutorialControl context;

    /// <summary>
    /// A value of 0 or less means "not sampled yet". The first update seeds it from Valnerel's current
    /// x.
    /// </summary>
    private float lastPosX;

    /// <summary>
    /// x of the rightmost mushroom counted so far; it starts at 0.
    /// </summary>
    private float lastPassedMushroomX;

    internal int numPlacedMushrooms
    {
        get
        {
            return this.placedMushrooms.Count;
        }
    }

    private List<GameObject> placedMushrooms = new List<GameObject>();

    /// <summary>
    /// Starts at 4, well above the 0.09 threshold, so Valnerel is not reported slow at first. With
    /// no movement the average is 4 * 0.95^n, which falls below 0.09 after about 74 updates.
    /// </summary>
    private float avrgPosX = 4f;

    public Vector2 scaleRandomRange { get; set; }

    public TutorialMushroomManager(TutorialControl context)
    {
        this.context = context;

        this.scaleRandomRange = new Vector2(1, 1.1f);
    }

    public void update(float time)
    {
        float currentX = CSTransform.GetX(context.valnerel.gameObject.transform);
        if (lastPosX <= 0)
        {
            lastPosX = CSTransform.GetX(context.valnerel.gameObject.transform);
        }

        float deltaPosX = currentX - lastPosX;
        // Exponential moving average of Valnerel's per-update x movement; isValnerelSlow compares it with
        // 0.09.
        avrgPosX = avrgPosX * 0.95f + deltaPosX * 0.05f;

        lastPosX = CSTransform.GetX(context.valnerel.gameObject.transform);
    }

    // returns true if a new mushroom was passed
    public bool onUpdateContinuesMushrooms(int ensureMushroomCount)
    {
        float valnerelPosX = CSTransform.GetX(context.valnerel.gameObject.transform);

        bool sendEffekt = false;

        Camera cam = Camera.main;

        float halfViewWidth = cam.aspect * cam.orthographicSize;

        float minX = CSTransform.GetX(cam.transform) - halfViewWidth;

        foreach (GameObject item in this.placedMushrooms)
        {
            // A mushroom more than 100 units left of the camera's left edge is moved to y 4712 as
            // a mark; the backward loop below destroys every mushroom above 4711, so the list is
            // not changed during this foreach.
            if (CSTransform.GetX(item.transform) + 100 < minX)
            {
                CSTransform.SetY(item.transform, 4712f);
            }

            // A mushroom counts as passed once Valnerel is right of it, and only if it lies beyond the
            // last one counted, so each one is counted once.
            if (valnerelPosX > CSTransform.GetX(item.transform) && CSTransform.GetX(item.transform) > lastPassedMushroomX)
            {
                lastPassedMushroomX = CSTransform.GetX(item.transform);
                passedMushrooms++;
                sendEffekt = true;
            }
        }

        // Iterating backward keeps RemoveAt from shifting entries that have not been checked yet.
        for (int i = placedMushrooms.Count - 1; i >= 0; i--)
        {
            if (CSTransform.GetY(placedMushrooms[i].transform) > 4711)
            {
                GameObject.Destroy(placedMushrooms[i]);
                placedMushrooms.RemoveAt(i);
            }
        }

        if (this.placedMushrooms.Count < ensureMushroomCount)
        {
            dropSomeMushrooms(ensureMushroomCount);
        }

        return sendEffekt;
    }

    public bool isValnerelSlow()
    {
        return avrgPosX <= 0.09f;
    }

    public void dropSomeMushrooms(int count, float distance = 300)
    {
        Camera cam = Camera.main;

        float halfViewWidth = cam.aspect * cam.orthographicSize;

        // The first new mushroom goes 250 units past the right edge of the view, and each later
        // one goes a further distance to the right.
        float maxX = CSTransform.GetX(cam.transform) + halfViewWidth + 250; // some more for the right cam border

        for (int i = 0; i < count; i++)
        {
            GameObject ms = dropMushroom(maxX);
            placedMushrooms.Add(ms);
            maxX += distance;

            float scale = UnityEngine.Random.Range(this.scaleRandomRange.x, this.scaleRandomRange.y);
            CSTransform.SetScaleXY(ms.transform, scale);
        }
    }


    public GameObject dropMushroom(float x)
    {
        // Casts downward from y 1300 for up to 2000 units against groundMask and places the
        // mushroom at the hit point.
        RaycastHit2D hit = Physics2D.Raycast(new Vector2(x, 1300), new Vector2(0, -1), 2000, context.groundMask);

        Vector2 target = hit.point;

        GameObject ms = GameObject.Instantiate(context.mushroomPrefab);

        CSTransform.SetValues(ms.transform, target.x, target.y);

        return ms;
    }

    public void prepareCleanup()
    {
        int index = 0;
        foreach (GameObject mushroom in this.placedMushrooms)
        {
            TutorialMushroomAddonComponent addon = mushroom.AddComponent<TutorialMushroomAddonComponent>();

            addon.startX = CSTransform.GetX(mushroom.transform);
            addon.startY = CSTransform.GetY(mushroom.transform);
            // Start times are staggered 0.1 per mushroom in list order, measured on the control's
            // game-time clock.
            addon.startTime = context.time + index * 0.1f;

            mushroom.GetComponent<Collider2D>().enabled = false;

            index++;
        }
    }

    /// <summary>
    /// Needs prepareCleanup first, because each mushroom must carry a
    /// TutorialMushroomAddonComponent.
    /// </summary>
    public bool onUpdateMushroomRemoval(float time)
    {
        float tGlobal = 1.0f;
        int done = 0;

        foreach (GameObject ms in this.placedMushrooms)
        {
            TutorialMushroomAddonComponent tm = ms.GetComponent<TutorialMushroomAddonComponent>();

            // Each mushroom back-eases from its start y toward y 800 over 0.7 time units. tGlobal
            // takes the last mushroom's progress; that mushroom starts latest, so three mushrooms
            // finish 0.9 after the stamped time.
            float t = Mathf.Clamp01((time - tm.startTime) / 0.7f);
            CSTransform.SetY(ms.transform, Interpolate2.BackEaseIn(tm.startY, 800, t));

            done++;
            if (done == this.placedMushrooms.Count)
            {
                tGlobal = t;
            }
        }

        // With an empty list tGlobal stays 1, so this returns true at once.
        if (tGlobal >= 1)
        {
            foreach (GameObject ms in this.placedMushrooms)
            {
                GameObject.Destroy(ms);
            }

            this.placedMushrooms.Clear();
            return true;
        }

        return false;
    }
}

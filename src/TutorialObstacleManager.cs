using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the mushroom obstacles dropped ahead of the camera during a tutorial step, tracks how fast
/// Valnerel moves and removes the mushrooms again.
/// </summary>
internal class TutorialObstacleManager
{
    internal int numPlacedObstacles
    {
        get
        {
            return this.placedObstacles.Count;
        }
    }

    public Vector2 scaleRandomRange { get; set; }

    public TutorialObstacleManager(TutorialControl context) {
        this.context = context;
        this.scaleRandomRange = new Vector2(0.5f, 0.5f);
    }

    /// <summary>
    /// Smooths Valnerel's per-frame x step with a 0.95/0.05 moving average; avrgPosX starts at 4 so a
    /// fresh manager never reads as slow.
    /// </summary>
    public void update(float time) {
        // No sample while game time stands still (pause), so a pause does not read as slow.
        if (TimeEx.GameDeltaTime <= 0f) {
            return;
        }
        float x = CSTransform.GetX(context.valnerel.gameObject.transform);
        // A lastPosX of zero or less means no sample yet, so the first frame measures a step of 0
        // instead of the full x position.
        if (this.lastPosX <= 0f) {
            this.lastPosX = CSTransform.GetX(context.valnerel.gameObject.transform);
        }
        float deltaPosX = x - this.lastPosX;
        // Example: average 4 and a step of 0 gives 3.8 next frame, so it takes many stalled frames
        // to fall to 0.09.
        this.avrgPosX = this.avrgPosX * 0.95f + deltaPosX * 0.05f;
        this.lastPosX = CSTransform.GetX(context.valnerel.gameObject.transform);
    }

    /// <summary>
    /// Returns true once every remaining mushroom lies left of Valnerel; with no mushrooms it returns
    /// false.
    /// </summary>
    public bool onUpdateContinuesMushrooms() {
        float valnerelPosX = CSTransform.GetX(context.valnerel.gameObject.transform);
        Camera main = Camera.main;
        float halfViewWidth = main.aspect * main.orthographicSize;
        float viewLeftX = CSTransform.GetX(main.transform) - halfViewWidth;
        int passedMushrooms = 0;
        foreach (GameObject mushroom in this.placedObstacles) {
            // Mushrooms more than 100 units left of the camera's left edge are moved to y 4712,
            // which marks them for removal below; those no longer count as passed.
            if (CSTransform.GetX(mushroom.transform) + 100f < viewLeftX) {
                CSTransform.SetY(mushroom.transform, 4712f);
            } else if (valnerelPosX > CSTransform.GetX(mushroom.transform)) {
                passedMushrooms++;
            }
        }
        // Walks backwards so RemoveAt does not skip the element after each removed one.
        for (int i = this.placedObstacles.Count - 1; i >= 0; i--) {
            if (CSTransform.GetY(this.placedObstacles[i].transform) > 4711f) {
                Object.Destroy(this.placedObstacles[i]);
                this.placedObstacles.RemoveAt(i);
            }
        }
        // passedMushrooms counts only the mushrooms that stay, so it compares with the count after removal.
        return (this.placedObstacles.Count > 0 && passedMushrooms >= this.placedObstacles.Count);
    }

    public bool isValnerelSlow() {
        return this.avrgPosX <= 0.09f;
    }

    /// <summary>
    /// Drops one mushroom 250 units past the camera's right edge; with a larger count each further
    /// one would be 300 units on.
    /// </summary>
    public void dropObstacles() {
        int count = 1;
        float distance = 300f;
        Camera main = Camera.main;
        float halfViewWidth = main.aspect * main.orthographicSize;
        float dropX = CSTransform.GetX(main.transform) + halfViewWidth + 250f;
        for (int i = 0; i < count; i++) {
            float scale = Random.Range(this.scaleRandomRange.x, this.scaleRandomRange.y);
            // The y offset scales with size: scale 0.5 gives 75, scale 1 gives 150.
            GameObject mushroom = this.dropMushroom(dropX, 75f * scale / 0.5f);
            this.placedObstacles.Add(mushroom);
            CSTransform.SetScaleXY(mushroom.transform, scale);
            dropX += distance;
        }
    }

    private GameObject dropMushroom(float x, float yOffset) {
        // Casts straight down from y 1300 over 2000 units to find the ground; with no hit, point
        // is (0,0).
        RaycastHit2D hit = Physics2D.Raycast(new Vector2(x, 1300f), new Vector2(0f, -1f), 2000f, (int)context.groundMask);
        Vector2 point = hit.point;
        GameObject mushroom = Object.Instantiate<GameObject>(context.mushroomPrefab);
        CSTransform.SetValues(mushroom.transform, point.x, point.y + yOffset);
        return mushroom;
    }

    /// <summary>
    /// Starts the sink animation: each mushroom starts 0.1 s after the one before it and loses its
    /// collider so it can no longer block Valnerel.
    /// </summary>
    public void prepareCleanup() {
        int index = 0;
        foreach (GameObject mushroom in this.placedObstacles) {
            TutorialMushroomAddonComponent addon = mushroom.AddComponent<TutorialMushroomAddonComponent>();
            addon.startX = CSTransform.GetX(mushroom.transform);
            addon.startY = CSTransform.GetY(mushroom.transform);
            addon.startTime = context.time + index * 0.1f;
            mushroom.GetComponent<Collider2D>().enabled = false;
            index++;
        }
    }

    /// <summary>
    /// Needs prepareCleanup first, since every mushroom must carry a
    /// TutorialMushroomAddonComponent. Sinks each one 800 units over 0.7 s.
    /// </summary>
    public bool onUpdateMushroomRemoval(float time) {
        float lastProgress = 1f;
        int visited = 0;
        foreach (GameObject mushroom in this.placedObstacles) {
            TutorialMushroomAddonComponent addon = mushroom.GetComponent<TutorialMushroomAddonComponent>();
            float progress = Mathf.Clamp01((time - addon.startTime) / 0.7f);
            CSTransform.SetY(mushroom.transform, addon.startY - Interpolate2.SineEaseIn(0f, 800f, progress));
            visited++;
            // Only the last mushroom's progress decides completion; it starts latest, so the
            // others are done by then.
            if (visited == this.placedObstacles.Count) {
                lastProgress = progress;
            }
        }
        // With an empty list lastProgress stays 1, so removal reports done at once.
        if (lastProgress >= 1f) {
            foreach (GameObject mushroom in this.placedObstacles) {
                Object.Destroy(mushroom);
            }
            this.placedObstacles.Clear();
            return true;
        }
        return false;
    }

    private readonly TutorialControl context;

    private float lastPosX;

    private List<GameObject> placedObstacles = new List<GameObject>();

    private float avrgPosX = 4f;
}

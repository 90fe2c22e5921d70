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
        float num = x - this.lastPosX;
        // Example: average 4 and a step of 0 gives 3.8 next frame, so it takes many stalled frames
        // to fall to 0.09.
        this.avrgPosX = this.avrgPosX * 0.95f + num * 0.05f;
        this.lastPosX = CSTransform.GetX(context.valnerel.gameObject.transform);
    }

    /// <summary>
    /// Returns true once every remaining mushroom lies left of Valnerel; with no mushrooms it returns
    /// false.
    /// </summary>
    public bool onUpdateContinuesMushrooms() {
        float num = CSTransform.GetX(context.valnerel.gameObject.transform);
        bool result = false;
        Camera main = Camera.main;
        float num2 = main.aspect * main.orthographicSize;
        float num3 = CSTransform.GetX(main.transform) - num2;
        int num4 = 0;
        foreach (GameObject gameObject in this.placedObstacles) {
            // Mushrooms more than 100 units left of the camera's left edge are moved to y 4712,
            // which marks them for removal below; those no longer count as passed.
            if (CSTransform.GetX(gameObject.transform) + 100f < num3) {
                CSTransform.SetY(gameObject.transform, 4712f);
            } else if (num > CSTransform.GetX(gameObject.transform)) {
                num4++;
            }
        }
        // Walks backwards so RemoveAt does not skip the element after each removed one.
        for (int i = this.placedObstacles.Count - 1; i >= 0; i--) {
            if (CSTransform.GetY(this.placedObstacles[i].transform) > 4711f) {
                Object.Destroy(this.placedObstacles[i]);
                this.placedObstacles.RemoveAt(i);
            }
        }
        // num4 counts only the mushrooms that stay, so it compares with the count after removal.
        result = (this.placedObstacles.Count > 0 && num4 >= this.placedObstacles.Count);
        return result;
    }

    public bool isValnerelSlow() {
        return this.avrgPosX <= 0.09f;
    }

    /// <summary>
    /// Drops one mushroom 250 units past the camera's right edge; with a larger count each further
    /// one would be 300 units on.
    /// </summary>
    public void dropObstacles() {
        int num = 1;
        float num2 = 300f;
        Camera main = Camera.main;
        float num3 = main.aspect * main.orthographicSize;
        float num4 = CSTransform.GetX(main.transform) + num3 + 250f;
        for (int i = 0; i < num; i++) {
            float num5 = Random.Range(this.scaleRandomRange.x, this.scaleRandomRange.y);
            // The y offset scales with size: scale 0.5 gives 75, scale 1 gives 150.
            GameObject value = this.dropMushroom(num4, 75f * num5 / 0.5f);
            this.placedObstacles.Add(value);
            CSTransform.SetScaleXY(value.transform, num5);
            num4 += num2;
        }
    }

    private GameObject dropMushroom(float x, float yOffset) {
        // Casts straight down from y 1300 over 2000 units to find the ground; with no hit, point
        // is (0,0).
        RaycastHit2D raycastHit2D = Physics2D.Raycast(new Vector2(x, 1300f), new Vector2(0f, -1f), 2000f, (int)context.groundMask);
        Vector2 point = raycastHit2D.point;
        GameObject gameObject = Object.Instantiate<GameObject>(context.mushroomPrefab);
        CSTransform.SetValues(gameObject.transform, point.x, point.y + yOffset);
        return gameObject;
    }

    /// <summary>
    /// Starts the sink animation: each mushroom starts 0.1 s after the one before it and loses its
    /// collider so it can no longer block Valnerel.
    /// </summary>
    public void prepareCleanup() {
        int num = 0;
        foreach (GameObject gameObject in this.placedObstacles) {
            TutorialMushroomAddonComponent tutorialMushroomAddonComponent = gameObject.AddComponent<TutorialMushroomAddonComponent>();
            tutorialMushroomAddonComponent.startX = CSTransform.GetX(gameObject.transform);
            tutorialMushroomAddonComponent.startY = CSTransform.GetY(gameObject.transform);
            tutorialMushroomAddonComponent.startTime = context.time + (float)num * 0.1f;
            gameObject.GetComponent<Collider2D>().enabled = false;
            num++;
        }
    }

    /// <summary>
    /// Needs prepareCleanup first, since every mushroom must carry a
    /// TutorialMushroomAddonComponent. Sinks each one 800 units over 0.7 s.
    /// </summary>
    public bool onUpdateMushroomRemoval(float time) {
        float num = 1f;
        int num2 = 0;
        foreach (GameObject gameObject in this.placedObstacles) {
            TutorialMushroomAddonComponent component = gameObject.GetComponent<TutorialMushroomAddonComponent>();
            float num3 = Mathf.Clamp01((time - component.startTime) / 0.7f);
            CSTransform.SetY(gameObject.transform, component.startY - Interpolate2.SineEaseIn(0f, 800f, num3));
            num2++;
            // Only the last mushroom's progress decides completion; it starts latest, so the
            // others are done by then.
            if (num2 == this.placedObstacles.Count) {
                num = num3;
            }
        }
        // With an empty list num stays 1, so removal reports done at once.
        if (num >= 1f) {
            foreach (GameObject obj in this.placedObstacles) {
                Object.Destroy(obj);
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

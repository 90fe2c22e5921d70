/*
 * Turns swipes into MagicLine objects taken from an ObjectCache, keeps their total length within
 * MagicMaxLength and charges Valnerel's magic for drawing. Each swipe update either starts a new
 * line, evicting the oldest once MagicAllowNumPaths is reached, or extends the current one. Ending
 * a swipe notifies the listener and the fairy through SendMessage. With LimitMagicPaths, magic
 * instead counts down the lines left, computed from the distance to the Finishline. Update copies
 * the newest line's new points into a buffer that transferRecentPoints hands out once, and an
 * optional recorder logs each swipe event.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MagicWand : MonoBehaviour, ITouchable {

    public GameObject recoverObject; //Holder for a sprite that will be shown when valnerel is in max jump range

    [HideInInspector]
    public ObjectCache magicLineCache; //Currently no need for them to be private as only magic wand instances uses them
    public ObjectCache magicLineWeldingCache;

    public GameObject magicLinePrefab;

    [HideInInspector]
    public GameObject listener;

    public GameplayRecorder recorder;

    private MagicLine current;
    private GlobalGameOptions gameOptions;
    private GameObject fairy;

    private bool disabled = false;
    private bool drawingAborted = false;
    private bool drawStart = false;

    /// <summary>
    /// How many points of the newest line have already been copied into recentMagicLinePoints;
    /// reset when a new line starts.
    /// </summary>
    private int numRecentMagicTransfered = 0;

    private List<MagicLine> magicLines = new List<MagicLine>();

    private Vector2 lastPosition = new Vector2();

    private int numMaxMagicLines; //How many magic lines can be drawn during gameplay
    /// <summary>
    /// Lines started so far; with LimitMagicPaths it drives the magic bar against numMaxMagicLines.
    /// </summary>
    private int numMagicLines;

    private List<Vector2> recentMagicLinePoints = new List<Vector2>(1024);

    private ValnerelController valnerelController;

    void Start() {
        gameOptions = GlobalGameOptions.getGlobalGameOptions();
        fairy = gameOptions.Fairy;
        valnerelController = gameOptions.MainCharacter.GetComponent<ValnerelController>();

        magicLineCache = new ObjectCache(magicLinePrefab);

        if (gameOptions.options.LimitMagicPaths) {
            CalculateMagicPathCount();
        }
    }

    /// <summary>
    /// Allows a number of lines proportional to the horizontal distance from Valnerel to the
    /// Finishline: 5000 units with optionsLimitPathsPerDeciPixel 2 gives ceil(5000 * 0.002) = 10
    /// lines. Without a Finishline the count stays 0, which the bar formula treats as 1.
    /// </summary>
    private void CalculateMagicPathCount() {
        Finishline lvlEnd = FindObjectOfType<Finishline>();
        if (lvlEnd == null) return;

        int diffX = (int)lvlEnd.transform.GetX() - (int)valnerelController.transform.GetX();

        numMaxMagicLines = Mathf.CeilToInt(diffX * (gameOptions.optionsLimitPathsPerDeciPixel / 1000f));

        valnerelController.magic = 100;
    }

    /// <summary>
    /// Walks the lines from newest to oldest against a MagicMaxLength budget. Older short lines
    /// (under 20) are removed while still using up budget, and lines entirely past the budget are
    /// removed. The line that crosses the budget is shortened by the overshoot. With max 200 and
    /// lengths 150, 10, 100 (oldest first), the 10 is removed and the 150 crosses at -60, so it is
    /// reduced by 60.
    /// </summary>
    private void ensureMagicLineLength() {
        float max = gameOptions.options.MagicMaxLength;
        List<int> toRemove = new List<int>();

        float remainingLength = max;
        for (int i = magicLines.Count - 1; i >= 0; i--) {
            if (remainingLength < 0) {
                //all previous lines must be removed
                toRemove.Add(i);
            } else {
                float lineLength = magicLines[i].getLength();

                if (lineLength < 20 && i < magicLines.Count - 1) {
                    toRemove.Add(i);
                    remainingLength -= lineLength;
                    continue;
                }

                remainingLength -= lineLength;

                if (remainingLength < 0) {
                    //have to remove (for the next magicLine there is no requirement for a minimum size)
                    if (i < magicLines.Count - 1) {
                        magicLines[i].reduceLengths(Mathf.Abs(remainingLength));
                    } else {
                        //the last magic line can be reduced to a length of 0
                        magicLines[i].reduceLengths(remainingLength);
                    }
                }
            }
        }

        // toRemove holds indices in descending order, so each RemoveAt leaves the indices still to
        // be removed unchanged.
        for (int i = 0; i < toRemove.Count; i++) {
            MagicLine line = magicLines[toRemove[i]];
            magicLines.RemoveAt(toRemove[i]);
            freeMagicLine(line);
        }
    }

    void Update() {
        float delta = TimeEx.GameDeltaTime;
        ensureMagicLineLength();

        if (magicLines.Count > 0) {
            MagicLine newestLine = magicLines[magicLines.Count - 1];
            List<LinePoint> newestLinePoints = newestLine.getInternPath().getSwipeList();

            // Only points beyond the already-copied count are appended, so each point of the
            // newest line enters the buffer once.
            if (newestLinePoints.Count > numRecentMagicTransfered) {
                for (int i = numRecentMagicTransfered; i < newestLinePoints.Count; i++) {
                    recentMagicLinePoints.Add((newestLinePoints[i].pos));
                }
                numRecentMagicTransfered = newestLinePoints.Count;
            }
        }

        // The time-based cost applies only while a line is being drawn.
        if (current != null && gameOptions.options.MagicCostsPerSecond > 0) { //decreasing by time
            valnerelController.magic -= delta * gameOptions.options.MagicCostsPerSecond;
        }
    }

    /// <summary>
    /// Returns a copy and empties the buffer, so each point is handed out only once.
    /// </summary>
    public List<Vector2> transferRecentPoints() {
        List<Vector2> retVal = new List<Vector2>(recentMagicLinePoints.Count);
        retVal.AddRange(recentMagicLinePoints);
        recentMagicLinePoints.Clear();
        return retVal;
    }

    /// <summary>
    /// All lines are removed before disabling; after that the touch handlers return early.
    /// </summary>
    public void OnGlobalStopGameLogic() {
        clear();
        disabled = true;
    }

    public void clear() {
        foreach (MagicLine line in magicLines) {
            freeMagicLine(line);
        }
        magicLines.Clear();

        if (fairy != null) {
            fairy.SendMessage("MagicEnd", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Also sets current as a side effect, so the new line is both returned and made the active
    /// one.
    /// </summary>
    private MagicLine newMagicLine() {
        GameObject newObj = magicLineCache.getObject();
        current = newObj.GetComponent<MagicLine>();

        return current;
    }

    /// <summary>
    /// The particle tail is set falling first; then the line is torn down and deactivated back into
    /// the pool.
    /// </summary>
    private void freeMagicLine(MagicLine line) {
        startRemoveLineAnimation(line);

        line.destroy();
        magicLineCache.returnObject(line.gameObject);
    }

    private void startRemoveLineAnimation(MagicLine line) {
        if (line.weldingTailParticles != null) {
            ParticleSystem[] childs = line.weldingTailParticles.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem p in childs) {
                dropParticles(p);
            }

            // Clearing the reference means a repeated call finds no particles to drop.
            line.weldingTailParticles = null;
        }
    }

    private void dropParticles(ParticleSystem ps) {
        // Particle module structs write through to their system, so setting x and y here makes the
        // particles drift left and down at random speeds between 50 and 200.
        ParticleSystem.VelocityOverLifetimeModule velocity = ps.velocityOverLifetime;
        velocity.y = new ParticleSystem.MinMaxCurve() {
            mode = ParticleSystemCurveMode.TwoConstants,
            constantMin = -50,
            constantMax = -200
        };
        velocity.x = new ParticleSystem.MinMaxCurve() {
            mode = ParticleSystemCurveMode.TwoConstants,
            constantMin = -50,
            constantMax = -200
        };
    }
    /// <summary>
    /// Resets the abort flag for the new swipe and handles the first point at once, so the line
    /// starts right at the touch.
    /// </summary>
    public TouchCapture onTouchSwipeStart(Vector2 worldInputPosition) {
        if (disabled) return TouchCapture.None;

        drawingAborted = false;
        lastPosition = worldInputPosition;

        if (recorder) {
            float valnerelX = valnerelController.transform.position.x;
            float valnerelY = valnerelController.transform.position.y;
            recorder.recordMouseStart(worldInputPosition.x, worldInputPosition.y, valnerelX, valnerelY);
        }

        onTouchSwipeUpdate(worldInputPosition);
        return TouchCapture.Capture;
    }

    public void onTouchSwipeUpdate(Vector2 worldInputPosition) {
        if (disabled) return;
        if (drawingAborted) return;

        if (recorder) {
            float valnerelX = valnerelController.transform.position.x;
            float valnerelY = valnerelController.transform.position.y;
            recorder.recordMouse(worldInputPosition.x, worldInputPosition.y, valnerelX, valnerelY);
        }

        GameObject valnerel = valnerelController.gameObject;
        CircleCollider2D circleCollider = valnerel.GetComponent<CircleCollider2D>();
        Vector2 valnerelPos = (Vector2)valnerel.transform.position + circleCollider.offset;

        float lastLen = 0;

        // A new line starts only when magic exceeds MagicMinMagic; otherwise this update draws
        // nothing, and later updates in the same swipe try again.
        if (current == null) {
            if (valnerelController.magic > gameOptions.options.MagicMinMagic) {          
                if (gameOptions.options.MagicAllowNumPaths > 0) {
                    // Evicts the oldest lines until there is room: with MagicAllowNumPaths 2 and
                    // two lines, the first is freed, so the new line makes two again.
                    while (magicLines.Count >= gameOptions.options.MagicAllowNumPaths) {
                        MagicLine first = magicLines[0];
                        magicLines.RemoveAt(0);
                        freeMagicLine(first);
                    }
                }

                // The transfer buffer restarts for the new line, since Update compares against the
                // newest line's point count.
                numRecentMagicTransfered = 0;
                recentMagicLinePoints.Clear();

                current = newMagicLine();
                current.startLine(worldInputPosition);
                magicLines.Add(current);
                
                current.updateLine(worldInputPosition, valnerelPos);
                // For a new line, lastLen is its whole first length; for an existing line it
                // becomes the growth during this update, which the per-length cost uses.
                lastLen = current.getLength();

                ++numMagicLines;
                if (gameOptions.options.LimitMagicPaths) { //show magic bar
                    // Magic shows the lines left as a percentage: with 10 allowed, starting the
                    // third line sets 100 - 30 = 70, and the tenth sets 0.
                    valnerelController.magic = 100 - Mathf.FloorToInt(((float)numMagicLines / Mathf.Max(numMaxMagicLines, 1)) * 100f);
                }

                this.drawStart = true;
                if (fairy != null) {
                    fairy.SendMessage("MagicStart", current, SendMessageOptions.DontRequireReceiver);
                }
            }
        } else {
            lastLen = current.getLength();
            current.updateLine(worldInputPosition, valnerelPos);

            if (fairy != null) {
                fairy.transform.position = worldInputPosition;
            }

            // The fairy gets the start direction once, as soon as the path can provide one.
            if (drawStart && fairy != null) {
                Vector2 dir = new Vector2();
                if (current.getInternPath().tryGetInitialDrawVector(ref dir)) {
                    this.drawStart = false;
                    fairy.SendMessage("MagicStartWithDirection", dir, SendMessageOptions.DontRequireReceiver);
                }
            }

            lastLen = current.getLength() - lastLen;

            // Reaching MagicMaxLength ends the swipe, and drawingAborted then ignores further
            // updates until the next swipe start.
            if (current.getLength() >= gameOptions.options.MagicMaxLength) {
                onTouchSwipeEnd(worldInputPosition);
                drawingAborted = true;
            }
        }

        if (!gameOptions.options.LimitMagicPaths) { //magic shown on display
            if (gameOptions.options.MagicCostsPerDrawlength > 0) {
                valnerelController.magic -= lastLen * gameOptions.options.MagicCostsPerDrawlength;
            }
            // Recovery is blocked while drawing and allowed again in onTouchSwipeEnd.
            valnerelController.valnerelCanRecoverMagic = false;

            if (valnerelController.magic <= 0 && !drawingAborted) {
                valnerelController.magic = 0;
                if (current != null) {
                    onTouchSwipeEnd(worldInputPosition);
                    // onTouchSwipeEnd has just re-enabled recovery, so it is blocked again because
                    // magic ran out.
                    valnerelController.valnerelCanRecoverMagic = false;
                }
            }
        }
    }

    public void onTouchSwipeEnd(Vector2 worldInputPosition) {
        if (disabled) return;

        if (recorder) {
            float valnerelX = valnerelController.transform.position.x;
            float valnerelY = valnerelController.transform.position.y;
            recorder.recordMouseExit(worldInputPosition.x, worldInputPosition.y, valnerelX, valnerelY);
        }

        if (current != null) {
            current.endLine(worldInputPosition);

            if (listener != null) {
                listener.SendMessage("onMagicEnd", current, SendMessageOptions.DontRequireReceiver);
            }

            if (fairy != null) {
                fairy.SendMessage("MagicEnd", SendMessageOptions.DontRequireReceiver);
            }
            
            current = null;

            // Once no lines are left, the fairy is told and every line is removed.
            if (valnerelController.magic <= 0 && gameOptions.options.LimitMagicPaths) { 
                if (fairy != null) {
                    fairy.SendMessage("MagicExhausted", SendMessageOptions.DontRequireReceiver);
                }
                clear();
            }
        }

        // Runs even when no line was active; only the disabled early return skips it.
        valnerelController.valnerelCanRecoverMagic = true;
    }

    public int getTouchPriority() {
        return 0;//default prio
    }

    public void onMagicPathHitByProjectile(GameObject projectile) {
        if (listener != null) {
            listener.SendMessage("onMagicPathHitByProjectile", projectile, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void destroyLineWithElement(GameObject obj) {
        // A hit element may be a child of the line object, so one parent level is climbed before
        // matching.
        if (obj.transform.parent != null) obj = obj.transform.parent.gameObject;

        // The line being drawn is ended first, so the fairy and the listener hear of it, then freed.
        if (current != null && current.gameObject == obj) {
            onTouchSwipeEnd(lastPosition);
            drawingAborted = true;
        }

        // Only the first matching line is freed; if none matches, a warning is logged.
        for (int i = 0; i < magicLines.Count; i++) {
            if (magicLines[i].gameObject == obj) {
                freeMagicLine(magicLines[i]);
                magicLines.RemoveAt(i);
                return;
            }
        }
        Debug.LogWarning("MagicWand cannot remove MagicLine of " + obj.name);
    }

    public TouchCapture onTouchTap(Vector2 worldInputPosition) {
        if (disabled) return TouchCapture.None;

        bool bump = false;
        // Compares squared distances to avoid a square root: a tap within ValnerelTapDistance of
        // Valnerel's collider center counts as a bump.
        if (gameOptions.options.ValnerelTapDistance > 0) {
            if (((Vector2)valnerelController.transform.position + valnerelController.gameObject.GetComponent<CircleCollider2D>().offset - worldInputPosition).sqrMagnitude < gameOptions.options.ValnerelTapDistance * gameOptions.options.ValnerelTapDistance) {
                bump = true;
            }
        }

        if (gameOptions.options.ValnerelJumpsWhenTap && bump) {
            valnerelController.jumpAsInOptionDefinedFromGround(TimeEx.GameDeltaTime);
            Debug.Log("Slow because of bump");
        }

        // Returns None whether or not a jump happened.
        return TouchCapture.None;
    }

    public void onTouchStart(Vector2 worldInputPosition) {
    }

    public void onTouchUpdate(Vector2 worldInputPosition) {
    }

    public void onTouchEnd(Vector2 worldInputPosition) {
    }

}

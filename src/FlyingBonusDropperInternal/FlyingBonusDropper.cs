/*
 * Hides every Bonus in the scene at start and releases the bonuses one by one as this flyer passes
 * their x positions, with optional spawn effects. A three-state machine drives the flyer. It bobs
 * in place until Valnerel comes within borderToShowUp, then stays minDistToValnerel ahead while
 * drifting toward the next bonus's height. On the global stop message it keeps flying at its last
 * speed. BonusMeta records each original position before the bonus is moved away, and sorting
 * bonusList by x lets nextBonusIndex walk the bonuses in order.
 */
using UnityEngine;
using System.Collections.Generic;
using FlyingBonusDropperInternal;

public class FlyingBonusDropper : MonoBehaviour {

    public float borderToShowUp = 200;

    public float minDistToValnerel = 200;

    public float showUpDuration = 1;
    public GameObject bonusSpawnAnimation;
    public GameObject bonusSpawnSound;

    public float flySpeed = 10;
    public float flySinusSpeed = 10;
    public float flySinusAmplitude = 30;
    public float flySinusSmooth = 0.1f;

    public float bonusSpawnDistance = 20;
    private int nextBonusIndex = 0;

    enum InternState { WaitForValnerel, Fly, FlyAway }
    private InternState state = InternState.WaitForValnerel;
    private float stateTime = 0;

    private float time = 0;

    private Vector3 startPosition;

    private Vector2 aimPosition = new Vector2();

    private ValnerelController valnerel;
    private GlobalGameOptions options;
    private float flyHeight;

    void Start() {
        Bonus[] bonusses = FindObjectsOfType<Bonus>();
        bonusList = new List<BonusMeta>(bonusses.Length);

        foreach (Bonus b in bonusses) {
            bonusList.Add(new BonusMeta(b));
        }

        // Sorting by recorded x makes nextBonusIndex visit bonuses in the order the flyer reaches
        // them.
        bonusList.Sort((BonusMeta a, BonusMeta b) => { return a.startPosition.x.CompareTo(b.startPosition.x); });

        options = GlobalGameOptions.getGlobalGameOptions();
        valnerel = options.MainCharacter.GetComponent<ValnerelController>();

        startPosition = transform.position;

        flyHeight = transform.position.y;
    }

    void Update() {
        float delta = TimeEx.GameDeltaTime;

        if (state == InternState.WaitForValnerel) {
            aimPosition.y = flyHeight + Mathf.Sin(time * flySinusSpeed) * flySinusAmplitude;
            float newY = UtilMath.SmoothValue(transform.GetY(), aimPosition.y, flySinusSmooth, delta);
            transform.SetY(newY);

            // With borderToShowUp 200 and this object at x 1000, flying starts once Valnerel
            // passes x 800.
            if (valnerel.transform.GetX() > transform.GetX() - borderToShowUp) {
                SetState(InternState.Fly);
            }
        } else if (state == InternState.Fly) {
            aimPosition.x = valnerel.transform.GetX() + minDistToValnerel;
            // The flyer only moves forward: if Valnerel falls back, x stays put instead of
            // retreating.
            if (transform.GetX() < aimPosition.x) {
                float newX = aimPosition.x;
                newX = UtilMath.SmoothValue(transform.GetX(), newX, flySpeed, delta);

                transform.SetX(newX);
            }

                float amplitude = flySinusAmplitude;

                BonusMeta next = NextBonus;
                if (next != null) {

                    // Within bonusSpawnDistance of the next bonus, the bob center switches to that
                    // bonus's original height, so the flyer moves toward it before releasing it.
                    if (transform.GetX() + bonusSpawnDistance > next.bonus.transform.GetX()) {
                        flyHeight = next.startPosition.y;
                    }

                    // Hiding changed only y, so the bonus's current x still matches its original.
                    // At most one bonus is released per frame, since the index advances once.
                    if (transform.GetX() > next.bonus.transform.GetX()) {
                        next.bonus.transform.position = next.startPosition;
                        ++nextBonusIndex;

                        if (bonusSpawnAnimation != null) {
                            Instantiate(bonusSpawnAnimation, next.startPosition, Quaternion.identity);
                        }

                        if (bonusSpawnSound != null) {
                            Instantiate(bonusSpawnSound, next.startPosition, Quaternion.identity);
                        }
                    }
                }

            aimPosition.y = flyHeight + Mathf.Sin(time * flySinusSpeed) * amplitude;
            float y = UtilMath.SmoothValue(transform.GetY(), aimPosition.y, flySinusSmooth, delta);
            transform.SetY(y);

            // lastSpeed is x movement per frame, not per second; FlyAway adds it once per frame.
            lastSpeed = transform.GetX() - lastX;
            lastX = transform.GetX();
        } else if (state == InternState.FlyAway) {            
            aimPosition.y = flyHeight + Mathf.Sin(time * flySinusSpeed) * flySinusAmplitude;
            float newY = UtilMath.SmoothValue(transform.GetY(), aimPosition.y, flySinusSmooth, delta);
            transform.SetY(newY);

            // aimPosition.x continues from its last Fly value and advances by lastSpeed each
            // frame.
            aimPosition.x += lastSpeed;
            float newX = UtilMath.SmoothValue(transform.GetX(), aimPosition.x, flySpeed, delta);
            transform.SetX(newX);
        }

        time += delta;
    }

    void OnGlobalStopGameLogic() {
        SetState(InternState.FlyAway);
    }

    private float lastSpeed = 0;
    private float lastX = 0;

    private BonusMeta NextBonus {
        get {
            if (nextBonusIndex >= bonusList.Count) {
                return null;
            }

            return bonusList[nextBonusIndex];
        }
    }

    /// <summary>
    /// A switch to the current state is ignored unless forceSet, so stateTime keeps the time of the
    /// first entry.
    /// </summary>
    private void SetState(InternState s, bool forceSet = false) {
        if (state == s && !forceSet) return;
        state = s;
        stateTime = time;
    }

    
    private List<BonusMeta> bonusList;
}

namespace FlyingBonusDropperInternal {
    /// <summary>
    /// Captures a bonus's position and then moves it to y 1000, keeping x and z; startPosition must
    /// be read before the move.
    /// </summary>
    public class BonusMeta {
        public Bonus bonus;
        public Vector3 startPosition;

        public BonusMeta(Bonus bonus) {
            this.bonus = bonus;
            this.startPosition = bonus.transform.position;

            //hide for now
            bonus.transform.position = new Vector3(bonus.transform.position.x, 1000, bonus.transform.position.z);
        }
    }
}

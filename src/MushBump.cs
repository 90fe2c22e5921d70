/*
 * Drives a bouncy mushroom head: on Valnerel contact it pushes the body through its
 * PPhysicController and plays a short squash animation on the child named head. A small state
 * machine in LateUpdate alternates idle and stressing wobbles and runs the bounce wobble, timed by
 * its own game-time clock. The push direction comes from one of four modes, and the
 * selected-object gizmo draws the resulting directions.
 */
using UnityEngine;
   
public class MushBump : MonoBehaviour
{
    private enum InternState
    {
        None,
        Stressing,
        Bouncing
    }
    public GameObject bounceSoundEffect;

    public enum DirectionMode
    {
        ReferencePoint = 0,
        Auto = 1,
        Fixed = 2,
        FixedAligned = 3
    }
    
    /// <summary>
    /// Every push strength is this factor times bouncePower, so the 2..10 range gives 500 to 2500.
    /// </summary>
    public const float BOUNCE_FACTOR = 250.0f; 
    public DirectionMode directionMode = DirectionMode.Auto;
	[RangeAttribute(0.0f, 360.0f)]
    public float fixedDirection = 0.0f;
    public Vector2 bounceReferencePoint;
    [RangeAttribute(2.0f, 10.0f)]
    public float bouncePower = 2.0f;

	private InternState state;
	/// <summary>
	/// Value of time when the current state began; each state measures its elapsed time from it.
	/// </summary>
	private float stateTime;
    private float time;

    private GameObject head;
    void Start()
    {
        head = UtilEngine.findChild(this.gameObject, "head");

    }

    void LateUpdate()
    {
        if (state == InternState.Bouncing)
        {
            float dur = time - stateTime;
            float progress = Mathf.Clamp01(dur / 0.3f);
            // The bounce wobble lasts 0.3 s and runs two full sine cycles of plus or minus 8
            // percent on the head's half-size base scale.
            float dy = 1.0f + Mathf.Sin(progress * Mathf.PI * 4.0f) * 0.08f;
			float dx = dy;
            head.transform.localScale = new Vector3(dx * 0.5f,dy * 0.5f, head.transform.localScale.z);

            if (progress >= 1.0f)
            {
                SetState(InternState.None);
            }
        }
        else if (state == InternState.None)
        {
			float dur = time - stateTime;
            // After more than 0.5 s idle the head plays one 12 percent stress wobble over 0.3 s,
            // so idle and stressing alternate continuously.
            if (dur > 0.5)
            {

                SetState(InternState.Stressing);
            }
        }
        else if (state == InternState.Stressing)
        {
            float dur = time - stateTime;
            float progress = Mathf.Clamp01(dur / 0.3f);
            float dy = 1.0f + Mathf.Sin(progress * Mathf.PI * 2.0f) * 0.12f;
			float dx = dy;
            head.transform.localScale = new Vector3(dx * 0.5f,dy * 0.5f, head.transform.localScale.z);

            if (progress >= 1.0f)
            {
                SetState(InternState.None);
            }
        }

        time += TimeEx.GameDeltaTime;
    }
    private void SetState(InternState s) {
        if (s == InternState.Bouncing) {
        }
        stateTime = time;
        state = s;
    }

    #region Collision
    public void collisionWithValnerelObject(GameObject valnerel)
    {
        // The squash animation restarts even if the body has no PPhysicController to push.
        SetState(InternState.Bouncing);

        if (bounceSoundEffect != null)
        {
            Instantiate(bounceSoundEffect);
        }

        PPhysicController phy = valnerel.GetComponent<PPhysicController>();
        if (phy == null)
            return;
        float pushAngle = 0.0f;
        switch (directionMode)
        {
            case DirectionMode.Auto:
                // Auto passes only a strength, leaving the direction to PPhysicController.
                phy.push(BOUNCE_FACTOR * bouncePower);
                break;
            case DirectionMode.Fixed:
                pushAngle = fixedDirection * Mathf.Deg2Rad;
                phy.push(BOUNCE_FACTOR * bouncePower, new Vector2(Mathf.Cos(pushAngle), Mathf.Sin(pushAngle)));
                break;
            case DirectionMode.FixedAligned:
                // FixedAligned adds the mushroom's own z rotation, so a 90-degree setting on a
                // mushroom turned 30 degrees pushes at 120 degrees.
                pushAngle = fixedDirection * Mathf.Deg2Rad + base.transform.eulerAngles.z * Mathf.Deg2Rad;
                phy.push(BOUNCE_FACTOR * bouncePower, new Vector2(Mathf.Cos(pushAngle), Mathf.Sin(pushAngle)));
                break;
            case DirectionMode.ReferencePoint:
                {
                    var pb = valnerel.GetComponent<PPhysicBody>();
                    Debug.Assert(pb != null);
                    Vector2 bodyCenter = pb.getPhysicCenter();
                    Vector2 referencePoint = ((Vector2)base.transform.position) + bounceReferencePoint;
                    // Pushes from the reference point, placed at bounceReferencePoint relative to
                    // the mushroom, toward the body's physics center; the atan2 and cos/sin round
                    // trip normalizes the vector.
                    Vector2 pushDir = (bodyCenter - referencePoint);
                    pushAngle = Mathf.Atan2(pushDir.y, pushDir.x);
                    phy.push(BOUNCE_FACTOR * bouncePower, new Vector2(Mathf.Cos(pushAngle), Mathf.Sin(pushAngle)));
                }
                break;
        }
    }
    #endregion

    #region Gizmo
    public void OnDrawGizmosSelected()
    {
        var head = UtilEngine.findChild(this.gameObject, "head");
        Vector2 center;
        center = new Vector2();

        if (directionMode == DirectionMode.ReferencePoint)
        {
            UtilDraw.gizmosDrawCross(this.transform.position + (Vector3)(bounceReferencePoint + new Vector2(0.0f, -1.0f)), Color.black, 10.0f);
            UtilDraw.gizmosDrawCross(this.transform.position + (Vector3)(bounceReferencePoint), Color.red , 10.0f);
            center = (Vector2)(this.transform.position) + bounceReferencePoint;
        }
        else if (directionMode == DirectionMode.Auto)
        {
            center = UtilEngine.getPositionOnSprite(head, new Vector2(0.5f, 0.5f));
        }

        // Gizmo length grows with power: power 2 draws 80 units, power 10 draws 320.
        float rad = 20.0f + bouncePower * 30.0f;
        Gizmos.color = Color.red;
        if ( directionMode == DirectionMode.ReferencePoint || directionMode == DirectionMode.Auto)
        {
            // The direction in these modes is not a fixed angle, so a 12-spoke star is drawn
            // around the center.
            int numIterations = 12;
            float stepSlice = Mathf.PI * 2.0f / numIterations;

            float f = 0.0f;
            for (int i = 0; i < numIterations; i++)
            {
                Vector3 p2 = (Vector3)(center + new Vector2(Mathf.Cos(f) * rad, Mathf.Sin(f) * rad));
                Gizmos.DrawLine(center, p2);

                f += stepSlice;
            }
        }
        else
        {
            float pushAngle = fixedDirection * Mathf.Deg2Rad;
            if (directionMode == DirectionMode.FixedAligned)
            {
                pushAngle += base.transform.eulerAngles.z * Mathf.Deg2Rad;
            }
            // Fixed modes draw a single line from the head along the push angle.
            Vector3 p2 = head.transform.position + new Vector3(Mathf.Cos(pushAngle) * rad, Mathf.Sin(pushAngle) * rad, 0);

            Gizmos.DrawLine(head.transform.position, p2);
        }
    }
    #endregion
}

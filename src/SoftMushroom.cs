/*
 * Squashes the object's y scale when Valnerel touches it from one side, holds it, then springs it
 * back, with a state machine stepped in FixedUpdate. The collision handler only starts the cycle
 * from Up or restarts the hold timer while Down. PushingDown then Down then RisingUp then Up
 * follow in that order, and startTime is reset at each change so every phase times itself from its
 * own start.
 */
using UnityEngine;


[RequireComponent(typeof(PolygonCollider2D))]
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(DetectValnerel))]
public class SoftMushroom : MonoBehaviour
{
  public float endScaleY = 0.8f;
  /// <summary>
  /// Both the squash and the rise take this long; being private, it is not set from the inspector.
  /// </summary>
  private float animDuration = 0.14f;
  
  enum AnimState {
    Up,
    PushingDown,
    Down,
    RisingUp,
  }

  float startScaleY;
  AnimState state;
  float startTime;

  void Start()
  {
    startScaleY = transform.localScale.y;
    // Kinematic so physics does not push the object; only the scale animation changes it.
    GetComponent<Rigidbody2D>().isKinematic = true;
  }

  void FixedUpdate()
  {
    if (state == AnimState.PushingDown)
    {
      // Clamping keeps the interpolation input from passing animDuration on the last step of the
      // phase.
      float elapsed = Mathf.Min(Time.fixedTime - startTime, animDuration);
      // Amount of squash, e.g. 1 minus 0.8 gives 0.2 to remove and restore.
      float deltaY = startScaleY - endScaleY;
      
      float scaleY = startScaleY - (Interpolate.Linear(0f, 1f, elapsed, animDuration) * deltaY);

      transform.localScale = new Vector3(transform.localScale.x, scaleY, transform.localScale.z);

      if (elapsed >= animDuration)
      {
        state = AnimState.Down;
        startTime = Time.fixedTime;
      }
    }
    else if (state == AnimState.Down)
    {
      // Holds the squashed scale for 0.1 s of fixed time before rising.
      if (Time.fixedTime - startTime > 0.1f)
      {
        state = AnimState.RisingUp;
        startTime = Time.fixedTime;
      }
    }
    else if (state == AnimState.RisingUp)
    {
      float elapsed = Mathf.Min(Time.fixedTime - startTime, animDuration);
      float deltaY = startScaleY - endScaleY;
      
      // Rises from endScaleY back toward startScaleY with an eased rather than linear curve.
      float scaleY = endScaleY + (Interpolate.EaseInCirc(0f, 1f, elapsed, animDuration) * deltaY);
      
      transform.localScale = new Vector3(transform.localScale.x, scaleY, transform.localScale.z);
      
      if (elapsed >= animDuration)
      {
        state = AnimState.Up;
      }
    }
  }

  public void collisionWithValnerelObject(GameObject valnerel)
  {
    Vector2 valnerelPos = valnerel.transform.position;
    Vector2 checkPos = transform.position;
    // A point 10 units along the object's rotated x axis; with checkPos it defines the line the
    // side test uses.
    Vector2 forwardPos = (transform.rotation * new Vector3(10,0,0)) + checkPos.To3();

    if (UtilMath.isLeft(valnerelPos, checkPos, forwardPos))
    {
      if (state == AnimState.Up)
      {
        state = AnimState.PushingDown;
        startTime = Time.fixedTime;
      }
      else if (state == AnimState.Down)
      {
        // Continued contact while squashed restarts the hold, so the object stays down as long as
        // it is touched.
        startTime = Time.fixedTime;
      }
    }
  }
}

/*
 * Sinks the object by pushDownDistance in local y when Valnerel touches it from one side, holds
 * it, then raises it back, using the same four-phase state machine as the squash variant but on
 * position. The easing curves are picked in the inspector and resolved once in Start. Starting a
 * push also plays a particle system found under the parent. Contact during the hold restarts its
 * timer, and contact in other phases is ignored.
 */
using UnityEngine;


[RequireComponent(typeof(PolygonCollider2D))]
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(DetectValnerel))]
public class SoftMushroomDown : MonoBehaviour
{
  public float pushDownDistance = 20;
  public Interpolate.EaseType easeDown = Interpolate.EaseType.EaseInOutCirc;
  public Interpolate.EaseType easeUp = Interpolate.EaseType.EaseInOutCirc;
  public float pushDuration = 0.8f;
  
  enum AnimState {
    Up,
    PushingDown,
    Down,
    RisingUp,
  }

  float startPosY;
  AnimState state;
  float startTime;

  /// <summary>
  /// Resolved from easeDown and easeUp in Start only, so changing those fields later has no effect.
  /// </summary>
  Interpolate.Function easeDownFunc;
  Interpolate.Function easeUpFunc;

  void Start()
  {
    // Local y is the resting height; both phases compute from it rather than from the current
    // position.
    startPosY = transform.localPosition.y;
    GetComponent<Rigidbody2D>().isKinematic = true;
    easeDownFunc = Interpolate.Ease(easeDown);
    easeUpFunc = Interpolate.Ease(easeUp);
  }

  void FixedUpdate()
  {
    if (state == AnimState.PushingDown)
    {
      float elapsed = Mathf.Min(Time.fixedTime - startTime, pushDuration);
      
      // Goes from startPosY down to startPosY minus pushDownDistance, e.g. 0 down to -20 with the
      // default distance.
      float posY = startPosY - (easeDownFunc.Invoke(0f, 1f, elapsed, pushDuration) * pushDownDistance);

      transform.localPosition = new Vector3(transform.localPosition.x, posY, transform.localPosition.z);

      if (elapsed >= pushDuration)
      {
        state = AnimState.Down;
        startTime = Time.fixedTime;
      }
    }
    else if (state == AnimState.Down)
    {
      if (Time.fixedTime - startTime > 0.1f)
      {
        state = AnimState.RisingUp;
        startTime = Time.fixedTime;
      }
    }
    else if (state == AnimState.RisingUp)
    {
      float elapsed = Mathf.Min(Time.fixedTime - startTime, pushDuration);
      
      // Runs in the opposite direction from the bottom, e.g. -20 back up to 0.
      float posY = startPosY - pushDownDistance + (easeUpFunc.Invoke(0f, 1f, elapsed, pushDuration) * pushDownDistance);
      
      transform.localPosition = new Vector3(transform.localPosition.x, posY, transform.localPosition.z);
      
      if (elapsed >= pushDuration)
      {
        state = AnimState.Up;
      }
    }
  }

  private void startParticles()
  {
    if (transform.parent == null)
      return;

    // Searches the parent and its children, so an effect placed next to this object is found.
    ParticleSystem particles = transform.parent.GetComponentInChildren<ParticleSystem>();
    if (particles != null)
    {
      particles.Play();
    }
  }

  public void collisionWithValnerelObject(GameObject valnerel)
  {
    Vector2 valnerelPos = valnerel.transform.position;
    Vector2 checkPos = transform.position;
    Vector2 forwardPos = (transform.rotation * new Vector3(10,0,0)) + checkPos.To3();

    if (UtilMath.isLeft(valnerelPos, checkPos, forwardPos))
    {
      if (state == AnimState.Up)
      {
        state = AnimState.PushingDown;
        startTime = Time.fixedTime;
        // Particles start only on the Up to PushingDown change, not when the hold is refreshed.
        startParticles();
      }
      else if (state == AnimState.Down)
      {
        startTime = Time.fixedTime;
      }
    }
  }
}

/*
 * Moves the object at a constant speed along an angle given in degrees and, if a respawn mode is
 * set, puts it back at a fixed height once it crosses a y border. Start fixes the direction and
 * the start position. Update moves the object and stores each frame's step in lastMoveDelta, which
 * the collision handler passes to a touching ValnerelController. Update and the collision handler
 * both do nothing until inited is true.
 */
using UnityEngine;


public class MovePlattform : MonoBehaviour
{
  public enum RespawnType
  {
    None,
    Up,
    Down,
  }

  public float direction;
  public float SpeedPixelPerSecond = 200f;
  public RespawnType respawn;
  public float respawnExitBorder;
  public float respawnNewBorder;

  /// <summary>
  /// Starts true so objects that need no setup move at once; Start clears it when
  /// UtilValnerel.waitsForInit reports true, and OnInit sets it again.
  /// </summary>
  bool inited = true;

  /// <summary>
  /// The step of the most recent frame, not a speed; it stays zero until the first Update after
  /// init.
  /// </summary>
  Vector2 lastMoveDelta;
  Vector2 moveDir;
  Vector2 startPos;

  void Start()
  {
    if (UtilValnerel.waitsForInit(gameObject))
      inited = false;

    moveDir = getDirVector();
    startPos = transform.position;
  }

  private void OnInit ()
  {
    inited = true;
  }

  void Update()
  {
    float deltaTime = TimeEx.GameDeltaTime;
    if (!inited)
      return;

    // Normalizing makes speed independent of the vector's length, e.g. 200 units per second with a
    // 0.02 s delta gives a 4 unit step.
    lastMoveDelta = moveDir.normalized * SpeedPixelPerSecond * deltaTime;

    transform.position += (Vector3)lastMoveDelta;

    switch (respawn)
    {
      case RespawnType.Up:
        if (transform.GetY() > respawnExitBorder)
        {
          // Passes the original x with the new height to SetValues, so sideways drift is undone on
          // each wrap.
          transform.SetValues(startPos.x, respawnNewBorder);
        }
        break;

      case RespawnType.Down:
        // Mirror of Up: used for platforms moving downward, wrapping once y drops below the exit
        // border.
        if (transform.GetY() < respawnExitBorder)
        {
          transform.SetValues(startPos.x, respawnNewBorder);
        }
        break;
    }
  }

  void collisionWithValnerelObject(GameObject valnerel)
  {
    if (!inited)
      return;

    ValnerelController valnerelController = valnerel.GetComponent<ValnerelController>();
    if (valnerelController == null)
      return;

    valnerelController.setPlatformMovement(lastMoveDelta);
  }


  private Vector2 getDirVector()
  {
    Vector2 v;
    // Degrees to a unit vector: 0 points along +x, 90 gives (0, 1), straight up.
    v.x = Mathf.Cos(direction * Mathf.PI / 180.0f);
    v.y = Mathf.Sin(direction * Mathf.PI / 180.0f);
    return v;
  }

  public void OnDrawGizmosSelected ()
  {
    // The red line's length shows the distance covered in one second.
    Vector2 dir = (getDirVector().normalized * SpeedPixelPerSecond);
    UtilDraw.gizmosDrawLine(transform.GetX(), transform.GetY(), transform.GetX()+dir.x, transform.GetY()+dir.y, new Color(1,0,0,1));


    if (respawn != RespawnType.None)
    {
      // Yellow marks the exit border and green the reentry height, drawn 50000 units to each side
      // so they span the level.
      UtilDraw.gizmosDrawLine(transform.GetX()-50000f, respawnExitBorder, transform.GetX()+50000f, respawnExitBorder, new Color(1,1,0,1));
      UtilDraw.gizmosDrawLine(transform.GetX()-50000f, respawnNewBorder, transform.GetX()+50000f, respawnNewBorder, new Color(0,1,0,1));
    }
  }
}

/*
 * On contact with Valnerel, passes the set speed factor to its controller's speed adjust effect.
 */
using UnityEngine;


[RequireComponent(typeof(DetectValnerel))]
public class SpeedChange : MonoBehaviour 
{
  /// <summary>
  /// The range only limits the inspector slider; negative values are accepted too.
  /// </summary>
  [Range(-10f, 10f)]
  public float speedModifyer = 1.0f;

  public void collisionWithValnerelObject(GameObject valnerel)
  {
    ValnerelController valnerelC = valnerel.GetComponent<ValnerelController>();
    
    valnerelC.setSpeedAdjustEffect (speedModifyer);
  }
}

/*
 * Fades the attached text from transparent to opaque white over two seconds and then starts again,
 * so at one second the alpha is 0.5. It uses unscaled time, so it keeps running when the time
 * scale is zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameGuiRecordText : MonoBehaviour
{
  Text text;
  float time;

  public InGameGuiRecordText()
  {
  }

  void Start()
  {
    reset();
  }

  public void reset()
  {
    if (text == null)
    {
      text = GetComponent<Text>();
    }
    if (text != null)
    {
      text.color = new Color(1, 1, 1, 0);
      time = 0;
    }
  }

  void Update()
  {
    float duration = 2;
    time += Time.unscaledDeltaTime;
    if (time >= duration)
    {
      time = duration;
    }
    text.color  = new Color(1, 1, 1, time / duration);
    if (time >= duration)
    {
      time = 0;
    }
  }
}

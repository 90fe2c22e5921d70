/*
 * Fills the Text component on this object with the translated string for textKey once, at Start.
 */
using UnityEngine;
using UnityEngine.UI;


public class TextI18N : MonoBehaviour
{
  public ValnerelI18N.Keys textKey;


  void Start()
  {
    Text text = GetComponent<Text>();
    if (text != null)
    {
      text.text = ValnerelI18N.instance.getTranslatedFormat(textKey, "\n");
    }
  }
}

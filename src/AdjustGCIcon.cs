/*
 * On Android only, replaces this object's Image sprite with googleGameCenter; elsewhere the
 * existing sprite stays.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdjustGCIcon : MonoBehaviour {

    public Sprite googleGameCenter;

    public void Start() {
        if (Application.platform == RuntimePlatform.Android) {
            GetComponent<Image>().sprite = googleGameCenter;
        }
    }

}

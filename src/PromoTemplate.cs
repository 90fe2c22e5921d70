/*
 * Holds inspector references for a promo entry: a like list, an icon and a border object.
 */
using UnityEngine;
using UnityEngine.UI;

public class PromoTemplate : MonoBehaviour {

    public TextAsset likeList = null;
    public Sprite icon = null;
    public GameObject witchBorder = null;
}

/*
 * On request, moves its sprite onto the HUD sorting layer; ScrollToValnerel starts the
 * IntroSpotLight hide sequence.
 */
using UnityEngine;

public class IntroLogo : MonoBehaviour 
{

    public void SwitchZIndex()
    {
        var renderer = GetComponent<SpriteRenderer>();
        renderer.sortingLayerName = "HUD";
    }


    public void ScrollToValnerel()
    {
        var spot = GameObject.FindObjectOfType<IntroSpotLight> ();
        spot.HideScene();
    }
}

/*
 * A share button animated only by the inherited vertical slide.
 */
using UnityEngine;

public class SocialShareButtonElement : ElementYSlider
{
	public SocialShareButtonElement(GameObject go, float slideTime, float distance, float offsetY = 0)
		: base(go, slideTime, distance, offsetY)
	{
	}
}

/*
 * Fades a text's alpha in and out while keeping its RGB. While it is sliding in or visible, the
 * alpha also pulses with a sine wave.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockBonusText : TutorialElement
{
	private Text renderer;
	
	public UnlockBonusText(GameObject go, float slideTime)
		: base(go, slideTime)
	{
		renderer = go.GetComponent<Text>();
		Debug.Log("GO: " +go.name);
	}


	protected override void Animate(float time)
	{
		if (state == TutorialElementState.SlideIn || state == TutorialElementState.Visible)
		{
			Color color;
			color = new Color();
			color.r = renderer.color.r;
			color.g = renderer.color.g;
			color.b = renderer.color.b;
			// The sine is mapped from -1..1 onto 0..1, giving one full pulse every 2π/5, about
			// 1.26 s.
			color.a = (float)((System.Math.Sin(time*5)+1)*0.5);
			renderer.color = color;
		}
	}

	protected override void slideIn(float t)
	{
		Color color;
		color = new Color();
		color.r = renderer.color.r;
		color.g = renderer.color.g;
		color.b = renderer.color.b;
		color.a = t;
		renderer.color = color;
	}

	protected override void slideOut(float t)
	{
		Color color;
		color = new Color();
		color.r = renderer.color.r;
		color.g = renderer.color.g;
		color.b = renderer.color.b;
		color.a = 1-t;
		renderer.color = color;
	}
}

/*
 * Pops a button in and out with elastic scaling while spinning its star icon about the y axis.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockBonusButton : TutorialElement
{
	private float offsetX;
	private Image starIcon;
	private float rotation;
	
	public UnlockBonusButton(GameObject go, float slideTime, float offsetX = 0)
		: base(go, slideTime)
	{
		this.offsetX = offsetX;
		
		GameObject iconSearch = UtilEngine.findChild(go, "Star");
		if (iconSearch != null) {
			starIcon = iconSearch.GetComponent<Image>();
		}
	}
	
	protected override void Animate(float time)
	{
		float dt = time - lastTime;
		// Rotation grows by 250 per second of element time, measured from the previous update.
		rotation += dt * 250;
		CSTransform.SetRotY(starIcon.transform, rotation);
	}
	
	protected override void slideIn(float t)
	{
		float eased = Interpolate.ElasticEaseInOut(0,1,t, 1f);
		CSTransform.SetScaleXY(go.transform, eased, eased);
	}

	protected override void slideOut(float t)
	{
		float eased = Interpolate.ElasticEaseInOut(0,1,t, 1f);
		// Mirrors slideIn, shrinking from 1 to 0.
		CSTransform.SetScaleXY(go.transform, 1-eased, 1-eased);
	}
}

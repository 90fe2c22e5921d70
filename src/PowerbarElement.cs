/*
 * Slider bars that slide vertically through ElementYSlider. PowerbarElement tolerates a missing
 * slider or text and fades the fill in near zero. ProgressPowerbarElement places a best mark along
 * the bar. BonusPowerbarElement greys out its icon and text over 0.5 s once hope is given up.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerbarElement : ElementYSlider
{
	protected Slider slider;
	protected Text text;
	protected Image fill;
	
	public PowerbarElement(GameObject go, float slideTime, float distance, float offsetY = 0)
		: base(go, slideTime, distance, offsetY)
	{
		slider = go.GetComponentInChildren<Slider>();
		text = go.GetComponentInChildren<Text>();
		if (slider) {
			// When a slider exists, a child named Fill with an Image is expected under it.
			fill = UtilEngine.searchChild(slider.gameObject, "Fill").GetComponent<Image>();
			slider.value = 0f;
		}
	}
	
	public virtual float sliderValue {
		get {
			return (slider) ? slider.value : 0f;
		}
		set {
			if (slider) slider.value = value;
			if (fill) {
				float fillAlpha = 1f;
				// Fill alpha is 0 up to 0.03 and rises linearly to 1 at 0.08; e.g. 0.055 gives
				// 0.5.
				if (value <= 0.03f) fillAlpha = 0f;
				else if (value <= 0.08f) fillAlpha = (value-0.03f)/(0.08f-0.03f);
				fill.color = new Color(fill.color.r, fill.color.g, fill.color.b, fillAlpha);
			}
		}
	}
	
	public string textValue {
		get {
			return (text) ? text.text : string.Empty;
		}
		set {
			if (text) text.text = value;
		}
	}
}

public class ProgressPowerbarElement : PowerbarElement
{
	private GameObject bestmark;
	
	public ProgressPowerbarElement(GameObject go, float slideTime, float distance, float offsetY = 0)
		: base(go, slideTime, distance, offsetY)
	{
		bestmark = UtilEngine.searchChild(go, "bestmark");
		if (bestmark)
			bestmark.SetActive(false);
	}
	
	public void setBestmark(int bestmarkValue)
	{
		// Values below 5 leave the mark hidden, as set in the constructor.
		if (bestmarkValue < 5)
			return;
		bestmark.SetActive(true);
		
		int right = 851;
		RectTransform r = bestmark.transform as RectTransform;
		// The value is read as a percentage of 851 units; e.g. 50 gives x = 425.5, and anything
		// over 100 clamps to 851.
		r.anchoredPosition = new Vector2(Mathf.Clamp01(bestmarkValue/100.0f) * right, r.anchoredPosition.y);
	}
}

public class BonusPowerbarElement : PowerbarElement
{
	private Image icon;	
	
	private enum InternState
	{
		HopeToFindThemAll,
		HopeGoesDown,
		NoHope
	}
	
	private InternState internState;
	private float hopeTime;
	private Color startColor;
	
	public BonusPowerbarElement(GameObject go, float slideTime, float distance, float offsetY = 0)
		: base(go, slideTime, distance, offsetY)
	{
		icon = UtilEngine.searchChild(go, "bonusSymbol").GetComponent<Image>();
		startColor = (text == null) ? new Color(0,0,0) : text.color;
	}

	public void setNoHopeToFindThemAll()
	{
		if (internState == InternState.HopeToFindThemAll) {
			internState = InternState.HopeGoesDown;
			// The fade is timed from the base class's last update time.
			hopeTime = lastTime;
		}
	}
	
	public override bool update(float time)
	{
		if (internState == InternState.HopeGoesDown)
		{
			float t = Mathf.Clamp01((time-hopeTime) / 0.5f);
			// Icon alpha drops from 1 to 0.5; e.g. 0.25 s in, t = 0.5 gives 0.75.
			icon.color = new Color(1,1,1, 0.5f + (1f-t)*0.5f);
			if (text != null)
			{
				text.color = Color.Lerp(startColor, new Color(0.67578125f, 0.67578125f, 0.67578125f, 0.8f), t);
			}
		
			if (t >= 1f) {
				// After NoHope the colours stay at their end values and are not touched again.
				internState = InternState.NoHope;
			}
		}
		// The base slide update runs in every state.
		return base.update(time);
	}
}

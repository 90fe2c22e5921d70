/*
 * Runs the end-of-game screen. Clicking its button in None slides the content away over 0.3 s
 * while a translated final text scrolls upward. In Show, the content is hidden and the text keeps
 * scrolling; another click slides the content back and fades the text out. The sequence ends in
 * None, which restores the bonus button and the bonus text. Every timing uses unscaled time, so
 * the screen animates even while the game is paused.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameGuiScreenFinishedGame : MonoBehaviour
{
	public GameObject content;
	public GameObject bonusButton;
	public GameObject bonusText;
	public Text finalText;

	private enum InternState
	{
		None,
		SlideIn,
		Show,
		SlideOut
	}

	private InternState state;

	private float stateTime;

	/// <summary>
	/// Accumulates unscaled delta time, so the slides run even when the time scale is 0.
	/// </summary>
	private float time;

	/// <summary>
	/// The text's original colour is kept so the alpha fades can reuse its RGB values.
	/// </summary>
	private Color color;

	void Start()
	{
		color = finalText.color;
	}

	public void onButtonLastLevelDoneClick()
	{
		// Clicks during SlideIn or SlideOut match neither test and are ignored. Once SlideIn is
		// set, the second test no longer matches, so one click makes at most one change.
		if (state == InternState.None)
			setState(InternState.SlideIn);
		if (state == InternState.Show)
			setState(InternState.SlideOut);
	}

	void setState(InternState s)
	{
		if (s == InternState.SlideIn)
		{
			// The two line-break strings are passed as the format arguments of the translated
			// text.
			finalText.text = ValnerelI18N.instance.getTranslatedFormat("finished_text", new object[] { "\n\n\n\n\n", "\n" });
			finalText.gameObject.SetActive(true);
			bonusButton.SetActive(false);
			bonusText.SetActive(false);
			// The text restarts from a scroll of 0 on every slide-in.
			this.SetScrollY(0);

			finalText.color = new Color(color.r, color.g, color.b, 1f);
		}
		else if (s == InternState.Show)
		{
			content.SetActive(false);
		}
		else if (s == InternState.SlideOut)
		{
			content.SetActive(true);
			RectTransform rt = content.transform as RectTransform;
			rt.pivot = new Vector2(0.5f, -0.5f);
		}
		else if (s == InternState.None)
		{
			content.SetActive(true);
			RectTransform rt = content.transform as RectTransform;
			rt.pivot = new Vector2(0.5f, 0.5f);
			bonusButton.SetActive(true);
			bonusText.SetActive(true);
			finalText.gameObject.SetActive(false);
		}

		state = s;
		stateTime = time;
	}

	private float GetScrollY()
	{
		RectTransform rt = finalText.gameObject.transform as RectTransform;
		return rt.anchoredPosition.y;
	}

	private void SetScrollY(float y)
	{
		RectTransform rt = finalText.gameObject.transform as RectTransform;
		rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, y);
	}

	void Update()
	{
		time += Time.unscaledDeltaTime;

		if (state == InternState.SlideIn)
		{
			float progress = Mathf.Clamp01((time - stateTime) / 0.3f);
			if (progress >= 1)
			{
				setState(InternState.Show);
			}
			RectTransform rt = content.transform as RectTransform;
			// The pivot moves from 0.5 down to -0.5, shifting the content by one full height; at a
			// progress of 0.5 the pivot is 0.
			rt.pivot = new Vector2(0.5f, 0.5f - progress);
			const float __SCROLL_SPEED = 55;
			// The text moves up 55 units per second of unscaled time, with no end point.
			SetScrollY(GetScrollY() + Time.unscaledDeltaTime * __SCROLL_SPEED);
		}
		else if (state == InternState.Show)
		{
			const float __SCROLL_SPEED = 55;
			SetScrollY(GetScrollY() + Time.unscaledDeltaTime * __SCROLL_SPEED);
		}
		else if (state == InternState.SlideOut)
		{
			float progress = Mathf.Clamp01((time - stateTime) / 0.3f);
			if (progress >= 1)
			{
				setState(InternState.None);
			}
			RectTransform rt = content.transform as RectTransform;
			rt.pivot = new Vector2(0.5f, -0.5f + progress);
			// The text fades out as the content returns, reaching alpha 0 at the moment None is
			// set.
			finalText.color = new Color(color.r, color.g, color.b, 1f - progress);
		}
	}
}
